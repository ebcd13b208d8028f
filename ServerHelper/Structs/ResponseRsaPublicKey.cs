/*
 * Extends the base reply with the server's RSA public key text, read from public_key and starting
 * as an empty string.
 */
using System.Runtime.Serialization;

namespace ServerHelper.Structs
{
    [DataContract]
    public class ResponseRsaPublicKey : ResponseBase
    {
        public ResponseRsaPublicKey()
        {
            Public_key = string.Empty;
        }

        [DataMember(Name="public_key")]
        public string Public_key { get; set; }
    }
}
