/*
 * Gives the whole process one shared gateway to the storage server: a single LDServerApi, reached
 * through Inst, that owns one LDTransfer. Every property reads or writes the matching LDTransfer
 * property. Every method passes its arguments through unchanged and returns what the transfer
 * returns. Settings made here, such as host, certificate or proxy, are therefore the state that
 * each later request from any caller runs with. TheTimesid is the only value kept on this class
 * rather than on the transfer.
 */
using System;
using System.Collections.Generic;
using System.Net;

using ServerHelper.Structs;
using CommonHelper;

namespace ServerHelper
{
    /// <summary>
    /// The add-in's door to the storage server: one LDTransfer (one session) for the whole process.
    /// </summary>
    public class LDServerApi
    {
        #region Fields

        /// <summary>
        /// Built by the static initializer the first time the class is used; the constructor is
        /// private, so Inst is the only instance.
        /// </summary>
        private static LDServerApi inst_ = new LDServerApi();

        /// <summary>
        /// All members forward to this one object, so a value set by one caller, for example Proxy
        /// or HostUrl, applies to requests made by every other caller afterwards.
        /// </summary>
        private LDTransfer transfer_ = new LDTransfer();

        #endregion Fields

        #region Properties

        public static LDServerApi Inst
        {
            get { return inst_; }
        }

        /// <summary>
        /// Domain-login timesid saved with the user; LDTransfer.LoginNormal sends it when set.
        /// </summary>
        public string TheTimesid { get; set; }

        public string CloudRootPath
        {
            get { return transfer_.CloudRootPath; }
            set { transfer_.CloudRootPath = value; }
        }

        public string CachePath
        {
            get { return transfer_.CachePath; }
            set { transfer_.CachePath = value; }
        }

        public string HostUrl
        {
            get { return transfer_.HostUrl; }
            set { transfer_.HostUrl = value; }
        }

        /// <summary>
        /// Read-only here; only the transfer itself sets this value.
        /// </summary>
        public string HostContentUrl
        {
            get { return transfer_.HostContentUrl; }
        }

        public string UpdateUrl
        {
            get { return transfer_.UpdateUrl; }
            set { transfer_.UpdateUrl = value; }
        }

        public string HostCertificate
        {
            get { return transfer_.HostCertificate; }
            set { transfer_.HostCertificate = value; }
        }

        public bool IsUsedCertificate
        {
            get { return transfer_.IsUsedCertificate; }
            set { transfer_.IsUsedCertificate = value; }
        }

        public IWebProxy Proxy
        {
            get { return transfer_.Proxy; }
            set { transfer_.Proxy = value; }
        }

        public string UserID
        {
            get { return transfer_.UserID; }
            set { transfer_.UserID = value; }
        }

        public string AccountID
        {
            get { return transfer_.AccountID; }
            set { transfer_.AccountID = value; }
        }

        #endregion Properties

        /// <summary>
        /// The cloud root starts as Common.LOCloudRootPath and can be replaced later through
        /// CloudRootPath.
        /// </summary>
        private LDServerApi()
        {
            transfer_.CloudRootPath = Common.LOCloudRootPath;
        }

        #region System

        public void Init()
        {
            transfer_.Init();
        }

        public TransferResult Login(string strUserName, string strPassword, bool isWeb)
        {
            return transfer_.Login(strUserName, strPassword, isWeb);
        }

        public TransferResult LoginGetVerifyCode(string strUserName, string strLoginAuthType)
        {
            return transfer_.LoginGetVerifyCode(strUserName, strLoginAuthType);
        }

        /// <summary>
        /// Both verification-code steps reach the same transfer instance as the first login call,
        /// so they work on the same session state.
        /// </summary>
        public TransferResult LoginWithVerifyCode(string strUserName, string strLoginVerifyCode)
        {
            return transfer_.LoginWithVerifyCode(strUserName, strLoginVerifyCode);
        }

        /// <summary>
        /// Unlike Login, this returns nothing, so the caller gets no result from it.
        /// </summary>
        public void LoginWeb(string strUserName, string strPassword)
        {
            transfer_.LoginWeb(strUserName, strPassword);
        }

        public TransferResult GetRsaPublicKey()
        {
            return transfer_.GetRsaPublicKey();
        }

        public TransferResult GetUserInfo()
        {
            return transfer_.GetUserInfo();
        }

        public TransferResult GetAccountInfo()
        {
            return transfer_.GetAccountInfo();
        }

        /// <summary>
        /// Like LoginWeb, this returns no result to the caller.
        /// </summary>
        public void GetServerInfo()
        {
            transfer_.GetServerInfo();
        }

        public TransferResult GetDefaultDomain()
        {
            return transfer_.GetDefaultDomain();
        }

        public TransferResult GetAllDomains()
        {
            return transfer_.GetAllDomains();
        }

        public TransferResult GetEnableJumpWeb()
        {
            return transfer_.GetEnableJumpWeb();
        }

        public TransferResult GetJumpUrlTime()
        {
            return transfer_.GetJumpUrlTime();
        }

        public TransferResult GetNewVersion()
        {
            return transfer_.GetNewVersion();
        }

        #endregion System

        #region Folder and link

        public TransferResult GetTreeInfo(string strPath, string strFileType, string type, string neid, string nsid)
        {
            return transfer_.GetTreeInfo(strPath, strFileType, type, neid, nsid);
        }

        public TransferResult CreateFolder(string strPath, string strPrefixNeid, string strNeid, string strFrom, string strType, string strNsid, string strPid)
        {
            return transfer_.CreateFolder(strPath, strPrefixNeid, strNeid, strFrom, strType, strNsid, strPid);
        }

        /// <summary>
        /// The privilege type and watermark flag default to an empty string and false, and are
        /// passed on as given.
        /// </summary>
        public TransferResult CreateLink(string strPathFileName, DateTime dtValid, string type, string neid, string nsid, string strPriviType = "", bool bStartWatermark = false)
        {
            return transfer_.CreateLink(strPathFileName, dtValid, type, neid, nsid, strPriviType, bStartWatermark);
        }

        #endregion Folder and link

        #region Transfer

        public TransferResult UploadAuth(string strCloudPath, long lSize, string strNsid)
        {
            return transfer_.UploadAuth(strCloudPath, lSize, strNsid);
        }

        /// <summary>
        /// Unlike the first overload, the node ids and source are passed explicitly, and the nsid
        /// may be left out as an empty string.
        /// </summary>
        public TransferResult UploadAuth(string strCloudPath, long lSize, string strPrefixNeid, string strNeid, string strFrom, string strNsid = "")
        {
            return transfer_.UploadAuth(strCloudPath, lSize, strPrefixNeid, strNeid, strFrom, strNsid);
        }

        /// <summary>
        /// Returns the engine's task id as a string, the same kind of value that CancelTask and
        /// StopTask take.
        /// </summary>
        public string Upload(string strCloudPath, string strLocalPath)
        {
            return transfer_.Upload(strCloudPath, strLocalPath);
        }

        public string Upload(string strCloudPath, string strLocalPath, string strPrefixNeid, string strNeid, string strFrom)
        {
            return transfer_.Upload(strCloudPath, strLocalPath, strPrefixNeid, strNeid, strFrom);
        }

        public List<TaskInfo> GetTaskChanged()
        {
            return transfer_.GetTaskChanged();
        }

        public void CancelTask(string strTaskId)
        {
            transfer_.CancelTask(strTaskId);
        }

        public void StopTask(string strTaskId)
        {
            transfer_.StopTask(strTaskId);
        }

        #endregion Transfer
    }
}
