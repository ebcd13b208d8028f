/*
 * Base result for server calls: an ErrorCode starting at Success, a raw response string starting
 * empty, and an ErrorInfo. None of the three has DataMember, so data contract serialization leaves
 * them out and code must fill them.
 */
using System.Runtime.Serialization;

namespace ServerHelper.Structs
{
    [DataContract]
    public class ResponseBase
    {
        public ResponseBase()
        {
            Code = ServerHelper.Enum.ErrorCode.Success;
            Response = string.Empty;
            ErrInfo = new ErrorInfo();
        }

        public ServerHelper.Enum.ErrorCode Code { get; set; }

        public string Response { get; set; }

        public ErrorInfo ErrInfo { get; set; }
    }
}
