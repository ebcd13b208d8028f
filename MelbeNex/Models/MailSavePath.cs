using System;

namespace MelbeNex.Models
{
    /// <summary>
    /// 一封邮件的云附件保存路径
    /// </summary>
    public class MailSavePath
    {
        /// <summary>
        /// 邮件实例
        /// </summary>
        public object MailItemObj { get; set; }

        /// <summary>
        /// 云附件在网盘上的保存路径
        /// </summary>
        public string SaveToSkyPath { get; set; }

        /// <summary>
        /// 取消该邮件上传任务的方法
        /// </summary>
        public Action CancleTask { get; set; }

        /// <summary>
        /// 上传是否已结束
        /// </summary>
        public bool UploadComplete { get; set; }

        /// <summary>
        /// 下一条分享链接的序号，一封邮件的链接连续编号
        /// </summary>
        public int ShareIndex { get; set; } = 1;
    }
}
