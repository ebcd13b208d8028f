/*
 * Holds one update note string under the JSON key updataInfo, starting empty; ResponseNewVersion
 * collects these in VersionInfoList.
 */
using System.Runtime.Serialization;

namespace ServerHelper.Structs
{
    [DataContract]
    public class UpdateInfo
    {
        public UpdateInfo()
        {
            UpdataInfo = string.Empty;
        }

        [DataMember(Name = "updataInfo")]
        public string UpdataInfo { get; set; }
    }
}
