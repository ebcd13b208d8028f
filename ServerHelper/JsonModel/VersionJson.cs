/*
 * Describes an update package: a version number and three lists, one of update notes, one of files
 * to download and one of local paths to delete. Each class is a DataContract whose JSON member
 * names match the camel-case field names. DllInfoC pairs a download URL with a local path and also
 * carries a copy path that is outside the contract.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ServerHelper.JsonModel
{
    [DataContract]
    public class VersionJson
    {
        private string versionNum;
        /// <summary>
        /// The three lists stay null when the JSON omits them, so callers must check before
        /// iterating.
        /// </summary>
        private List<UpdataInfoC> versionInfoList;
        private List<DllInfoC> versionDllList;
        private List<DelInfoC> versionDelList;

        [DataMember(Name = "versionNum")]
        public string VersionNum
        {
            get
            {
                return versionNum;
            }
            set
            {
                versionNum = value;
            }
        }
        [DataMember(Name = "versionInfoList")]
        public List<UpdataInfoC> VersionInfoList
        {
            get
            {
                return versionInfoList;
            }
            set
            {
                versionInfoList = value;
            }
        }
        [DataMember(Name = "versionDllList")]
        public List<DllInfoC> VersionDllList
        {
            get
            {
                return versionDllList;
            }
            set
            {
                versionDllList = value;
            }
        }
        [DataMember(Name = "versionDelList")]
        public List<DelInfoC> VersionDelList
        {
            get
            {
                return versionDelList;
            }
            set
            {
                versionDelList = value;
            }
        }
    }

    /// <summary>
    /// Wraps one update note string so the notes form a list of objects in JSON.
    /// </summary>
    [DataContract]
    public class UpdataInfoC
    {
        private string updataInfo;

        [DataMember(Name = "updataInfo")]
        public string UpdataInfo
        {
            get
            {
                return updataInfo;
            }
            set
            {
                updataInfo = value;
            }
        }
    }

    /// <summary>
    /// Each entry says where to download a file from and where to place it locally.
    /// </summary>
    [DataContract]
    public class DllInfoC
    {
        private string dllDownURL;
        private string dllLocalPath;
        private string dllCopyLocalPath;



        [DataMember(Name = "dllDownURL")]
        public string DllDownURL
        {
            get
            {
                return dllDownURL;
            }
            set
            {
                dllDownURL = value;
            }
        }

        [DataMember(Name = "dllLocalPath")]
        public string DllLocalPath
        {
            get
            {
                return dllLocalPath;
            }
            set
            {
                dllLocalPath = value;
            }
        }

        /// <summary>
        /// Has no DataMember attribute, so serialization under the data contract neither reads nor
        /// writes it; it holds only what the program assigns.
        /// </summary>
        public string DllCopyLocalPath
        {
            get
            {
                return dllCopyLocalPath;
            }
            set
            {
                dllCopyLocalPath = value;
            }
        }

    }

    /// <summary>
    /// Each entry names one local path listed for deletion.
    /// </summary>
    [DataContract]
    public class DelInfoC
    {
        private string delLocalPath;

        [DataMember(Name = "delLocalPath")]
        public string DelLocalPath
        {
            get
            {
                return delLocalPath;
            }
            set
            {
                delLocalPath = value;
            }
        }
    }
}
