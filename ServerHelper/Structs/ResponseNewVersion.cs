/*
 * Describes an available update: a version number plus three lists, holding UpdateInfo notes,
 * DllInfo download entries and DelInfo paths to delete. The constructor creates all three lists
 * empty, so an object built with new can be enumerated or added to without null checks.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ServerHelper.Structs
{
    [DataContract]
    public class ResponseNewVersion : ResponseBase
    {
        public ResponseNewVersion()
        {
            VersionNum = string.Empty;
            // Each object gets its own fresh lists, so two responses never share a list.
            VersionInfoList = new List<UpdateInfo>();
            VersionDllList = new List<DllInfo>();
            VersionDelList = new List<DelInfo>();
        }

        [DataMember(Name="versionNum")]
        public string VersionNum { get; set; }

        [DataMember(Name="versionInfoList")]
        public List<UpdateInfo> VersionInfoList { get; set; }

        [DataMember(Name="versionDllList")]
        public List<DllInfo> VersionDllList { get; set; }

        [DataMember(Name="versionDelList")]
        public List<DelInfo> VersionDelList { get; set; }
    }
}
