/*
 * Describes one node of a file tree as a DataContract type, mapping each property to a snake_case
 * JSON member such as "is_dir" or "prefix_neid". Most properties store the value as given. Creator
 * and Paths write a debug log line when set to null, while Prefix_neid and From replace null with
 * an empty string. The logger is created through LoggerManager on first use and has no DataMember
 * attribute, so it is not part of the serialized data.
 */
using CommonHelper;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace ServerHelper.JsonModel
{
    [DataContract]
    public class TreeNodeJson
    {
        private ILogger logger;
        /// <summary>
        /// Created on the first read and cached in the logger field, so an instance that never logs
        /// never creates one; the name passed is the full runtime type name, for example
        /// "ServerHelper.JsonModel.TreeNodeJson".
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
        private int _access_mode;
        [DataMember(Name = "access_mode")]
        public int Access_mode
        {
            get { return _access_mode; }
            set { _access_mode = value; }
        }

        private string _creator;
        [DataMember(Name = "creator")]
        public string Creator
        {
            get { return _creator; }
            // A null creator is still stored; the log entry only records that this member was set
            // to null.
            set { if (value == null)
                {
                    Logger.Debugs("creator");
                }
                _creator = value; } 
        }

        /// <summary>
        /// 是否是文件夹
        /// </summary>
        private bool _is_dir;
        [DataMember(Name = "is_dir")]
        public bool Is_dir
        {
            get { return _is_dir; }
            set { _is_dir = value; }
        }

        /// <summary>
        /// 是否共享
        /// </summary>
        private bool _is_shared;
        [DataMember(Name = "is_shared")]
        public bool Is_shared
        {
            get { return _is_shared; }
            set { _is_shared = value; }
        }

        private string _paths;
        [DataMember(Name = "paths")]
        public string Paths
        {
            get { return _paths; }
            // As with Creator, null is logged by member name and then stored unchanged.
            set { if (value == null)
                {
                    Logger.Debugs("paths");
                }
                _paths = value; }
        }

        private string _sizes;
        [DataMember(Name = "sizes")]
        public string Sizes
        {
            get { return _sizes; }
            set { _sizes = value; }
        }

        /// <summary>
        /// Declared as object rather than a specific type, so code that reads it must check what it
        /// actually holds.
        /// </summary>
        private object _team_id;
        [DataMember(Name = "team_id")]
        public object Team_id
        {
            get { return _team_id; }
            set { _team_id = value; }
        }

        private string _neid;
        [DataMember(Name = "neid")]
        public string Neid
        {
            get { return _neid; }
            set { _neid = value; }
        }

        private string _nsid;
        [DataMember(Name = "nsid")]
        public string Nsid
        {
            get { return _nsid; }
            set { _nsid = value; }
        }

        private string _pid;
        [DataMember(Name = "pid")]
        public string Pid
        {
            get { return _pid; }
            set { _pid = value; }
        }

        private string _prefix_neid;
        [DataMember(Name = "prefix_neid")]
        public string Prefix_neid
        {
            get { return _prefix_neid; }
            // Null becomes an empty string, so after any set Prefix_neid never reads as null; any
            // other value, including an empty string, is stored as is.
            set {
                try
                {
                    if (value != null)
                    {
                        _prefix_neid = value;
                    }
                    else
                    {
                        _prefix_neid = "";
                    }
                }
                catch (Exception e)
                {
                    Logger.Debugs("prefix_neid:" + e.Message);
                }
                 }
        }

        private string _path_type;
        [DataMember(Name = "path_type")]
        public string Path_type
        {
            get { return _path_type; }
            set { _path_type = value; }
        }

        private string _from;
        [DataMember(Name = "from")]
        public string From
        {
            get { return _from; }
            // Same null-to-empty rule as Prefix_neid, with the catch logging under the "from:"
            // prefix.
            set
            {
                try
                {
                    if (value != null)
                    {
                        _from = value;
                    }
                    else
                    {
                        _from = "";
                    }
                }
                catch (Exception e)
                {
                    Logger.Debugs("from:" + e.Message);
                }
            }
        }

        private string _rev;
        [DataMember(Name = "rev")]
        public string Rev
        {
            get { return _rev; }
            set { _rev = value; }
        }
    }
}
