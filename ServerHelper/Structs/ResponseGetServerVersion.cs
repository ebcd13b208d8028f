/*
 * Adds a public ServerVersion field that starts as an empty string; it has no DataMember, so data
 * contract serialization skips it.
 */
using System.Runtime.Serialization;

namespace ServerHelper.Structs
{
    [DataContract]
    public class ResponseGetServerVersion : ResponseBase
    {
        public string ServerVersion;

        public ResponseGetServerVersion()
        {
            ServerVersion = "";
        }
    }
}
