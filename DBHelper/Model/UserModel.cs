using CommonHelper;

namespace DBHelper.Model
{
    /// <summary>
    /// 用户设置
    /// </summary>
    public class UserModel
    {
        /// <summary>
        /// Defaults match a new settings form: cloud attachments on, ask at send, no size limits,
        /// no type filter (the hint text stands for none) and links that never expire.
        /// </summary>
        public UserModel()
        {
            UserName = string.Empty;
            PassWord = string.Empty;
            Timesid = string.Empty;
            AttachmentType = true;
            AutoTransfer = false;
            MinAttchmentSize = Common.MinAttachmentSize;
            MaxAttchmentSize = Common.MaxAttachmentSize;
            SendMailTip = true;
            SendMailType = true;
            FileType = false;
            FileFilter = Common.FileTypeFilterDemo;
            ValidTimeInt = 0;
        }
        public string UserName { get; set; }
        public string PassWord { get; set; }
        public string Timesid { get; set; }
        /// <summary>
        /// 是否使用云附件
        /// </summary>
        public bool AttachmentType { get; set; }
        /// <summary>
        /// 添加附件后自动上传
        /// </summary>
        public bool AutoTransfer { get; set; }
        /// <summary>
        /// 最小附件大小(MB)
        /// </summary>
        public double MinAttchmentSize { get; set; }
        /// <summary>
        /// 最大附件大小(MB), -1 为不限
        /// </summary>
        public double MaxAttchmentSize { get; set; }
        /// <summary>
        /// 发送时提示
        /// </summary>
        public bool SendMailTip { get; set; }
        /// <summary>
        /// 不提示时: true 以云附件发送, false 以普通附件发送
        /// </summary>
        public bool SendMailType { get; set; }
        /// <summary>
        /// 是否过滤文件类型
        /// </summary>
        public bool FileType { get; set; }
        public string FileFilter { get; set; }
        /// <summary>
        /// 链接有效期, 见 Common.ToValidDateTime
        /// </summary>
        public int ValidTimeInt { get; set; }
    }
}
