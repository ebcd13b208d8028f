using System.Runtime.Serialization;

namespace ServerHelper.JsonModel
{
    /// <summary>
    /// Reply of region/get: the data server's protocol ("http://") and domain ("host:port").
    /// </summary>
    [DataContract]
    public class HostContentJson
    {
        [DataMember(Name = "protocol")]
        public string Protocol { get; set; }

        [DataMember(Name = "domain")]
        public string Domain { get; set; }
    }
}
