/*
 * Wraps a cloud storage server's HTTP API: each call joins HostUrl, the "v2" segment and a sub-URL
 * template, then sends it through one shared Transfer object that keeps the session cookie and S
 * value. The login methods send with CookieMode.Save so those values are stored, and all other
 * requests use CookieMode.Used to reuse them. After a successful login, InitLDTaskMgr refreshes
 * the content host, server config and user ids, then passes them to a task manager from
 * LDTransMgrSvcLib that runs uploads queued by Upload and reports them through GetTaskChanged.
 * Preview helpers turn a target page URL into a signed jump URL built from a server token, the
 * session id, the S value and UserID. HostUrl and CachePath must be set before Init and login, and
 * login must come before calls that need the session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Security;
using System.Runtime.InteropServices;
using System.Security.Permissions;

using ServerHelper.Structs;
using ServerHelper.JsonModel;
using ServerHelper.Enum;
using CommonHelper;
using System.IO.Compression;
using LDTransMgrSvcLib;

namespace ServerHelper
{
    /// <summary>
    /// Holds per-session state (cookie-bearing Transfer, user and account ids, login token, task
    /// manager) that the request helpers read on every call, so one instance is used for one
    /// signed-in server.
    /// </summary>
    class LDTransfer
    {
        #region Fields

        /// <summary>
        /// Inserted between HostUrl and each sub URL. HostUrl is therefore expected to end with a
        /// slash, as the fallback HostUrl + "user/login" in LoginWeb also assumes.
        /// </summary>
        private const string Version = "v2";
        /// <summary>
        /// Group id given to the task manager for every new upload task and used again to ask which
        /// tasks changed, so both calls see the same set of tasks.
        /// </summary>
        private const string TaskGroupId = "MelbeNex";

        /// <summary>
        /// Used by LoginNormal only in ShareOut mode, picked when the user name contains "@"; the
        /// mobile form below is used otherwise.
        /// </summary>
        private const string ParamFormat_Login_Normal_Email = "user_slug=email:{0}&password={1}";
        private const string ParamFormat_Login_Normal_Mobile = "user_slug=mobile:{0}&password={1}";

        /// <summary>
        /// Body for certificate login, posted to HostCertificate plus SubUrl_Login_Certificate;
        /// both values are URL-encoded by Login before they are inserted.
        /// </summary>
        private const string ParamFormat_Login_Certificate = "username={0}&password={1}";

        /// <summary>
        /// Share-link body for share_out and share_in paths, the only form that carries neid; the
        /// password and description fields are always sent empty.
        /// </summary>
        private const string ParamFormat_CreateLink_Share = "mode={0}&password=&description=&path_type={1}&neid={2}&is_checked_watermark={3}";
        /// <summary>
        /// Link body for all other path types; the bool watermark flag is formatted as "True" or
        /// "False".
        /// </summary>
        private const string ParamFormat_CreateLink = "mode={0}&password=&description=&path_type={1}&is_checked_watermark={2}";
        /// <summary>
        /// Appended by CreateLink only when an expiry date is given, so the watermark flag then
        /// appears twice in the body.
        /// </summary>
        private const string ParamFormat_CreateLink_Expiration = "&expiration={0}&is_checked_watermark={1}";

        /// <summary>
        /// Move body used for renames: the same path type and from value fill both the source and
        /// destination slots, and overwrite is always false.
        /// </summary>
        private const string ParamFormat_RenameFolder = "root=databox&from_path={0}&to_path={1}&from_path_type={2}&from_from={3}&to_path_type={4}&to_from={5}&from_rev=&overwrite=false&from_nsid={6}&to_nsid={7}";

        // APIs: each API contains sub urls.
        private const string SubUrl_Rsa_Public_key = "/system/get_publickey";
        /// <summary>
        /// Password login; the second-factor flow continues with the code-send and code-verify
        /// endpoints below, each reusing evritra_token and currentTime from the previous step.
        /// </summary>
        private const string SubUrl_Login_Normal = "/user/login";
        /// <summary>
        /// Asks the server to send a verification code; its response refreshes evritra_token and
        /// lVerifyTime.
        /// </summary>
        private const string SubUrl_Login_Second_Auth = "/user/captche_send";
        /// <summary>
        /// Submits the verification code; success here initialises the task manager.
        /// </summary>
        private const string SubUrl_Login_With_CaptcheVerify = "/user/captche_verify";
        /// <summary>
        /// Checked through GetEnableJumpWeb.
        /// </summary>
        private const string SubUrl_GetEnableWeb = "/account/security/restrict/web/status";
        /// <summary>
        /// Read by GetServerVersion.
        /// </summary>
        private const string SubUrl_GetServer_Version = "/version/send_version";

        /// <summary>
        /// A complete query is already built in, so the caller adds nothing after it.
        /// </summary>
        private const string SubUrl_Default_AD = "/config/get?name=domain_login_enable&config_type=0&config_id=0";
        /// <summary>
        /// Read by GetAllDomains.
        /// </summary>
        private const string SubUrl_Get_Domains = "/ad/get_domains?isPhoneLogin=1";

        /// <summary>
        /// Relative to HostCertificate, not HostUrl, so HostCertificate must end with a slash.
        /// </summary>
        private const string SubUrl_Login_Certificate = "oauth/callback?source=win";
        private const string SubUrl_Login_Web = @"{0}index/api_login/{1}";

        // upload.
        private const string SubUrl_UploadAuth = "/fileops/auth_upload/databox{0}?bytes={1}&path_type={2}&from={3}&neid={4}&prefix_neid={5}&nsid={6}";

        // account.
        private const string SubUrl_GetAccountInfo = "/account/info/get";
        /// <summary>
        /// Response supplies User_id and Account_id, which GetUserInfo stores.
        /// </summary>
        private const string SubUrl_GetUserInfo = "/user/info/get";
        /// <summary>
        /// Returns an array of name/value config entries, which GetServerInfo scans.
        /// </summary>
        private const string SubUrl_GetServerInfo = "/config/get?config_type=0";
        /// <summary>
        /// Response supplies Protocol and Domain for HostContentUrl.
        /// </summary>
        private const string SubUrl_GetHostContent = "/region/get";

        /// <summary>
        /// CreateLink appends the URL-encoded file path directly after this.
        /// </summary>
        private const string SubUrl_CreateLink = "/delivery/create/databox";
        /// <summary>
        /// {1} is filled with a fresh GUID on each call, so every request URL differs; {2} takes
        /// nsid without encoding.
        /// </summary>
        private const string SubUrl_GetLink = "/delivery/metadata/{0}/?{1}&nsid={2}";
        /// <summary>
        /// Appended only when a password is passed, even an empty one.
        /// </summary>
        private const string SubUrl_GetLink_Password = "&password=";
        /// <summary>
        /// Used for documents in ShareOut mode, prefixed with HostContentUrl and Version.
        /// </summary>
        private const string SubUrl_GetPreviewDoc_Pub = @"/wopi/delivery/{0}/?mimetype=.{1}&delivery_token=&fileName={2}&size={3}";
        /// <summary>
        /// {0} and {1} receive HostContentUrl and Version, so the data URL sits inside the id
        /// parameter of a page on HostUrl.
        /// </summary>
        private const string SubUrl_GetPreviewDoc_Pri = @"/preview/preview.html?id={0}{1}/delivery/data/{2}/?token=&captcha=evritra&opType=preview&islink=true&fileName={3}&size={4}";

        /// <summary>
        /// {1} is the caller's preview source, URL-encoded before insertion.
        /// </summary>
        private const string SubUrl_GetPreview_Owa = @"/view/preview/preview_link_owa.html?previewTitle={0}&previewSrc={1}";

        /// <summary>
        /// Takes HostUrl as {0} and the neid as {1}, so no Version segment is added.
        /// </summary>
        private const string SubUrl_GetPreview_EvritraDoc = @"{0}/viewer/app/external.rest/{1}/content";

        // preview.
        private const string SubUrl_GetPreview = "thumb/files/databox/?delivery_code={0}&fileName={1}&size={2}";
        /// <summary>
        /// Picture preview page: cur takes the neid, S takes the session S value, deliveryCode
        /// takes the link code.
        /// </summary>
        private const string SubUrl_GetPreview_Pic = @"/view/thumb/thumbs.html?cur={0}&filecount=1&isDelivery=true&S={1}&sigleDelivery=true&deliveryCode={2}&linkSharingEnable=1&delivery_safe_switch=true";
        /// <summary>
        /// Read by GetPreviewOther when PreviewType contains "owa".
        /// </summary>
        private const string SubUrl_GetPreview_Other = @"/view/preview/preview_deliveryCad.html?neid={0}&fileName={1}&isDelivery=true&deliveryCode={2}";

        // folder.

        private const string SubUrl_GetFolderChildren = "/metadata/databox{0}?path_type={1}&include_deleted={2}&limit={3}&offset={4}&content_type={5}&orderby={6}&sort={7}";
        /// <summary>
        /// Same as the self listing plus prefix_neid, which GetTreeInfo fills from shared Common
        /// state.
        /// </summary>
        private const string ShareOutSubUrl_GetFolderChildren = "/metadata/databox{0}?path_type={1}&include_deleted={2}&limit={3}&offset={4}&content_type={5}&orderby={6}&sort={7}&prefix_neid={8}";
        /// <summary>
        /// Adds both from and prefix_neid, in that order, as {8} and {9}.
        /// </summary>
        private const string ShareInSubUrl_GetFolderChildren = "/metadata/databox{0}?path_type={1}&include_deleted={2}&limit={3}&offset={4}&content_type={5}&orderby={6}&sort={7}&from={8}&prefix_neid={9}";

        /// <summary>
        /// Unlike the other folder calls, the path goes straight after "create_folder/" with no
        /// "databox" prefix.
        /// </summary>
        private const string SubUrl_CreateFolder = "/fileops/create_folder/{0}?path_type={1}&from={2}&neid={3}&prefix_neid={4}&nsid={5}&pid={6}";
        /// <summary>
        /// ignore_share=true is always sent.
        /// </summary>
        private const string SubUrl_DeleteFolder = "/fileops/delete/databox{0}?path_type={1}&from={2}&neid={3}&prefix_neid={4}&ignore_share=true&nsid={5}";
        /// <summary>
        /// Rename uses this move endpoint with a POST body instead of query parameters.
        /// </summary>
        private const string SubUrl_RenameFolder = @"/fileops/move";

        /// <summary>
        /// Public thumbnail page used for non-document previews in ShareOut mode.
        /// </summary>
        private const string SubUrl_GetPreview_Public = @"/thumbs.html?delivery_code={0}&fromoutlook=true";

        /// <summary>
        /// First step of the jump flow: a POST with no body whose JSON response carries t_k.
        /// </summary>
        private const string SubUrl_GetJumpUrlTime_First = "/api/server/jump?type=0";
        /// <summary>
        /// Second step: {0} is the base64 target URL, {1} the at_k signature, {2} the session id,
        /// {3} the S value.
        /// </summary>
        private const string SubUrl_GetJumpUrlTime_Seconde = "/api/server/jump?type=1&url={0}&at_k={1}&X-EVRITRA-SESS-ID={2}&S={3}&language=zh";

        /// <summary>
        /// Read by GetWaterMark.
        /// </summary>
        private const string SubUrl_GetWaterMark = "/system/getWaterMark";
        /// <summary>
        /// Read by GetLinkDownWaterMark.
        /// </summary>
        private const string SubUrl_GetLinkDownWaterMark = "/config/get?config_type=0&name=is_open_watermark";


        /// <summary>
        /// Relative to HostUrl: {0} path, {1} revision, {2} neid, {3} file type.
        /// </summary>
        private const string Url_AudioVideo_PreView_Jump = @"view/preview/preview_multimedia.html?path={0}&rev={1}&path_type=self&from=&neid={2}&fileType={3}";

        /// <summary>
        /// Relative to HostUrl; {7} receives a whole storage URL built from HostContentUrl and the
        /// sub template below, inserted without further encoding.
        /// </summary>
        private const string Url_Other_PreView_Jump = @"view/preview/preview.html?id=/v2/dl_router/databox{0}&path_type=self&neid={1}&rev={2}&account_id={3}&uid={4}&size={5}&islocked={6}&storage_url={7}";
        /// <summary>
        /// Tail of the storage URL: {0} link code, {1} S value, {2} creator, {3} size, {4} path.
        /// </summary>
        private const string Url_Other_PreView_Sub_Jump = "v2&opType=preview&action=preview:download:upload:create:delivery:delete:rename:copy:move:comment:list&cid={0}&S={1}&creator={2}&size={3}&path={4}";

        /// <summary>
        /// {3} receives the file path as the display name and {4} the revision.
        /// </summary>
        private const string Url_DWG_PreView_Jump = @"view/preview/preview_cad.html?neid={0}&uid={1}&S={2}&name={3}&custom_preview_type=evritraDocs_owa&path_type=self&from=&domainusers=false&filetype=dwg&bgcolor=157BF8&color=2F332F&delivery_safe_switch=true&rev={4}&creator={5}&size={6}";
        /// <summary>
        /// The path fills both {3} (name) and {6} (path).
        /// </summary>
        private const string Url_WPS_PreView_Jump = @"view/preview/preview_owa.html?neid={0}&uid={1}&S={2}&name={3}&custom_preview_type=sharepoint_owa&path_type=self&from=&domainusers=false&filetype=wps&bgcolor=16bcb4&color=2F332F&delivery_safe_switch=true&creator={4}&size={5}&path={6}";

        /// <summary>
        /// Written by the StrTimestamp getter on each read and not read anywhere else in this
        /// class.
        /// </summary>
        string strTimestamp;
        /// <summary>
        ///  Logger.
        /// </summary>
        ILogger logger_;

        /// <summary>
        /// Transfer.
        /// </summary>
        Transfer transfer_ = new Transfer();

        /// <summary>
        ///  task manage.
        /// </summary>
        LDTransMgrSvcLib.ILDTransMgrSvc taskmgr_ = null;
        #endregion Fields

        #region Properties

        /// <summary>
        /// Cloud root Path.
        /// </summary>
        public string CloudRootPath
        {
            get;
            set;
        }

        /// <summary>
        /// Cache Path.
        /// </summary>
        public string CachePath
        {
            get;
            set;
        }

        /// <summary>
        /// Host Url.
        /// </summary>
        public string HostUrl
        {
            // Base of almost every request and jump URL; expected to end with a slash.
            get;
            set;
        }

        /// <summary>
        /// Content Host Url.
        /// </summary>
        public string HostContentUrl
        {
            // Set only by GetHostContentUrl, either to protocol + domain + "/" or to empty on
            // failure, and passed to the task manager as the data server host.
            get;
            private set;
        }

        /// <summary>
        /// Update Check Url.
        /// </summary>
        public string UpdateUrl
        {
            // Used as a complete URL by GetNewVersion, without HostUrl or Version.
            get;
            set;
        }

        /// <summary>
        /// Host certificate.
        /// </summary>
        public string HostCertificate
        {
            // Base URL for certificate login and the page LoginWeb opens after a certificate
            // login.
            get;
            set;
        }

        /// <summary>
        /// Is used certificate.
        /// </summary>
        public bool IsUsedCertificate
        {
            // Chooses between the certificate and normal login paths in Login.
            get;
            set;
        }

        /// <summary>
        /// Proxy
        /// </summary>
        public IWebProxy Proxy
        {
            // Passed to every request; starts as the system proxy.
            get;
            set;
        }

        /// <summary>
        /// UserID.
        /// </summary>
        public string UserID
        {
            // Filled by GetUserInfo and cleared on failure; used in login queries (sent as "-1"
            // when empty) and in every jump-URL signature.
            get;
            set;
        }

        /// <summary>
        /// AccountID.
        /// </summary>
        public string AccountID
        {
            // Filled alongside UserID by GetUserInfo; sent as account_id in login queries and
            // preview URLs.
            get;
            set;
        }

        /// <summary>
        /// evritra_token.
        /// </summary>
        public string evritra_token
        {
            // Server token from password login; an empty value after a successful login means no
            // second factor is needed and the task manager is started at once.
            get;
            set;
        }

        /// <summary>
        /// Verify time.
        /// </summary>
        public Int64 lVerifyTime
        {
            // Server currentTime saved with evritra_token and echoed back in the code-send and
            // code-verify requests.
            get;
            set;
        }

        /// <summary>
        /// Seconds since 1970-01-01.
        /// </summary>
        public string StrTimestamp
        {
            get
            {
                // Subtracts the epoch from local time; Convert.ToInt64 rounds the double to the
                // nearest whole second, so 1000.6 seconds gives "1001".
                DateTime dt = new DateTime(1970, 1, 1);
                TimeSpan ts = DateTime.Now.Subtract(dt);
                strTimestamp = Convert.ToInt64(ts.TotalSeconds).ToString();
                return strTimestamp;
            }
            // Assignments are discarded, because the getter always recomputes the value.
            set { }
        }

        /// <summary>
        /// PreviewType.
        /// </summary>
        public string PreviewType{ get; set;}

        /// <summary>
        /// is open the water mark
        /// </summary>
        public bool bIsOpenWatermark { get; set; }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public LDTransfer()
        {
            // Logger named after this type's full name.
            logger_ = LoggerManager.Instance.Create(CommonHelper.TypeEnum.LogFile, GetType().ToString());
            CloudRootPath = string.Empty;
            CachePath = string.Empty;
            HostUrl = string.Empty;
            HostContentUrl = string.Empty;
            UpdateUrl = string.Empty;
            HostCertificate = string.Empty;
            IsUsedCertificate = false;
            PreviewType = string.Empty;
            // Replaced later only if a caller sets Proxy.
            Proxy = WebRequest.GetSystemWebProxy();
            this.bIsOpenWatermark = false;
            // A ServicePointManager setting that affects every connection in the process, not only
            // this instance.
            ServicePointManager.DefaultConnectionLimit = int.MaxValue;
            // Also process-wide: requests may negotiate TLS 1.0, 1.1 or 1.2.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
        }

        /// <summary>
        /// Escape sequence.
        /// </summary>
        /// <param name="str">Src string.</param>
        /// <returns>Des string.</returns>
        public static string EscapeSequence(string str)
        {
            // Only "+" is escaped, so "a+b c" becomes "a%2Bb c" and all other characters stay as
            // they are.
            return str.Replace("+", "%2B");
        }

        /// <summary>
        /// Encode.
        /// </summary>
        /// <param name="text">Src text.</param>
        /// <returns>Des text.</returns>
        public static string Encode(string text)
        {
            // Produces URL-safe base64 without padding: "hi" gives "aGk=", which becomes "aGk"
            // after the replacements and the trim.
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            string secureUrlBase64 = Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_');
            return secureUrlBase64.TrimEnd('=');
        }

        /// <summary>
        /// Decode.
        /// </summary>
        /// <param name="secureUrlBase64">Src string.</param>
        /// <returns>Des string.</returns>
        public static string Decode(string secureUrlBase64)
        {
            // Reverses Encode: undoes the character swaps, then pads length % 4 == 2 with "==" and
            // == 3 with "=", so "aGk" decodes back to "hi"; a length with remainder 1 is not
            // padded and FromBase64String throws FormatException.
            secureUrlBase64 = secureUrlBase64.Replace('-', '+').Replace('_', '/');
            switch (secureUrlBase64.Length % 4)
            {
                case 2: secureUrlBase64 += "=="; break;
                case 3: secureUrlBase64 += "="; break;
            }
            byte[] bytes = Convert.FromBase64String(secureUrlBase64);
            return Encoding.UTF8.GetString(bytes);
        }
        #endregion Public methods

        #region Interface

        #region System

        /// <summary> 
        /// Init ServerHelper.
        /// </summary>
        public void Init()
        {
            try
            {
                // Removes the whole cache tree recursively; with CachePath still empty,
                // Directory.Exists returns false and nothing is deleted.
                if (Directory.Exists(CachePath))
                {
                    Directory.Delete(CachePath, true);
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, such as a locked file, is only logged, so Init never throws.
                logger_.Debugs("Init Ex...");
                logger_.Debugs(ex);
            }
        }


        /// <summary>
        /// Get default domain.
        /// </summary>
        public TransferResult GetDefaultDomain()
        {
            // GET with the session cookie and no extra parameters.
            string strUrl = HostUrl + Version + SubUrl_Default_AD;
            return SendUseCookieGetRequest(strUrl);
        }

        /// <summary>
        /// Get all domain.
        /// </summary>
        public TransferResult GetAllDomains()
        {
            // Same cookie GET as GetDefaultDomain, on the domain list endpoint.
            string strUrl = HostUrl + Version + SubUrl_Get_Domains;
            return SendUseCookieGetRequest(strUrl);
        }

        /// <summary>
        /// Login.
        /// </summary>
        /// <param name="strUserName">User name.</param>
        /// <param name="strPassword">Password.</param>
        /// <returns>TransferResult Instance.</returns>
        public TransferResult Login(string strUserName, string strPassword, bool isWeb)
        {
            // Both values are URL-encoded here, so LoginNormal and LoginUseCertificate receive
            // them already encoded and must not encode them again.
            string strSafeUserName = URLEncode(strUserName);
            string strSafePassword = URLEncode(strPassword);

            if (IsUsedCertificate)
            {
                return LoginUseCertificate(strSafeUserName, strSafePassword);
            }
            else
            {
                return LoginNormal(strSafeUserName, strSafePassword, isWeb);
            }
        }

        /// <summary>
        /// First step of the second-factor flow after a Login that returned a non-empty
        /// evritra_token.
        /// </summary>
        public TransferResult LoginGetVerifyCode(string strUserName, string strLoginAuthType)
        {
            return LoginSendVerifyCode(strUserName, strLoginAuthType);
        }

        /// <summary>
        /// Last step of the second-factor flow; on success this starts the task manager.
        /// </summary>
        public TransferResult LoginWithVerifyCode(string strUserName, string strLoginVerifyCode)
        {
            return LoginUseVerifyCode(strUserName, strLoginVerifyCode);
        }

        /// <summary>
        /// Open login web.
        /// </summary>
        public void LoginWeb(string strUserName, string strPassword)
        {
            // isWeb true makes LoginNormal skip reading the token and starting the task manager,
            // so this only refreshes the session cookie used to sign the jump URL.
            TransferResult tr = Login(strUserName, strPassword, true);

            if (ErrorCode.Success != tr.Code)
            {
                // On login failure the server's login page is opened in the default browser
                // instead.
                Process.Start(HostUrl + SubUrl_Login_Normal);
                return;
            }

            string strJumpUrl = string.Empty;

            if (IsUsedCertificate)
            {
                strJumpUrl = HostCertificate;
            }
            else
            {
                // An empty result means the jump request failed or the session or S value is
                // missing; in that case the plain login page on HostUrl is opened.
                if(string.IsNullOrEmpty(GetJumpUrl()))
                {
                    strJumpUrl = HostUrl + "user/login";
                }
                else
                {
                    strJumpUrl = GetJumpUrl();
                }
            }

            Process.Start(strJumpUrl);
        }

        /// <summary>
        /// Get server version.
        /// </summary>
        /// <returns>TransferResult Instance.</returns>
        public TransferResult GetServerVersion()
        {
            // Cookie GET with nTryTimes 2.
            string strUrl = HostUrl + Version + SubUrl_GetServer_Version;
            return SendUseCookieGetRequest(strUrl, null, 2);
        }

        

        /// <summary>
        /// Get the audio ,video preViewUrl.
        /// </summary>
        /// <returns>preViewUrl.</returns>

        public string GetAudioVideoPreViewJumpUrl(string strPath, string strRev, string strNeid, string strFileType)
        {
            // Returns empty when the token request fails or when the session id or S value is
            // missing.
            string strJumpUrl = string.Empty;

            // Each call requests a new t_k, so a jump URL is built from the token of that call.
            TransferResult tr = GetJumpUrlTime();

            if (ErrorCode.Success == tr.Code)
            {
                strJumpUrl = HostUrl;

                strJumpUrl += string.Format(Url_AudioVideo_PreView_Jump, strPath, strRev, strNeid, strFileType);

                // The target URL is base64-encoded with Encoding.Default, the system code page, so
                // non-ASCII path characters depend on that page.
                string strJmpUrl = Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(strJumpUrl));

                var json = new JavaScriptSerializer();
                // Parsed before the session check; a response that is not valid JSON throws out of
                // this method, because there is no catch here.
                var models = json.Deserialize<ResponseJumpUrlTime>(tr.Response);

                if (string.IsNullOrEmpty(GetSessionId()) || string.IsNullOrEmpty(getCookieS()))
                {
                    string strErr = string.Format(@"GetJumpUrl():SessionId [{0}], CookieS [{1}]", GetSessionId(), getCookieS());
                    logger_.Debugs(strErr);
                    return string.Empty;
                }

                // Signing key is t_k, session id and UserID joined by "_" plus a fixed suffix;
                // with t_k "5", session "ab" and UserID "7" it starts "5_ab_7_".
                string key = string.Format(@"{0}_{1}_{2}_lenovodata", models.t_k, GetSessionId(), UserID);

                // at_k is t_k, "_", then the lowercase 32-character MD5 hex of the key, giving for
                // example "5_" followed by 32 hex digits.
                string at_k = string.Format(@"{0}_{1}", models.t_k, FormsAuthentication.HashPasswordForStoringInConfigFile(key, "MD5").ToLower());

                string strUrl = HostUrl + Version + SubUrl_GetJumpUrlTime_Seconde;


                // Replaces the target URL with the second-step jump URL, which carries the encoded
                // target, the signature, the session id and the S value.
                strJumpUrl = string.Format(strUrl, strJmpUrl, at_k, GetSessionId(), getCookieS());
            }
            else
            {
                string strError = string.Format(@"GetJumpUrlTime() request failure, ErrorCode[{0}], Response [{1}]", tr.Code, tr.Response);
                logger_.Debugs(strError);
            }

            return strJumpUrl;
        }

        /// <summary>
        /// Get the other fileType preViewUrl.
        /// </summary>
        /// <returns>preViewUrl.</returns>

        public string GetOtherPreViewJumpUrl(string strPath, string strRev, string strNeid, string strSize, bool bLocked, string strCreator, string strCode)
        {
            string strJumpUrl = string.Empty;

            TransferResult tr = GetJumpUrlTime();

            if (ErrorCode.Success == tr.Code)
            {
                // The inner storage URL is built first from HostContentUrl and then inserted whole
                // as storage_url in the outer page URL on HostUrl.
                strJumpUrl = HostContentUrl;

                strJumpUrl += string.Format(Url_Other_PreView_Sub_Jump, strCode, getCookieS(), strCreator, strSize, strPath);

                // bLocked is formatted as "True" or "False"; the encoding, signing and error
                // handling after this match GetAudioVideoPreViewJumpUrl.
                strJumpUrl = HostUrl + string.Format(Url_Other_PreView_Jump, strPath, strNeid, strRev, AccountID, UserID, strSize, bLocked, strJumpUrl);

                string strJmpUrl = Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(strJumpUrl));

                var json = new JavaScriptSerializer();
                var models = json.Deserialize<ResponseJumpUrlTime>(tr.Response);

                if (string.IsNullOrEmpty(GetSessionId()) || string.IsNullOrEmpty(getCookieS()))
                {
                    string strErr = string.Format(@"GetJumpUrl():SessionId [{0}], CookieS [{1}]", GetSessionId(), getCookieS());
                    logger_.Debugs(strErr);
                    return string.Empty;
                }

                string key = string.Format(@"{0}_{1}_{2}_lenovodata", models.t_k, GetSessionId(), UserID);

                string at_k = string.Format(@"{0}_{1}", models.t_k, FormsAuthentication.HashPasswordForStoringInConfigFile(key, "MD5").ToLower());

                string strUrl = HostUrl + Version + SubUrl_GetJumpUrlTime_Seconde;


                strJumpUrl = string.Format(strUrl, strJmpUrl, at_k, GetSessionId(), getCookieS());
            }
            else
            {
                string strError = string.Format(@"GetJumpUrlTime() request failure, ErrorCode[{0}], Response [{1}]", tr.Code, tr.Response);
                logger_.Debugs(strError);
            }

            return strJumpUrl;
        }

        /// <summary>
        /// Get the dwg preViewUrl.
        /// </summary>
        /// <returns>preViewUrl.</returns>

        public string GetDWGPreViewJumpUrl(string strPath, string strRev, string strNeid, string strSize, bool bLocked, string strCreator, string strCode)
        {
            string strJumpUrl = string.Empty;

            TransferResult tr = GetJumpUrlTime();

            if (ErrorCode.Success == tr.Code)
            {
                strJumpUrl = HostUrl;

                // The caller's path fills the name slot and the revision fills rev; the signing
                // that follows matches GetAudioVideoPreViewJumpUrl.
                strJumpUrl += string.Format(Url_DWG_PreView_Jump, strNeid, UserID, getCookieS(), strPath, strRev,strCreator,strSize);

                string strJmpUrl = Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(strJumpUrl));

                var json = new JavaScriptSerializer();
                var models = json.Deserialize<ResponseJumpUrlTime>(tr.Response);

                if (string.IsNullOrEmpty(GetSessionId()) || string.IsNullOrEmpty(getCookieS()))
                {
                    string strErr = string.Format(@"GetJumpUrl():SessionId [{0}], CookieS [{1}]", GetSessionId(), getCookieS());
                    logger_.Debugs(strErr);
                    return string.Empty;
                }

                string key = string.Format(@"{0}_{1}_{2}_lenovodata", models.t_k, GetSessionId(), UserID);

                string at_k = string.Format(@"{0}_{1}", models.t_k, FormsAuthentication.HashPasswordForStoringInConfigFile(key, "MD5").ToLower());

                string strUrl = HostUrl + Version + SubUrl_GetJumpUrlTime_Seconde;


                strJumpUrl = string.Format(strUrl, strJmpUrl, at_k, GetSessionId(), getCookieS());
            }
            else
            {
                string strError = string.Format(@"GetJumpUrlTime() request failure, ErrorCode[{0}], Response [{1}]", tr.Code, tr.Response);
                logger_.Debugs(strError);
            }

            return strJumpUrl;
        }

        /// <summary>
        /// Get the wps preViewUrl.
        /// </summary>
        /// <returns>preViewUrl.</returns>

        public string GetWPSPreViewJumpUrl(string strPath, string strNeid,string strSize,bool bLocked, string strCreator, string strCode)
        {
            string strJumpUrl = string.Empty;

            TransferResult tr = GetJumpUrlTime();

            if (ErrorCode.Success == tr.Code)
            {
                strJumpUrl = HostUrl;

                // The path is passed twice, as name and as path; the signing steps match the other
                // preview jump methods.
                strJumpUrl += string.Format(Url_WPS_PreView_Jump, strNeid, UserID, getCookieS(), strPath, strCreator, strSize,strPath);

                string strJmpUrl = Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(strJumpUrl));

                var json = new JavaScriptSerializer();
                var models = json.Deserialize<ResponseJumpUrlTime>(tr.Response);

                if (string.IsNullOrEmpty(GetSessionId()) || string.IsNullOrEmpty(getCookieS()))
                {
                    string strErr = string.Format(@"GetJumpUrl():SessionId [{0}], CookieS [{1}]", GetSessionId(), getCookieS());
                    logger_.Debugs(strErr);
                    return string.Empty;
                }

                string key = string.Format(@"{0}_{1}_{2}_lenovodata", models.t_k, GetSessionId(), UserID);

                string at_k = string.Format(@"{0}_{1}", models.t_k, FormsAuthentication.HashPasswordForStoringInConfigFile(key, "MD5").ToLower());

                string strUrl = HostUrl + Version + SubUrl_GetJumpUrlTime_Seconde;


                strJumpUrl = string.Format(strUrl, strJmpUrl, at_k, GetSessionId(), getCookieS());
            }
            else
            {
                string strError = string.Format(@"GetJumpUrlTime() request failure, ErrorCode[{0}], Response [{1}]", tr.Code, tr.Response);
                logger_.Debugs(strError);
            }

            return strJumpUrl;
        }

        /// <summary>
        /// Get the preViewUrl.
        /// </summary>
        /// <returns>preViewUrl.</returns>
        public string GetJumpUrl()
        {
            string strJumpUrl = string.Empty;

            TransferResult tr = GetJumpUrlTime();

            if (ErrorCode.Success == tr.Code)
            {
                // The jump target is the server's language page on HostUrl, so the browser arrives
                // already signed in.
                strJumpUrl = HostUrl + "language/set/cn";

                string strJmpUrl = Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(strJumpUrl));

                var json = new JavaScriptSerializer();
                var models = json.Deserialize<ResponseJumpUrlTime>(tr.Response);

                if (string.IsNullOrEmpty(GetSessionId()) || string.IsNullOrEmpty(getCookieS()))
                {
                    string strErr = string.Format(@"GetJumpUrl():SessionId [{0}], CookieS [{1}]", GetSessionId(), getCookieS());
                    logger_.Debugs(strErr);
                    return string.Empty;
                }

                string key = string.Format(@"{0}_{1}_{2}_lenovodata", models.t_k, GetSessionId(), UserID);

                string at_k = string.Format(@"{0}_{1}", models.t_k, FormsAuthentication.HashPasswordForStoringInConfigFile(key, "MD5").ToLower());

                string strUrl = HostUrl + Version + SubUrl_GetJumpUrlTime_Seconde;


                strJumpUrl = string.Format(strUrl, strJmpUrl, at_k, GetSessionId(), getCookieS());
            }
            else
            {
                string strError = string.Format(@"GetJumpUrlTime() request failure, ErrorCode[{0}], Response [{1}]", tr.Code, tr.Response);
                logger_.Debugs(strError);
            }

            return strJumpUrl;
        }

        /// <summary>
        /// Get the preViewUrlTimes.
        /// </summary>
        /// <returns>preViewUrlTimes.</returns>
        /// 
        public TransferResult GetJumpUrlTime()
        {
            // POST with a null body through the cookie helper, which defaults to nTryTimes 2.
            string strUrl = HostUrl + Version + SubUrl_GetJumpUrlTime_First;

            return SendUseCookiePostRequest(strUrl, null);
        }

        /// <summary>
        /// Get account info.
        /// </summary>
        /// <returns>TransferResult Instance.</returns>
        public TransferResult GetAccountInfo()
        {
            // Cookie GET with nTryTimes 2; the response is returned unparsed.
            string strUrl = HostUrl + Version + SubUrl_GetAccountInfo;
            return SendUseCookieGetRequest(strUrl, null, 2);
        }

        /// <summary>
        /// Get user info.
        /// </summary>
        /// <returns>TransferResult Instance.</returns>
        public TransferResult GetUserInfo()
        {
            string strUrl = HostUrl + Version + SubUrl_GetUserInfo;
            TransferResult tr = SendUseCookieGetRequest(strUrl, null, 2);
            // On success the ids are stored on this instance; a response that is not valid JSON
            // throws here without being caught.
            if (ErrorCode.Success == tr.Code)
            {
                var json = new JavaScriptSerializer();
                var models = json.Deserialize<ResponseUserInfo>(tr.Response);
                UserID = models.User_id;
                AccountID = models.Account_id;
            }
            else
            {
                // Clearing both ids on failure makes the next LoginNormal send "-1" for account_id
                // and uid.
                UserID = string.Empty;
                AccountID = string.Empty;
            }
            return tr;
        }

        /// <summary>
        /// Get server info.
        /// </summary>
        public void GetServerInfo()
        {
            string strUrl = HostUrl + Version + SubUrl_GetServerInfo;
            TransferResult tr = SendUseCookieGetRequest(strUrl, null, 2);

            if (ErrorCode.Success == tr.Code)
            {
                try
                {
                    var json = new JavaScriptSerializer();
                    // Any parse error, or a null Value in a watermark entry, is caught below and
                    // logged, leaving earlier settings unchanged.
                    LDServerConfig[] infos = json.Deserialize<LDServerConfig[]>(tr.Response);

                    foreach (LDServerConfig info in infos)
                    {
                        if(info.Name == "custom_preview_type")
                        {
                            // PreviewType decides the document preview branch in GetPreviewDoc and
                            // whether GetPreviewOther returns anything.
                            PreviewType = info.Value;
                        }
                        else if(info.Name == "is_open_watermark")
                        {
                            string strIsOpen = info.Value.ToLower();
                            // The comparison is made after lowercasing, so "True" and "TRUE" both
                            // count as on; any other value turns the watermark off.
                            bIsOpenWatermark = strIsOpen.CompareTo("true") == 0;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    logger_.Debugs("LDTransferLayer Ex...");
                    logger_.Debugs(ex);
                }
            }
        }

        /// <summary>
        /// Get new version.
        /// </summary>
        public TransferResult GetNewVersion()
        {
            // UpdateUrl is used exactly as set; when it is still empty the request goes to an
            // empty URL.
            return SendUseCookieGetRequest(UpdateUrl, null, 2);
        }
        #endregion System

        #region WaterMark

        /// <summary>
        /// get the water mark setting.
        /// </summary>
        /// <returns>TransferResult Instance.</returns>
        public TransferResult GetWaterMark()
        {
            // Cookie GET with a null parameter string.
            string strUrl = HostUrl + Version + SubUrl_GetWaterMark;
            return SendUseCookieGetRequest(strUrl, null);

        }

        public TransferResult GetLinkDownWaterMark()
        {
            // Reads the is_open_watermark config entry directly, separately from GetServerInfo.
            string strUrl = HostUrl + Version + SubUrl_GetLinkDownWaterMark;

            return SendUseCookieGetRequest(strUrl, null);
        }
        #endregion WaterMark

        #region Link

        /// <summary>
        /// Create link.
        /// </summary>
        /// <param name="strPathFileName">Create file path.</param>
        /// <param name="dtValid">Link expiration date.</param>
        /// <returns>TransferResult Instance.</returns>
        public TransferResult CreateLink(string strPathFileName, DateTime dtValid, string type, string neid, string nsid, string strPriviType = "" ,bool bStartWatermark = false)
        {
            string strUrl = HostUrl + Version + SubUrl_CreateLink;

            // The file path is URL-encoded and appended to the endpoint path itself, not placed in
            // the body.
            strUrl += URLEncode(strPathFileName);
            string strParam = "";
            if (type == "share_out" || type == "share_in")
            {
                // share_out and share_in pass the caller's mode and neid unchanged.
                strParam = string.Format(ParamFormat_CreateLink_Share, strPriviType, type , neid, bStartWatermark);
            }
            else if(type == "self")
            {
                // For type "self" the caller's mode is replaced by "rp"; with no nsid and no
                // expiry the body is
                // "mode=rp&password=&description=&path_type=self&is_checked_watermark=False".
                strPriviType = "rp";
                strParam = string.Format(ParamFormat_CreateLink, strPriviType, type, bStartWatermark);
            }
            else
            {
                // Any other type uses the caller's mode, empty by default, and sends no neid.
                strParam = string.Format(ParamFormat_CreateLink, strPriviType, type, bStartWatermark);
            }


            // nsid is appended without encoding and only when non-empty.
            if(!string.IsNullOrEmpty(nsid))
            {
                strParam += "&nsid=";
                strParam += nsid;
            }

            // DateTime.MaxValue means no expiry; any other date is sent as yyyy-MM-dd, so only its
            // date part counts.
            if (dtValid != DateTime.MaxValue)
            {
                strParam += string.Format(ParamFormat_CreateLink_Expiration, dtValid.ToString("yyyy-MM-dd"), bStartWatermark);
            }

            return SendUseCookiePostRequest(strUrl, strParam);
        }

        /// <summary>
        /// Get link info.
        /// </summary>
        /// <param name="strCode">Link code.</param>
        /// <param name="strPassword">Password.</param>
        /// <returns>TransferResult Instance.</returns>
        public TransferResult GetLink(string strCode, string strFileName, string strPassword, string strNsid)
        {
            string strRandom = Guid.NewGuid().ToString();
            // The code is URL-encoded, a random GUID fills the query slot and nsid is inserted as
            // given.
            string strTempUrl = HostUrl + Version + string.Format(SubUrl_GetLink, URLEncode(strCode), strRandom,strNsid);
            // A null password adds nothing, while an empty string still adds "&password=".
            if (strPassword != null)
            {
                strTempUrl = strTempUrl + SubUrl_GetLink_Password + URLEncode(strPassword);
            }

            return SendUseCookieGetRequest(strTempUrl, null, 2);
        }

        public string GetPreviewOther(string strCode, string strType, string fileName, string fileSize, string neid, string strExtType, string strRev = "", string strSize = "", bool bLocked = false, string strCreator = "" )
        {
            string strTempUrl = string.Empty;

            string strFileName = URLEncode(fileName);

            {
                // Returns an empty string unless the server's preview type contains "owa".
                if(PreviewType.Contains("owa"))
                {
                    // Built on the content host rather than HostUrl.
                    strTempUrl = HostContentUrl + Version;

                    strTempUrl += string.Format(SubUrl_GetPreview_Other, neid, strFileName, strCode);
                }
            }

                return strTempUrl;
            }

        /// <summary>
        /// Get preview doc url.
        /// </summary>
        /// <param name="strCode">Public shared id.</param>
        /// <param name="fileName">File nane.</param>
        /// <param name="strSize">size.</param>
        /// <returns>TransferResult Instance.</returns>
        public string GetPreviewDoc(string strCode, string strType, string fileName, string fileSize, string neid, string strExtType, string strRev = "", string strSize = "", bool bLocked = false, string strCreator = "", string strPreview = "")
        {
            string strTempUrl = string.Empty;

            string strFileName = URLEncode(fileName);

            string cookieS = getCookieS();

            // The document branch is checked first, so a doc file in ShareOut mode gets the WOPI
            // URL instead of the public thumbnail page.
            if(strExtType.Contains("doc"))
            {
                // Common.Cfg.CurrentType is shared global state, and it also changes the login
                // body in LoginNormal.
                if (Common.Cfg.CurrentType == OutlookType.ShareOut)
                {
                    strTempUrl = HostContentUrl + Version;

                    strTempUrl += string.Format(SubUrl_GetPreviewDoc_Pub, strCode, strType, strFileName, fileSize);
                }
                else if (PreviewType.Contains("owa"))
                {
                    strTempUrl = HostUrl;
                    strTempUrl += string.Format(SubUrl_GetPreview_Owa, strFileName, URLEncode(strPreview));
                }
                else if (PreviewType == "evritra")
                {
                    // An exact match on "evritra" is needed here, whereas the owa check above is a
                    // substring test.
                    strTempUrl = string.Format(SubUrl_GetPreview_EvritraDoc, HostUrl, neid);
                }
                else
                {
                    // Fallback for documents: a preview page on HostUrl whose id embeds the
                    // content host, Version and the link code.
                    strTempUrl = HostUrl + string.Format(SubUrl_GetPreviewDoc_Pri, HostContentUrl, Version, strCode, strFileName, fileSize);
                }
            }
            else if (Common.Cfg.CurrentType == OutlookType.ShareOut)
            {
                // Every non-document preview in ShareOut mode uses the public thumbnail page,
                // whatever strExtType is.
                strTempUrl = HostUrl + string.Format(SubUrl_GetPreview_Public, strCode);
            }
            else if (strExtType.Contains("other"))
            {
                // Re-encoded with plain UrlEncode, so "/" becomes "%2f" and a space becomes "+",
                // unlike URLEncode, which keeps both readable.
                strFileName = System.Web.HttpUtility.UrlEncode(fileName, System.Text.Encoding.UTF8);
                // Only txt and dwg are handled here; any other "other" type returns an empty
                // string.
                if (strType.Contains("txt"))
                {
                    strTempUrl = GetOtherPreViewJumpUrl(strFileName, strRev, neid, strSize, bLocked, strCreator, strCode);
                }
                else if (strType.Contains("dwg"))
                {
                    strTempUrl = GetDWGPreViewJumpUrl(strFileName, strRev, neid, strSize, bLocked, strCreator, strCode);
                }
            }
            else if (strExtType.Contains("pic"))
            {
                // The picture page needs the S value taken from the cookie before the branches.
                strTempUrl = HostUrl + string.Format(SubUrl_GetPreview_Pic, neid, cookieS, strCode);
            }
            else if (strExtType.Contains("wps"))
            {
                strFileName = System.Web.HttpUtility.UrlEncode(fileName, System.Text.Encoding.UTF8);
                strTempUrl = GetWPSPreViewJumpUrl(strFileName, neid, strSize, bLocked, strCreator, strCode);
            }
            else
            {
                strFileName = System.Web.HttpUtility.UrlEncode(fileName, System.Text.Encoding.UTF8);
                // Every extension type not matched above is treated as audio or video, with
                // strType sent as the file type.
                strTempUrl = GetAudioVideoPreViewJumpUrl(strFileName, strRev, neid, strType);
            }

            return strTempUrl;
        }
        #endregion Link

        #region Folder

        /// <summary>
        /// Get folder children.
        /// </summary>
        /// <param name="strPath">Folder path.</param>
        /// <returns>TransferResult Instance.</returns>
        public TransferResult GetTreeInfo(string strPath, string strFileType, string type, string neid, string nsid)
        {
            string strNewPath = URLEncode(strPath);
            bool bDeleted = false;
            // Each listing asks for at most 1000 entries from offset 0, sorted by name in
            // descending order; deleted items are excluded, because the bool is formatted as
            // "False".
            string strLimit = 1000.ToString();
            string strOffset = 0.ToString();
            string strContentType = URLEncode(strFileType);
            string strOrderby = "name";
            string strDesc = "desc";
            string strRandom = Guid.NewGuid().ToString();
            string strParam = HostUrl;
            string strNsid = "";
            // nsid and neid are added to the template text before string.Format runs, so they must
            // not contain "{" or "}" or Format throws.
            if(!string.IsNullOrEmpty(nsid))
            {
                strNsid = "&nsid=" + nsid;
            }
            // With no neid this is a bare "&", so the GUID still starts a new query item.
            string strNeid = "&";
            if(!string.IsNullOrEmpty(neid))
            {
                strNeid = "&neid=" + neid + "&";
            }

            if (type == "share_out")
            {

                // Order after the template is nsid, neid, then the GUID; for example neid "5" and
                // no nsid gives "...&prefix_neid=P&neid=5&" followed by the GUID.
                strParam += Version + ShareOutSubUrl_GetFolderChildren;
                strParam += strNsid;
                strParam += strNeid;
                strParam += strRandom;

                // prefix_neid comes from the static Common class, not from the method's
                // parameters.
                strParam = string.Format(strParam, strNewPath, type, bDeleted, strLimit, strOffset, strContentType, strOrderby, strDesc, CommonHelper.Common.prefix_neid);
                
            }
            else if (type == "share_in")
            {
                strParam += Version + ShareInSubUrl_GetFolderChildren;
                strParam += strNsid;
                strParam += strNeid;
                strParam += strRandom;
                // share_in also takes its from value from Common, placed before prefix_neid.
                strParam = string.Format(strParam, strNewPath, type, bDeleted, strLimit, strOffset, strContentType, strOrderby, strDesc, CommonHelper.Common.from, CommonHelper.Common.prefix_neid);
            }
            else
            {
                strParam += Version + SubUrl_GetFolderChildren;
                strParam += strNsid;
                strParam += strNeid;
                strParam += strRandom;

                // Self and any other type use the plain template with only eight placeholders.
                strParam = string.Format(strParam, strNewPath, type, bDeleted, strLimit, strOffset, strContentType, strOrderby, strDesc);
            }
            
            return SendUseCookieGetRequest(strParam, null, 2);
        }

        /// <summary>
        /// Create folder.
        /// </summary>
        /// <param name="strPath">Folder path.</param>
        /// <returns>TransferResult Instance.</returns>
        public TransferResult CreateFolder(string strPath, string strPrefixNeid, string strNeid, string strFrom, string strType, string strNsid, string strPid)
        {
            // Only the path is encoded; the other query values are inserted as given.
            string strNewPath = URLEncode(strPath);
            string strParam = HostUrl + Version + string.Format(SubUrl_CreateFolder, strNewPath, strType, strFrom,strNeid, strPrefixNeid, strNsid, strPid);
            // POST with no body and nTryTimes 2.
            return SendUseCookiePostRequest(strParam, null, 2);
        }

        /// <summary>
        /// Delete folder.
        /// </summary>
        /// <param name="strPath">Folder path.</param>
        /// <returns>TransferResult Instance.</returns>
        public TransferResult DeleteFolder(string strPath, string strPrefixNeid, string strNeid, string strFrom, string strType, string strNsid)
        {
            string strNewPath = URLEncode(strPath);
            // ignore_share=true is fixed by the template.
            string strParam = HostUrl + Version + string.Format(SubUrl_DeleteFolder, strNewPath, strType, strFrom, strNeid, strPrefixNeid, strNsid);
            return SendUseCookiePostRequest(strParam, null, 2);
        }

        /// <summary>
        /// Rename folder.
        /// </summary>
        /// <param name="strOldName">Old folder path.</param>
        /// <param name="strNewName">New folder path.</param>
        public TransferResult RenameFolder(string strOldName, string strNewName, string strFrom, string strType, string strFromNsid, string strToNsid)
        {
            string strOldFolderName = URLEncode(strOldName);
            string strNewFolderName = URLEncode(strNewName);
            string strUrl = HostUrl + Version + SubUrl_RenameFolder;
            // strType and strFrom are passed twice, filling both the source and destination slots,
            // so a rename cannot cross path types.
            string strParam = string.Format(ParamFormat_RenameFolder, strOldFolderName, strNewFolderName, strType, strFrom, strType, strFrom, strFromNsid, strToNsid);

            return SendUseCookiePostRequest(strUrl, strParam);
        }
        #endregion Folder

        #region LD Transfer

        /// <summary>
        /// Get upload authority.
        /// </summary>
        /// <param name="strCloudPath">Cloud path.</param>
        /// <param name="lSize">Size.</param>
        /// <returns>TransferResult Instance.</returns>
        public TransferResult UploadAuth(string strCloudPath, long lSize, string strNsid)
        {
            // Empty prefix, neid and from values are sent for plain paths.
            return UploadAuth(strCloudPath, lSize, string.Empty, string.Empty, string.Empty, strNsid);
        }

        /// <summary>
        /// Get upload authority.
        /// </summary>
        /// <param name="strCloudPath">Cloud path.</param>
        /// <param name="lSize">Size.</param>
        /// <returns>TransferResult Instance.</returns>
        public TransferResult UploadAuth(string strCloudPath, long lSize, string strPrefixNeid, string strNeid, string strFrom, string strNsid="")
        {
            // bytes takes lSize in decimal and path_type comes from Common.CloudType, not from a
            // parameter.
            string strParamUrl = HostUrl + Version + string.Format(SubUrl_UploadAuth, URLEncode(strCloudPath), lSize, CommonHelper.Common.CloudType, strFrom, strNeid, strPrefixNeid, strNsid);

            return SendUseCookieGetRequest(strParamUrl, null, 2);
        }

        /// <summary>
        /// Upload file.
        /// </summary>
        /// <param name="strCloudPath">Cloud path.</param>
        /// <param name="strLocalPath">Local path.</param>
        /// <returns>Start message.</returns>
        public string Upload(string strCloudPath, string strLocalPath)
        {
            // Plain upload: empty prefix neid, neid and from.
            return Upload(strCloudPath, strLocalPath, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// Upload file.
        /// </summary>
        /// <param name="strCloudPath">Cloud path.</param>
        /// <param name="strLocalPath">Local path.</param>
        /// <returns>Start message.</returns>
        public string Upload(string strCloudPath, string strLocalPath, string strPrefixNeid, string strNeid, string strFrom)
        {
            // The file is described as a non-directory with size 0 and an empty revision; the task
            // manager receives the local path separately.
            SBoxFileInfomation sboxFile = new SBoxFileInfomation();
            sboxFile.isdir = 0;
            sboxFile.size = 0;
            sboxFile.from = strFrom;
            sboxFile.neid = strNeid;
            // Path type comes from shared Common state, the same source UploadAuth uses.
            sboxFile.pathtype = CommonHelper.Common.CloudType;
            sboxFile.prefixneid = strPrefixNeid;
            sboxFile.rev = "";
            sboxFile.path = strCloudPath;
            return Upload(sboxFile, strLocalPath);
        }

        /// <summary>
        /// Get upload information.
        /// </summary>
        /// <returns>Task infomation.</returns>
        public List<TaskInfo> GetTaskChanged()
        {
            List<TaskInfo> lists = new List<TaskInfo>();

            // Needs an initialised task manager; the returned id list is comma-separated and
            // handled dynamically, so Split is bound at run time.
            dynamic taskIds = taskmgr_.GetChangedTaskIdList(TaskGroupId);

            string[] Ids = taskIds.Split(',');
            if (Ids == null)
            {
                return lists;
            }

            foreach (string id in Ids)
            {
                // Empty entries are skipped, so "a,,b," yields tasks a and b.
                if(id != null && id != "")
                {
                    string strTask = taskmgr_.GetTaskInfo(id);

                    var json = new JavaScriptSerializer();
                    // Each task's JSON is fetched and parsed separately, in list order.
                    var models = json.Deserialize<TaskInfo>(strTask);
                    lists.Add(models);
                }
            }
            return lists;
        }

        /// <summary>
        /// cancel task.
        /// </summary>
        /// <returns>Start message.</returns>
        public void CancelTask(string strTaskId)
        {
            // Does nothing when the task manager was never started or was reset after a failed
            // login or init.
            if(taskmgr_ != null)
            {
                taskmgr_.DeleteTask(strTaskId);
            }
        }

        /// <summary>
        /// Stop task.
        /// </summary>
        /// <returns>Start message.</returns>
        public void StopTask(string strTaskId)
        {
            // Same guard as CancelTask.
            if (taskmgr_ != null)
            {
                taskmgr_.StopTask(strTaskId);
            }
        }
        #endregion LD Transfer


        /// <summary>
        /// Get enable jump web status.
        /// </summary>
        public TransferResult GetEnableJumpWeb()
        {
            // Cookie GET with an empty string, not null, as the parameter.
            return SendUseCookieGetRequest(HostUrl + Version + SubUrl_GetEnableWeb, string.Empty);
        }

        /// <summary>
        /// Returns the server's public key response unparsed.
        /// </summary>
        public TransferResult GetRsaPublicKey()
        {
            return SendUseCookieGetRequest(HostUrl + Version + SubUrl_Rsa_Public_key, string.Empty);
        }
        #endregion Interface

        #region Private methods

        /// <summary>
        /// Login.
        /// </summary>
        /// <param name="strUserName">User name.</param>
        /// <param name="strPassword">Password.</param>
        /// <returns>TransferResult Instance.</returns>
        private TransferResult LoginNormal(string strUserName, string strPassword,bool isWeb)
        {
            string strUrl = HostUrl + Version + SubUrl_Login_Normal;
            // The query carries the current S value, account id and user id, defaulting to
            // "undefined", "-1" and "-1" before any session exists.
            strUrl = strUrl + "?" + string.Format(@"account_id={1}&uid={2}&S={0}", (string.IsNullOrEmpty(getCookieS())) ? "undefined" : getCookieS(), string.IsNullOrEmpty(AccountID) ? "-1" : AccountID, string.IsNullOrEmpty(UserID) ? "-1" : UserID);
            string strParam = string.Empty;
            if (Common.Cfg.CurrentType != OutlookType.ShareOut)
            {
                // Outside ShareOut mode, a non-empty timesid from LDServerApi adds bind_type=true
                // and that timesid to the body.
                if (LDServerApi.Inst.TheTimesid != null && LDServerApi.Inst.TheTimesid != "")
                {
                    strParam = string.Format(@"user_slug={0}&password={1}&bind_type=true&timesid={2}", strUserName, strPassword, LDServerApi.Inst.TheTimesid);
                }
                else
                {
                    strParam = string.Format(@"user_slug={0}&password={1}", strUserName, strPassword);
                }
            }
            else
            {
                // In ShareOut mode the user name is prefixed "email:" when it contains "@" and
                // "mobile:" otherwise; the values arrive already URL-encoded from Login.
                if (strUserName.Contains("@"))
                {
                    strParam = string.Format(ParamFormat_Login_Normal_Email, strUserName, strPassword);
                }
                else
                {
                    strParam = string.Format(ParamFormat_Login_Normal_Mobile, strUserName, strPassword);
                }
            }
 
            // Saves the returned cookie and S value for all later requests; nTryTimes defaults to
            // 0 here.
            TransferResult tr = SendInitCookiePostRequest(strUrl, strParam);

            // Web logins stop here, so they neither update the token nor start the task manager.
            if (!isWeb)
            {
                if(tr.Code == ErrorCode.Success)
                {
                    try
                    {
                        var json = new JavaScriptSerializer();
                        var models = json.Deserialize<ResponseLogin>(tr.Response);

                        evritra_token = models.evritra_token;
                        lVerifyTime = models.currentTime;
                    }
                    catch (System.Exception ex)
                    {
                        logger_.Debugs("LoginVerifyCode Ex...");
                        logger_.Debugs(ex);
                        // A parse failure leaves the task manager unset.
                        taskmgr_ = null;
                    }

                    // An empty token means no second factor is required, so the task manager
                    // starts now; otherwise it starts only after LoginWithVerifyCode succeeds.
                    if (string.IsNullOrEmpty(evritra_token))
                    {
                        InitLDTaskMgr(tr.ParamS);
                    }
                }
            }

            return tr;
        }

        /// <summary>
        /// Login.
        /// </summary>
        /// <param name="strUserName">User name.</param>
        /// <returns>TransferResult Instance.</returns>
        private TransferResult LoginSendVerifyCode(string strUserName, string strLoginAuthType)
        {
            string strUrl = HostUrl + Version + SubUrl_Login_Second_Auth;
            // Unlike LoginNormal, the S value and ids are sent as they are, with no defaults when
            // empty.
            strUrl = strUrl + "?" + string.Format(@"S={0}&account_id={1}&uid={2}", getCookieS(), AccountID, UserID);

            string strParam = string.Empty;
            // In ShareOut mode the body stays empty.
            if (Common.Cfg.CurrentType != OutlookType.ShareOut)
            {  
                // The user name is encoded here, so callers pass it raw; the token and time come
                // from the previous login step.
                strParam = string.Format(@"user_slug={0}&evritra_token={1}&currentTime={2}", URLEncode(strUserName), evritra_token, lVerifyTime);
            }

            TransferResult tr = SendInitCookiePostRequest(strUrl, strParam);

            try
            {
                if (ErrorCode.Success == tr.Code)
                {
                    var json = new JavaScriptSerializer();
                    var models = json.Deserialize<ResponseLoginCaptche>(tr.Response);
                    // The fresh token and time replace the old ones for the verify call that
                    // follows.
                    evritra_token = models.evritra_token;
                    lVerifyTime = models.currentTime;
                }
            }
            catch (System.Exception ex)
            {
                logger_.Debugs("LoginVerifyCode Ex...");
                logger_.Debugs(ex);
                taskmgr_ = null;
            }
            

            return tr;
        }



        /// <summary>
        /// Login use strLoginAuthType & strLoginVerifyCode.
        /// </summary>
        /// <param name="strUserName">User name.</param>
        /// <returns>TransferResult Instance.</returns>
        private TransferResult LoginUseVerifyCode(string strUserName, string strLoginVerifyCode)
        {
            string strUrl = HostUrl + Version + SubUrl_Login_With_CaptcheVerify;
            strUrl = strUrl + "?" + string.Format(@"S={0}&account_id={1}&uid={2}", getCookieS(), AccountID, UserID);

            string strParam = string.Empty;
            if (Common.Cfg.CurrentType != OutlookType.ShareOut)
            {
                // The verification code is inserted without encoding.
                strParam = string.Format(@"user_slug={0}&evritra_token={1}&currentTime={2}&captcha={3}", URLEncode(strUserName), evritra_token, lVerifyTime, strLoginVerifyCode);
            }

            // Saves the new cookie and S value, which InitLDTaskMgr then reads.
            TransferResult tr = SendInitCookiePostRequest(strUrl, strParam);
            if (ErrorCode.Success == tr.Code)
            {
                InitLDTaskMgr(tr.ParamS);
            }

            return tr;
        }

        /// <summary>
        /// Login use certificate.
        /// </summary>
        /// <param name="strUserName">User name.</param>
        /// <param name="strPassword">Password.</param>
        /// <returns>TransferResult Instance.</returns>
        private TransferResult LoginUseCertificate(string strUserName, string strPassword)
        {
            string strUrl = HostCertificate + SubUrl_Login_Certificate;
            string strParam = string.Format(ParamFormat_Login_Certificate, strUserName, strPassword);
            // Saves the cookie like the other login calls.
            TransferResult tr = SendInitCookiePostRequest(strUrl, strParam);

            logger_.Debugs("********************登录tr.code:" + tr.Code.ToString());

            var json = new JavaScriptSerializer();
            CertificationErrorJson model = null;
            try
            {
                // The certificate endpoint returns a JSON object whose Code field signals the
                // result; a response that cannot be parsed is reported as
                // CertificationErrorJsonFail.
                model = json.Deserialize<CertificationErrorJson>(tr.Response);
            }
            catch (System.Exception ex)
            {
                logger_.Debugs(ex);
                tr.Code = ErrorCode.CertificationErrorJsonFail;
            }

            if (model != null)
            {
                // Only an empty Code counts as success; any other value, including a null Code,
                // marks the login failed and clears the task manager.
                if (model.Code == string.Empty)
                {
                    InitLDTaskMgr(tr.ParamS);
                }
                else
                {
                    tr.Code = ErrorCode.CertificationErrorJsonFail;
                    taskmgr_ = null;
                }
            }

            return tr;
        }

        /// <summary>
        /// Login use normal.
        /// </summary>
        /// <param name="strUserName">User name.</param>
        /// <param name="strPassword">Password.</param>
        /// <returns>TransferResult Instance.</returns>
        private TransferResult LoginWebNormal(string strUserName, string strPassword)
        {
            // Same as LoginNormal with isWeb true, so no token is read and no task manager starts.
            return LoginNormal(strUserName, strPassword,true);
        }

        /// <summary>
        /// Login use certificate.
        /// </summary>
        /// <param name="strUserName">User name.</param>
        /// <returns>TransferResult Instance.</returns>
        private TransferResult LoginWebUseCertificate(string strUserName, string strPassword)
        {
            // Delegates unchanged; certificate login has no web variant.
            return LoginUseCertificate(strUserName, strPassword);
        }

        /// <summary>
        /// Get SessionId.
        /// </summary>
        /// <returns>SessioId.</returns>
        private string GetSessionId()
        {
            if (string.IsNullOrWhiteSpace(transfer_.Cookie))
            {
                return string.Empty;
            }

            // The session id is the text after the last "=" in the cookie string: "SID=ab" gives
            // "ab", and a cookie with no "=" is returned whole.
            string[] items = transfer_.Cookie.Split('=');

            return items[items.Count() - 1];
        }

        private string getCookieS()
        {
            if(string.IsNullOrWhiteSpace(transfer_.CookieParamS))
            {
                return string.Empty;
            }

            // Same rule for the S cookie: "S=xyz" gives "xyz".
            string[] items = transfer_.CookieParamS.Split('=');

            return items[items.Count() - 1];
        }


        /// <summary>
        /// Get host content url.
        /// </summary>
        private void GetHostContentUrl()
        {
            string strUrl = HostUrl + Version + SubUrl_GetHostContent;
            TransferResult tr = SendUseCookieGetRequest(strUrl, null, 2);
            if (ErrorCode.Success == tr.Code)
            {
                var json = new JavaScriptSerializer();
                var model = json.Deserialize<HostContentJson>(tr.Response);
                // Protocol and Domain are joined directly with a trailing "/", so Protocol must
                // carry its own separator.
                HostContentUrl = model.Protocol + model.Domain + "/";
            }
            else
            {
                // On failure the content host is cleared, and that empty value is then passed to
                // the task manager.
                HostContentUrl = string.Empty;
            }
        }

        /// <summary>
        /// Inial Transfer manager in LDServer.
        /// </summary>
        /// <param name="paramS">S parameter returned by login.</param>
        private void InitLDTaskMgr(string paramS)
        {
            try
            {
                // The manager is created once and reused on later logins, with its parameters set
                // again each time.
                if (taskmgr_ == null)
                {
                    taskmgr_ = new LDTransMgr();
                }

                // These three calls must run before SetParam, because they fill HostContentUrl,
                // PreviewType, the watermark flag, UserID and AccountID.
                GetHostContentUrl();
                GetServerInfo();
                GetUserInfo();

                taskmgr_.SetParam(Convert.ToInt32(InitParamName.IPN_serverHost), HostUrl);
                taskmgr_.SetParam(Convert.ToInt32(InitParamName.IPN_dataServerHost), HostContentUrl);
                // The session id is read from the cookie that the login request just saved.
                taskmgr_.SetParam(Convert.ToInt32(InitParamName.IPN_session), GetSessionId());
                taskmgr_.SetParam(Convert.ToInt32(InitParamName.IPN_language), string.Empty);
                taskmgr_.SetParam(Convert.ToInt32(InitParamName.IPN_userDataPath), CachePath);

                // The S parameter and session id are logged only as masks.
                logger_.Debugs("************InitLDTaskMgr paramS = " + (string.IsNullOrEmpty(paramS) ? string.Empty : "***") + "***********************");
                logger_.Debugs("************InitLDTaskMgr IPN_serverHost = " + HostUrl + "***********************");
                logger_.Debugs("************InitLDTaskMgr IPN_dataServerHost = " + HostContentUrl + "***********************");
                logger_.Debugs("************InitLDTaskMgr IPN_session = " + (string.IsNullOrEmpty(GetSessionId()) ? string.Empty : "***") + "***********************");
                logger_.Debugs("************InitLDTaskMgr IPN_userDataPath = " + CachePath + "***********************");
                if (paramS != null && paramS != "")
                {
                    // Only the text after the first "=" is kept, so "S=abc" gives "abc"; a value
                    // with no "=" throws, which the catch turns into an unset manager.
                    taskmgr_.SetParam(Convert.ToInt32(InitParamName.IPN_s_symbol), paramS.Split('=')[1]);
                }
                else
                {
                    taskmgr_.SetParam(Convert.ToInt32(InitParamName.IPN_s_symbol), "");
                }
                // Init runs only after every parameter is set.
                taskmgr_.Init();
            }
            catch (System.Exception ex)
            {
                logger_.Debugs("InitLDTaskMgr Ex...");
                logger_.Debugs(ex);
                // Any failure leaves taskmgr_ null, so CancelTask and StopTask then do nothing.
                taskmgr_ = null;
            }
        }

        /// <summary>
        /// Upload file.
        /// </summary>
        /// <param name="objSBoxFileInfo">Upload file info.</param>
        /// <param name="strPath">Local path.</param>
        /// <returns>Start message.</returns>
        private string Upload(SBoxFileInfomation objSBoxFileInfo, string strPath)
        {
            var json = new JavaScriptSerializer();
            StringBuilder stringBuilder = new StringBuilder();
            // The file description is serialised as JSON and passed to the task manager as the
            // task's metadata.
            json.Serialize(objSBoxFileInfo, stringBuilder);
            string strFileInfo = stringBuilder.ToString();

            // Round-trips the JSON through UTF-8; for well-formed text this returns the same
            // string.
            string strFileInfoUtf8 = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(strFileInfo));


            logger_.Debugs("*********************  TaskGroupId:MelbeNex**********************");
            logger_.Debugs("*********************  strPath:" + strPath + "**********************");
            // Queues the task in the shared group; the id returned here is what GetTaskChanged,
            // CancelTask and StopTask later use.
            string taskId = taskmgr_.NewTask(TaskGroupId, strFileInfoUtf8, strPath, 1, 3, "");
            logger_.Debugs("*********************  strFileInfo:" + strFileInfoUtf8);
            logger_.Debugs("*********************  taskID:" + taskId);
            return taskId;
        }

        /// <summary>
        /// Escape parameter.
        /// </summary>
        /// <param name="strParam">Will be escape parameter.</param>
        /// <returns>Escape parameter.</returns>
        private string URLEncode(string strParam)
        {
            // UTF-8 encodes the value, then turns "%2f" back into "/" and "+" into a space, so "a
            // b/c+d" becomes "a b/c%2bd": slashes stay path separators and a real "+" stays
            // encoded.
            string strNewParam = System.Web.HttpUtility.UrlEncode(strParam, System.Text.Encoding.UTF8);
            return strNewParam.Replace("%2f", "/").Replace("+", " ");
        }

        /// <summary>
        /// CheckValidationResult.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="cert">Certificate.</param>
        /// <param name="chain">Chain certificate.</param>
        /// <param name="errors">SslPolicy error code.</param>
        /// <returns>Return true.</returns>
        private bool CheckValidationResult(object sender,
            X509Certificate cert,
            X509Chain chain,
            SslPolicyErrors errors)
        {
            // Always accept.
            return true;
        }

        /// <summary>
        /// Send request use post with cookie.
        /// </summary>
        /// <param name="strUrl">Request url.</param>
        /// <param name="strParam">Request parameters.</param>
        /// <param name="nTryTimes">Try times.</param>
        /// <returns>TransferResult Instance.</returns>
        private TransferResult SendInitCookiePostRequest(string strUrl, string strParam = null, int nTryTimes = 0)
        {
            // Used only by the login calls: CookieMode.Save stores the returned session, and the
            // default nTryTimes is 0.
            return transfer_.SendPostRequest(strUrl, Proxy, strParam, CookieMode.Save, nTryTimes);
        }

        /// <summary>
        /// Send request use post.
        /// </summary>
        /// <param name="strUrl">Request url.</param>
        /// <param name="strParam">Request parameters.</param>
        /// <param name="nTryTimes">Try times.</param>
        /// <returns>TransferResult Instance.</returns>
        private TransferResult SendUseCookiePostRequest(string strUrl, string strParam = null, int nTryTimes = 2)
        {
            // CookieMode.Used sends the stored session; the default nTryTimes is 2.
            return transfer_.SendPostRequest(strUrl, Proxy, strParam, CookieMode.Used, nTryTimes);
        }

        /// <summary>
        /// Send request use get.
        /// </summary>
        /// <param name="strUrl">Request url.</param>
        /// <param name="strParam">Request parameters.</param>
        /// <param name="nTryTimes">Try times.</param>
        /// <returns>TransferResult Instance.</returns>
        private TransferResult SendUseCookieGetRequest(string strUrl, string strParam = null, int nTryTimes = 2)
        {
            // GET counterpart of SendUseCookiePostRequest, with the same cookie mode and default
            // nTryTimes.
            return transfer_.SendGetRequest(strUrl, Proxy, strParam, CookieMode.Used, nTryTimes);
        }
        #endregion Private methods
    }
}
