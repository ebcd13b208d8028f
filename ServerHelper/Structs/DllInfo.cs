/*
 * Pairs a download URL with a local path for one entry of an update's DLL list, with all three
 * paths starting as empty strings.
 */
using System.Runtime.Serialization;

namespace ServerHelper.Structs
{
    [DataContract]
    public class DllInfo
    {
        public DllInfo()
        {
            DllDownURL = string.Empty;
            DllLocalPath = string.Empty;
            DllCopyLocalPath = string.Empty;
        }

        [DataMember(Name = "dllDownURL")]
        public string DllDownURL { get; set; }

        [DataMember(Name = "dllLocalPath")]
        public string DllLocalPath { get; set; }

        /// <summary>
        /// This has no DataMember attribute, so data contract serialization skips it, and it is set
        /// only in code.
        /// </summary>
        public string DllCopyLocalPath { get; set; }
    }
}
