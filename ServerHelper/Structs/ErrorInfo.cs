/*
 * Holds the error part of a server reply as a numeric state plus string code, message and msgcode.
 * ResponseBase creates one in its constructor, so ErrInfo is non-null on any new response.
 */
using System.Runtime.Serialization;

namespace ServerHelper.Structs
{
    [DataContract]
    public class ErrorInfo
    {
        public ErrorInfo()
        {
            // Every member starts at zero or empty, so a fresh object can be compared or printed
            // without null checks.
            State = 0;
            Code = string.Empty;
            Message = string.Empty;
            MsgCode = string.Empty;
        }

        [DataMember(Name="state")]
        public int State { get; set; }

        [DataMember(Name="code")]
        public string Code { get; set; }

        [DataMember(Name="message")]
        public string Message { get; set; }

        [DataMember(Name="msgcode")]
        public string MsgCode { get; set; }
    }
}
