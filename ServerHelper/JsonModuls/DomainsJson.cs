/*
 * Holds one domain entry as a DataContract type with string members "dnName", "domain", "host",
 * "timesid" and "type", each stored without checks.
 */
using System;
using System.Runtime.Serialization;

namespace ServerHelper.JsonModuls
{
    [DataContract]
    public class DomainsJson
    {
        private string _dnName;
        [DataMember(Name = "dnName")]
        public string DnName
        {
            get { return _dnName; }
            set { _dnName = value; }
        }

        private string _domain;
        [DataMember(Name = "domain")]
        public string Domain
        {
            get { return _domain; }
            set { _domain = value; }
        }

        private string _host;
        [DataMember(Name = "host")]
        public string Host
        {
            get { return _host; }
            set { _host = value; }
        }

        private string _timesid;
        [DataMember(Name = "timesid")]
        public string Timesid
        {
            get { return _timesid; }
            set { _timesid = value; }
        }

        /// <summary>
        /// A plain string member, unrelated to System.Type despite the name.
        /// </summary>
        private string _type;
        [DataMember(Name = "type")]
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }
    }
}
