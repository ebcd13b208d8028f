/*
 * Adds an account's _id and company to the base reply, both starting empty so a new object never
 * holds null there.
 */
using System.Runtime.Serialization;

namespace ServerHelper.Structs
{
    [DataContract]
    public class ResponseAccountInfo : ResponseBase
    {
        public ResponseAccountInfo()
        {
            Id = string.Empty;
            Company = string.Empty;
        }

        [DataMember(Name="_id")]
        public string Id { get; set; }

        [DataMember(Name="company")]
        public string Company { get; set; }
    }
}
