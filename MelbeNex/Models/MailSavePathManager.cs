/*
 * Keeps one process-wide list that pairs each mail object with the cloud folder its attachments
 * are uploaded to, reached through the lazily created Instance. Entries are found by object
 * reference or by folder path. Every read, every write and the first creation take the same lock,
 * so threads share one consistent list.
 */
using System.Collections.Generic;

namespace MelbeNex.Models
{
    /// <summary>
    /// 记录每封邮件的云附件保存路径
    /// </summary>
    public class MailSavePathManager
    {
        private static MailSavePathManager instance_ = null;
        private static readonly object lock_ = new object();
        private List<MailSavePath> mailSavePathList_ = new List<MailSavePath>();

        private MailSavePathManager()
        {
        }

        public static MailSavePathManager Instance
        {
            get
            {
                lock (lock_)
                {
                    if (instance_ == null)
                        instance_ = new MailSavePathManager();
                    return instance_;
                }
            }
        }

        /// <summary>
        /// 根据邮件实例查找保存路径，没有则返回null
        /// </summary>
        public MailSavePath FindMailSavePathByMailItemObj(object mailItemObj)
        {
            lock (lock_)
            {
                // Matching is by reference, not Equals, so only the very object that was stored
                // finds its entry; with two entries for one mail, Find returns the one added
                // first.
                return mailSavePathList_.Find(item => ReferenceEquals(item.MailItemObj, mailItemObj));
            }
        }

        /// <summary>
        /// 根据云附件保存路径查找，没有则返回null
        /// </summary>
        public MailSavePath FindMailSavePathBySaveToSkyPath(string saveToSkyPath)
        {
            lock (lock_)
            {
                return mailSavePathList_.Find(item => item.SaveToSkyPath == saveToSkyPath);
            }
        }

        public void AddMailSavePath(MailSavePath mailSavePath)
        {
            lock (lock_)
            {
                mailSavePathList_.Add(mailSavePath);
            }
        }
    }
}
