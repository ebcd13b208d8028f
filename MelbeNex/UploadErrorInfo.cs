using ServerHelper.Enum;

namespace MelbeNex
{
    /// <summary>
    /// 上传出错时交给界面的信息
    /// </summary>
    public class UploadErrorInfo
    {
        public ErrorCode Code { get; set; }

        /// <summary>
        /// 服务器返回的错误内容(json)
        /// </summary>
        public string Response { get; set; }
    }
}
