/*
 * Draft mail record: ID defaults to 1 and the subject to empty, and the creation time stays
 * DateTime.MinValue until it is set.
 */
using System;

namespace DBHelper.Model
{
    public class DraftBoxMailModel
    {
        public DraftBoxMailModel()
        {
            ID = 1;
            MailSubject = "";
        }

        public int ID { get; set; }
        public string MailSubject { get; set; }
        public DateTime MailCreateTime { get; set; }
    }
}
