/*
 * Holds a certificate error reply with its code, message, host and HTTP type, each mapped to a
 * lowercase JSON key through data contract attributes.
 */
using System.Runtime.Serialization;

namespace ServerHelper.JsonModel
{
    [DataContract]
    public class CertificationErrorJson
    {
        public CertificationErrorJson()
        {
            // Only Code gets a default here, so on an object built with new, Message, Host and
            // HttpType stay null until assigned.
            Code = string.Empty;
        }

        [DataMember(Name = "code")]
        public string Code { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "host")]
        public string Host { get; set; }

        [DataMember(Name = "httpType")]
        public string HttpType { get; set; }
    }
}
