/*
 * Adds the webStatus flag to the base reply; it starts true, so a new object reports web access as
 * enabled until set otherwise.
 */
using System.Runtime.Serialization;

namespace ServerHelper.Structs
{
    [DataContract]
    public class ResponseCanOpenWeb : ResponseBase
    {
        public ResponseCanOpenWeb()
        {
            Enable_Web = true;
        }

        [DataMember(Name="webStatus")]
        public bool Enable_Web { get; set; }
    }
}
