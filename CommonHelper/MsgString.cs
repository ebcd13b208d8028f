/*
 * Constant Chinese message strings for prompts, login and network errors, and confirmations.
 * Because they are const, their values are compiled into each calling assembly, so changing a text
 * needs those callers rebuilt too.
 */
namespace CommonHelper
{
    /// <summary>
    /// User-facing message texts; NeedLogin takes one format argument, filled with string.Format.
    /// </summary>
    public class MsgString
    {
        public const string Title = "提示";
        public const string NeedLogin = "请先登录您的{0}账号。";
        public const string ConnectFail = "登录失败,请检查网络连接后重试。";
        public const string ConnectTimeout = "网络超时，请检查网络连接后重试。";
        public const string ServerAddrErr = "服务器地址错误，请检查服务器地址后重试。";
        public const string Relogin = "服务器配置已修改，需要重新登录。";
        public const string Unlogin = "系统未登录，请登录后进行操作。";
        public const string CancelTask = "你确定要取消当前任务吗？";
        /// <summary>
        /// Ends with a full-width colon, so the repeated file name can be appended directly after
        /// it.
        /// </summary>
        public const string AddFileRepeat = "重复添加文件：";
        public const string NetException = "网络异常，请检查网络连接后重试。";
        public const string DataTransferException = "传输数据异常,请重试!";
        public const string DeleteFolderConfirm = "你确定要删除此文件夹吗？";
        public const string NoRenamePermission = "您没有修改该文件（夹）的权限。";
        public const string NeedNotUpload = "邮件中没有符合上传规则的附件。";

        public const string SaveToDraftbox = "您正在使用云附件的方式发送邮件!此邮件将被保存到草稿箱,重新启动后您可到草稿箱重新发送!";
    }
}
