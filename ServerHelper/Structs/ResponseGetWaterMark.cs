/*
 * Adds two public watermark flags to the base reply, both false by default and neither a data
 * member, so code sets them after a call.
 */
using System.Runtime.Serialization;

namespace ServerHelper.Structs
{
    [DataContract]
    public class ResponseGetWaterMark : ResponseBase
    {
        public bool m_bIsStartWatermark;
        public bool m_bIsOpenWatermark;
        public ResponseGetWaterMark()
        {
            m_bIsStartWatermark = false;
            m_bIsOpenWatermark = false;
        }
    }
}
