/*
 * Extends the base reply with an unsigned 64-bit t_k read from the JSON key t_k and starting at
 * zero, so it holds values from 0 up to 18,446,744,073,709,551,615.
 */
using System.Runtime.Serialization;

namespace ServerHelper.Structs
{
    [DataContract]
    public class ResponseJumpUrlTime : ResponseBase
    {
        public ResponseJumpUrlTime()
        {
            t_k = 0;
        }

        [DataMember(Name="t_k")]
        public ulong t_k { get; set; }
    }
}
