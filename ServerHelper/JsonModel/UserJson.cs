/*
 * Maps a user account reply onto properties through DataContract member names such as
 * "account_id", "quota" and "used". The Account_id setter writes each assigned value, or a null
 * marker, to the debug log before storing it. The other properties are plain stores. The logger is
 * created on first use and is not a data member.
 */
using CommonHelper;
using System.Runtime.Serialization;

namespace ServerHelper.JsonModel
{
    [DataContract]
    public class UserJson
    {
        private ILogger logger;
        /// <summary>
        /// Built lazily and cached, with the full runtime type name as the logger name.
        /// </summary>
        public ILogger Logger
        {
            get
            {
                if (logger == null)
                {
                    logger = LoggerManager.Instance.Create(TypeEnum.UserInfo, GetType().ToString());
                }
                return logger;
            }
        }

        private string account_id;
        [DataMember(Name = "account_id")]
        public string Account_id
        {
            get
            {
                return account_id;
            }
            // Logs on every set, so each deserialized user leaves one log line with its account
            // id; the value is stored whether or not it is null.
            set
            {
                if (value == null)
                {
                    Logger.Debugs("account_id is null");
                }
                else
                {
                    Logger.Debugs("account_id is " + value);
                }
                account_id = value;
            }
        }

        private string _email;
        [DataMember(Name = "email")]
        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }

        /// <summary>
        /// Quota and Used are long, so values beyond the Int32 range fit.
        /// </summary>
        private long _quota;
        [DataMember(Name = "quota")]
        public long Quota
        {
            get { return _quota; }
            set { _quota = value; }
        }

        private int _uid;
        [DataMember(Name = "uid")]
        public int Uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        private long _used;
        [DataMember(Name = "used")]
        public long Used
        {
            get { return _used; }
            set { _used = value; }
        }

        private string _user_id;
        [DataMember(Name = "user_id")]
        public string User_id
        {
            get { return _user_id; }
            set { _user_id = value; }
        }

        private string _role;
        [DataMember(Name = "role")]
        public string Role
        {
            get { return _role; }
            set { _role = value; }
        }
    }
}
