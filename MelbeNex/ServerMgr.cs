/*
 * Drives login and server setup for the add-in: it copies the saved advanced settings into the
 * shared LDServerApi instance, logs in with an RSA-encrypted password, and handles the
 * second-factor step. A successful login, through either Login or LoginWithVerifyCode, stores the
 * user locally, refreshes user and account info, reads the web-access flag and starts automatic
 * attachment upload. Replies are parsed with Parse, which gives null on any failure, and most
 * callers fall back to an empty object or list. Errors reach the user through ShowError, which
 * picks a message from the result code and reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using CommonHelper;
using DBHelper;
using DBHelper.Model;
using ServerHelper;
using ServerHelper.Enum;
using ServerHelper.JsonModuls;
using ServerHelper.Structs;

namespace MelbeNex
{
    /// <summary>
    /// Joins the settings (SettingWorker) and the forms to the server helper: server address,
    /// proxy, login, second factor, user info, web access and the update check.
    /// </summary>
    public partial class ServerMgr
    {
        private ServerMgr()
        {
            // The logger is created first, and Domains starts empty so readers never see null
            // before GetDomains runs.
            logger_ = LoggerManager.Instance.Create(TypeEnum.Server, this.GetType().ToString());
            Domains = new List<DomainsJson>();
        }

        public static ServerMgr Mgr
        {
            get
            {
                if (mgr_ == null)
                    mgr_ = new ServerMgr();
                return mgr_;
            }
        }

        /// <summary>
        /// Login domains of the server; the login form lists them after the normal login.
        /// </summary>
        public List<DomainsJson> Domains { get; private set; }

        public void InitServerHelper()
        {
            // The cloud root and cache path are set before Init, and the server address after it
            // through UpdateServerInfo.
            LDServerApi.Inst.CloudRootPath = Common.LOCloudRootPath;
            LDServerApi.Inst.CachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Common.LOCachePath);
            LDServerApi.Inst.Init();
            UpdateServerInfo();
            // Blank user and account objects let screens read them before any login; GetUserInfo
            // replaces them after a successful one.
            SettingWorker.Work.CurrentUserInfo = new ResponseUserInfo();
            SettingWorker.Work.CurrentAccountInfo = new ResponseAccountInfo();
        }

        /// <summary>
        /// Host, certificate server and proxy from the saved advanced settings.
        /// </summary>
        public void UpdateServerInfo()
        {
            AdvancedSettingModel asm = SettingWorker.Work.AdvSettingModel;
            // Both addresses get a trailing slash through AddEndSlash; null or empty ones are
            // passed on as they are.
            LDServerApi.Inst.HostUrl = AddEndSlash(asm.ServerAddress);
            LDServerApi.Inst.IsUsedCertificate = asm.UseCertification;
            LDServerApi.Inst.HostCertificate = AddEndSlash(asm.CertificationAddress);
            try
            {
                switch (asm.ProxyMethod)
                {
                    case AdvancedSettingModel.ProxyMethodType.NoProxy:
                        LDServerApi.Inst.Proxy = null;
                        break;
                    case AdvancedSettingModel.ProxyMethodType.ManualProxy:
                        // int.Parse throws on an empty or non-numeric port; the catch below then
                        // logs it and uses the system proxy instead.
                        WebProxy proxy = new WebProxy(asm.ProxyAddress, int.Parse(asm.ProxyPort));
                        if (asm.ProxyCheckPassword)
                            proxy.Credentials = new NetworkCredential(asm.ProxyUser, asm.ProxyPassword);
                        LDServerApi.Inst.Proxy = proxy;
                        break;
                    default:
                        // Every ProxyMethod value other than the two above uses the proxy
                        // configured in the system.
                        LDServerApi.Inst.Proxy = WebRequest.GetSystemWebProxy();
                        break;
                }
            }
            catch (Exception ex)
            {
                logger_.Debugs("UpdateServerInfo proxy Ex...");
                logger_.Debugs(ex);
                LDServerApi.Inst.Proxy = WebRequest.GetSystemWebProxy();
            }
        }

        public void GetDomains()
        {
            TransferResult tr = LDServerApi.Inst.GetAllDomains();
            List<DomainsJson> domains = null;
            if (tr.Code == ErrorCode.Success)
                domains = Parse<List<DomainsJson>>(tr.Response);
            Domains = domains ?? new List<DomainsJson>();
        }

        /// <summary>
        /// Logs in with SettingData's user, password and timesid. The automatic login at start
        /// shows no message.
        /// </summary>
        public bool Login(bool bAuto)
        {
            SettingFormData data = SettingWorker.Work.SettingData;
            try
            {
                // An automatic login with no saved user ends quietly; a manual one tells the user.
                if (string.IsNullOrWhiteSpace(data.UserName))
                {
                    if (!bAuto)
                        MessageBox.Show("用户名不能为空。", MsgString.Title);
                    return false;
                }

                // The password is encrypted first. If the key cannot be fetched or used, tr
                // carries that failure and the login call below is skipped, so both kinds of
                // failure take the same path at the next check.
                TransferResult tr = EncodePassword(data.UserPassword);
                if (tr.Code == ErrorCode.Success)
                {
                    LDServerApi.Inst.TheTimesid = data.Timesid;
                    tr = LDServerApi.Inst.Login(data.UserName, data.RsaEncodedPwd, false);
                }
                if (tr.Code != ErrorCode.Success)
                {
                    SettingWorker.Work.IsLogin = false;
                    if (!bAuto)
                        ShowError(tr);
                    return false;
                }

                // An unparsable reply is replaced by a new ResponseLogin and checked the same way.
                // Unlike a plain failure, the second-factor case leaves IsLogin untouched.
                ResponseLogin rl = Parse<ResponseLogin>(tr.Response) ?? new ResponseLogin();
                if (rl.Captcha || !string.IsNullOrEmpty(rl.evritra_token))
                {
                    // The server asks for a verify code before the session is given.
                    SettingWorker.Work.IsNeedAuth = true;
                    return false;
                }
                return LoginSucceeded();
            }
            finally
            {
                // StopStoryboard runs however Login ends, including the early returns and
                // exceptions.
                SettingWorker.Work.StopStoryboard();
            }
        }

        /// <summary>
        /// Asks the server to send the second-factor code.
        /// </summary>
        public bool GetVerifyCode()
        {
            TransferResult tr = LDServerApi.Inst.LoginGetVerifyCode(SettingWorker.Work.SettingData.UserName, "captcha");
            if (tr.Code != ErrorCode.Success)
            {
                ShowError(tr);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Finishes a login that waits for the second factor with the code in SettingData.
        /// </summary>
        public bool LoginWithVerifyCode()
        {
            SettingFormData data = SettingWorker.Work.SettingData;
            if (string.IsNullOrWhiteSpace(data.UserVerifyCode))
            {
                MessageBox.Show("请输入验证码。", MsgString.Title);
                return false;
            }
            // This path shows every error, as it has no automatic mode, and sends the code with
            // the user name only.
            TransferResult tr = LDServerApi.Inst.LoginWithVerifyCode(data.UserName, data.UserVerifyCode);
            if (tr.Code != ErrorCode.Success)
            {
                ShowError(tr);
                return false;
            }
            return LoginSucceeded();
        }

        /// <summary>
        /// Refreshes CurrentUserInfo, CurrentAccountInfo and the user-info fields of SettingData.
        /// </summary>
        public void GetUserInfo()
        {
            try
            {
                TransferResult tr = LDServerApi.Inst.GetUserInfo();
                // If the user request fails nothing changes and earlier values are kept; a failed
                // account request still lets the user part update, with a blank account.
                if (tr.Code != ErrorCode.Success)
                    return;
                ResponseUserInfo ui = Parse<ResponseUserInfo>(tr.Response) ?? new ResponseUserInfo();
                tr = LDServerApi.Inst.GetAccountInfo();
                ResponseAccountInfo ai = (tr.Code == ErrorCode.Success ? Parse<ResponseAccountInfo>(tr.Response) : null) ?? new ResponseAccountInfo();

                SettingWorker.Work.CurrentUserInfo = ui;
                SettingWorker.Work.CurrentAccountInfo = ai;
                SettingFormData data = SettingWorker.Work.SettingData;
                data.UserEmail = ui.Email ?? string.Empty;
                data.BelongCompany = ai.Company ?? string.Empty;
                // For Used 30 and Quota 120 the bar is 25. Usage above quota is capped at 100, and
                // a zero or negative quota gives 0, which also avoids dividing by zero.
                data.Capacity = Common.ToSizeString(ui.Used) + "/" + Common.ToSizeString(ui.Quota);
                data.CapacityProgressBar = ui.Quota > 0 ? (int)Math.Min(100, ui.Used * 100 / ui.Quota) : 0;
                data.RemainCapacity = ui.Quota - ui.Used;
            }
            catch (Exception ex)
            {
                logger_.Debugs("GetUserInfo Ex...");
                logger_.Debugs(ex);
            }
        }

        public void CheckCanOpenWeb()
        {
            TransferResult tr = LDServerApi.Inst.GetEnableJumpWeb();
            if (tr.Code == ErrorCode.Success)
            {
                ResponseCanOpenWeb web = Parse<ResponseCanOpenWeb>(tr.Response) ?? new ResponseCanOpenWeb();
                // A failed request leaves isCanOpenWeb as it was.
                Globals.ThisAddIn.isCanOpenWeb = web.Enable_Web;
            }
        }

        /// <summary>
        /// Opens the web client in the system browser, logged in as the current user.
        /// </summary>
        public void LoginWeb()
        {
            try
            {
                SettingFormData data = SettingWorker.Work.SettingData;
                EncodePassword(data.UserPassword);
                LDServerApi.Inst.LoginWeb(data.UserName, data.RsaEncodedPwd);
            }
            catch (Exception ex)
            {
                logger_.Debugs("LoginWeb Ex...");
                logger_.Debugs(ex);
            }
        }

        /// <summary>
        /// Reads the update manifest named by VersionUrl.xml and tells whether it is newer.
        /// </summary>
        public void GetNewVersion()
        {
            LOVersionFileHelper versionFile = new LOVersionFileHelper();
            // A missing or unreadable version file, or one without a server address, stops here
            // with the address error.
            if (!versionFile.Load() || string.IsNullOrEmpty(versionFile.ServerAddress))
            {
                MessageBox.Show(MsgString.ServerAddrErr, MsgString.Title);
                return;
            }
            // The address gets a trailing slash and the sub-URL loses its leading ones, so the two
            // join with exactly one slash.
            LDServerApi.Inst.UpdateUrl = AddEndSlash(versionFile.ServerAddress) + versionFile.UpdateSubUrl.TrimStart('/');
            TransferResult tr = LDServerApi.Inst.GetNewVersion();
            // A failed request and an unparsable reply both end in ShowError.
            ResponseNewVersion nv = tr.Code == ErrorCode.Success ? Parse<ResponseNewVersion>(tr.Response) : null;
            if (nv == null)
            {
                ShowError(tr);
                return;
            }

            // IsLatestVersion is the negation of Common.IsNewVersion for the running version
            // against the server's number.
            Common.IsLatestVersion = !Common.IsNewVersion(Common.EvritraVersion, nv.VersionNum);
            if (Common.IsLatestVersion)
            {
                MessageBox.Show("当前已是最新版本。", MsgString.Title);
            }
            else
            {
                StringBuilder sb = new StringBuilder(string.Format("发现新版本 {0}，请更新。", nv.VersionNum));
                // A null note list counts as empty, so only the headline is shown.
                foreach (UpdateInfo info in nv.VersionInfoList ?? new List<UpdateInfo>())
                    sb.Append("\n" + info.UpdataInfo);
                MessageBox.Show(sb.ToString(), MsgString.Title);
            }
        }

        private bool LoginSucceeded()
        {
            SettingWorker work = SettingWorker.Work;
            // LastOperationTime is reset and the second-factor flag cleared before saving,
            // whichever path led here.
            work.LastOperationTime = DateTime.Now;
            work.IsNeedAuth = false;
            work.IsLogin = true;

            // The user's own saved settings are kept; a first login saves the form's settings.
            UserModel um = SQLiteHelper.Instance.IsExistUser(work.SettingData.UserName);
            if (um == null)
            {
                um = new UserModel();
                work.UpdateToUserModel(um);
                SQLiteHelper.Instance.InsertUser(um);
            }
            else
            {
                // Only the password and timesid are taken from the form; UpdateFrom below then
                // overwrites the rest of SettingData from the stored row.
                um.PassWord = work.SettingData.UserPassword;
                um.Timesid = work.SettingData.Timesid;
                SQLiteHelper.Instance.Updata(um);
            }
            work.UserModel = um;
            work.SettingData.UpdateFrom(um);

            // These run only after IsLogin is set and the user is saved, so auto-upload starts for
            // a logged-in user with the settings loaded.
            GetUserInfo();
            CheckCanOpenWeb();
            work.StartAutoUploadAttachment();
            return true;
        }

        /// <summary>
        /// Puts the password, RSA-encrypted with the server's public key (base64), into
        /// SettingData.RsaEncodedPwd.
        /// </summary>
        private TransferResult EncodePassword(string strPassword)
        {
            // A failed key request is returned as it is, so the caller reports it like a failed
            // login.
            TransferResult tr = LDServerApi.Inst.GetRsaPublicKey();
            if (tr.Code != ErrorCode.Success)
                return tr;
            try
            {
                ResponseRsaPublicKey key = Parse<ResponseRsaPublicKey>(tr.Response);
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(key.Public_key);
                    // Encrypts the UTF-8 bytes with PKCS#1 v1.5 padding (false turns OAEP off); a
                    // null password is encrypted as an empty one.
                    SettingWorker.Work.SettingData.RsaEncodedPwd = Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(strPassword ?? string.Empty), false));
                }
            }
            catch (Exception ex)
            {
                logger_.Debugs("EncodePassword Ex...");
                logger_.Debugs(ex);
                // Any parse or key error, such as a null key from Parse, turns the result into a
                // failure while keeping the key reply's body.
                tr.Code = ErrorCode.FAIL;
            }
            return tr;
        }

        private void ShowError(TransferResult tr)
        {
            string msg;
            // Timeouts come first. After that, a reply with a server message shows that message, a
            // reply without one shows the address error, and no reply at all shows the connection
            // failure.
            if (tr.Code == ErrorCode.ErrorCode_Http_Timeout || tr.Code == ErrorCode.ErrorCode_Server_Timeout)
                msg = MsgString.ConnectTimeout;
            else if (!string.IsNullOrEmpty(tr.Response) && !string.IsNullOrEmpty(tr.ErrInfo.Message))
                msg = tr.ErrInfo.Message;
            else if (!string.IsNullOrEmpty(tr.Response))
                msg = MsgString.ServerAddrErr;
            else
                msg = MsgString.ConnectFail;
            logger_.Debugs("server error " + tr.Code + ": " + msg);
            MessageBox.Show(msg, MsgString.Title);
        }

        private T Parse<T>(string json) where T : class
        {
            try
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                {
                    // as T gives null for an object of another type; a null json makes GetBytes
                    // throw, which the catch turns into null like any bad reply.
                    return serializer.ReadObject(ms) as T;
                }
            }
            catch (Exception ex)
            {
                logger_.Debugs("Parse " + typeof(T).Name + " Ex...");
                logger_.Debugs(ex);
                return null;
            }
        }

        private static string AddEndSlash(string address)
        {
            // Null and empty come back unchanged; "a/b" becomes "a/b/" and "a/b/" stays.
            if (string.IsNullOrEmpty(address) || address.EndsWith("/"))
                return address;
            return address + "/";
        }

        private ILogger logger_ = null;

        private static ServerMgr mgr_ = null;
    }
}
