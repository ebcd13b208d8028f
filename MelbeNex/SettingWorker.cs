/*
 * Holds the add-in's settings state as one shared instance. It loads the last saved user and
 * server settings from SQLite, copies them into a SettingFormData object that the settings form
 * edits, and writes edits back to the models and the database. Init must run first: it builds the
 * form data, the form and the database, loads settings, prepares ServerMgr, tries an automatic
 * login and starts a five-minute session timer. Login state lives in one flag that reads as false
 * once 24 hours have passed since LastOperationTime. The saved UserModel decides whether an
 * attachment's type and size pass the filters, and a one-second timer drives the verification-code
 * button countdown.
 */
using System;
using System.Collections.Generic;
using DBHelper;
using DBHelper.Model;
using ServerHelper;
using ServerHelper.Structs;
using MelbeNex.Forms;
using System.Windows.Forms;

namespace MelbeNex
{
    public class SettingWorker : CommonHelper.PropertyChangedBase
    {
        private SettingWorker()
        {
            logger_ = CommonHelper.LoggerManager.Instance.Create(CommonHelper.TypeEnum.LEVEL_DEBUG, this.GetType().ToString());
            LastOperationTime = DateTime.MinValue;
            isLogin_ = false;
        }

        /// <summary>
        /// Lazily creates the single instance on first read; every caller then shares the same
        /// settings, form and timers.
        /// </summary>
        public static SettingWorker Work
        {
            get
            {
                if (work_ == null)
                    work_ = new SettingWorker();
                return work_;
            }
        }

        public bool IsLogin
        {
            // The getter can change state: a login older than 24 hours since LastOperationTime is
            // cleared here and a message box is shown. It writes the field directly, so no IsLogin
            // change notification is raised for this expiry.
            get
            {
                if (isLogin_)
                {
                    if ((DateTime.Now - LastOperationTime).TotalHours >= 24)
                    {
                        isLogin_ = false;
                        MessageBox.Show("帐号登陆超时,请重新登陆!","提示");
                    }
                }

                return isLogin_;
            }
            set
            {
                // Notification fires only on a real change, so setting false twice raises
                // PropertyChanged once.
                if (isLogin_ != value)
                {
                    isLogin_ = value;
                    OnPropertyChanged("IsLogin");
                }
            }
        }

        public bool IsNeedAuth
        {
            get
            {
                return isNeedAuth_;
            }
            // Unlike IsLogin, this setter raises no change notification.
            set
            {
                if (isNeedAuth_ != value)
                {
                    isNeedAuth_ = value;
                }
            }
        }

        public bool IsPublicCloud
        {
            // True when the saved server address begins with either the configured cloud address
            // or the default test host. With no saved server settings it is false.
            get
            {
                if (AdvSettingModel == null)
                    return false;
                else if (AdvSettingModel.ServerAddress.StartsWith(CommonHelper.Common.Cfg.ServerAddressNoEndSlash) ||
                    AdvSettingModel.ServerAddress.StartsWith(CommonHelper.Common.DefaultTestHostAddress))
                    return true;
                else
                    return false;
            }
        }

        public SettingForm SettingForm
        {
            get { return settingForm_; }
        }

        public DateTime LastOperationTime { get; set; }
        public List<Form> Forms { get; set; }

        public UserModel UserModel { get; set; }
        public AdvancedSettingModel AdvSettingModel { get; set; }

        public ServerHelper.Structs.ResponseAccountInfo CurrentAccountInfo { get; set; }
        public ResponseUserInfo CurrentUserInfo { get; set; }

        public SettingFormData SettingData { get; private set; }

        public string Role
        {
            get
            {
                return role;
            }
            set
            {
                role = value;
            }
        }

        public bool IsUserInfoUpdate
        {
            get
            {
                return isUserInfoUpdate;
            }

            set
            {
                isUserInfoUpdate = value;
            }
        }


        public void Init()
        {
            // Order matters. SettingData must exist before ResetSettingData fills it, tables must
            // exist before settings are read, and ServerMgr must be set up before domains are
            // fetched or AutoLogin runs. AutoLogin reads SettingData.Timesid, which
            // ResetSettingData has just filled. An exception skips every later step and is only
            // logged, so a database failure leaves the session timer unstarted.
            try
            {
                SettingData = new SettingFormData();
                SettingData.Version = CommonHelper.Common.EvritraVersion;
                Forms = new List<Form>();
                settingForm_ = new SettingForm();

                InitDB();
                InitSettingFromDB();
                ResetSettingData();

                ServerMgr.Mgr.InitServerHelper();
                ServerMgr.Mgr.GetDomains();

                AutoLogin();

                StartSessionTimer();
            }
            catch (Exception ex)
            {
                logger_.Debugs("setting worker init ex: " + ex.Message);
            }
        }

        public void UpdateWebStatus() {
            // Reads the raw field, so an expired login is not detected and no timeout message
            // appears.
            if (isLogin_)
            {
                ServerMgr.Mgr.CheckCanOpenWeb();
            }
        }

        public bool CheckLogin()
        {
            // The dialog is modal, so IsLogin is read again after it closes and a login made
            // inside the dialog counts.
            if (!IsLogin)
                ShowSettingForm(true);
            return IsLogin;
        }

        public void StartSessionTimer()
        {
            sessionTimer_ = new System.Timers.Timer();
            sessionTimer_.Elapsed += new System.Timers.ElapsedEventHandler(sessionTimer__Elapsed);
            // 300000 ms, so user info is fetched from the server every five minutes.
            sessionTimer_.Interval = 300000;
            sessionTimer_.Start();
        }

        public void StartVerifyCodeTimer()
        {
            verifyCodeTimer_ = new System.Timers.Timer();
            verifyCodeTimer_.Elapsed += new System.Timers.ElapsedEventHandler(verifyCodeTimer_Elapsed);
            // Ticks once per second. Each tick counts nLeftTime down by one on the code button.
            verifyCodeTimer_.Interval = 1000;
            verifyCodeTimer_.Start();
        }

        public void StopVerifyCodeTimer()
        {
            try
            {
                if (verifyCodeTimer_ != null)
                    verifyCodeTimer_.Stop();
            }
            catch (Exception) { }
        }

        public void StartAutoUploadAttachment()
        {
            Globals.ThisAddIn.StartAutoUploadAttachment();
        }

        public void ClearAutoUploadAttachment()
        {
            Globals.ThisAddIn.StopAutoUploadAttachment();
        }

        public void ShowSettingForm(bool bModal)
        {
            try
            {
                // The tab is chosen before showing so the form opens on the page that matches the
                // current state.
                settingForm_.AutoSelectedTab();
                if (bModal)
                    settingForm_.ShowDialog();
                else
                    settingForm_.Show();
            }
            catch (Exception ex)
            {
                logger_.Debugs("class[SettingWorker] function[ShowSettingForm] execution failure ex: " + ex.Message);
            }
        }

        public void AutoSelectedSettingFormTab()
        {
            settingForm_.AutoSelectedTab();
        }

        public bool CheckAllDataChange()
        {
            // True if the form data differs from either the user model or the server model, which
            // means there are unsaved edits.
            return !SettingData.Equals(UserModel) ||
                    !SettingData.Equals(AdvSettingModel);
        }

        public bool CheckServerDataChange()
        {
            return !SettingData.ServerSettingEquals(AdvSettingModel);
        }

        public void ApplyServerSetting()
        {
            // Both the comparison and the login check must run before UpdateToAdvanceSettinModel
            // copies the form values. After the copy the two sides are equal and no change would
            // be seen.
            bool isServerChanged = false;

            // Without saved server settings, a new row is made from the form's values.
            if (AdvSettingModel == null)
                AdvSettingModel = new AdvancedSettingModel();

            if (!SettingData.ServerAddress.EndsWith("/"))
                SettingData.ServerAddress += "/";

            if (AdvSettingModel.ServerAddress != SettingData.ServerAddress
                || AdvSettingModel.UseCertification != SettingData.IsUsedAuthServer
                || AdvSettingModel.CertificationAddress != SettingData.ServerAuthAddress)
            {
                if (IsLogin)
                    MessageBox.Show("服务器配置已修改，需要重新登录。", "提示");
                isServerChanged = true;
            }

            UpdateToAdvanceSettinModel();

            // Upserts by ID: an existing row is updated, otherwise a new one is inserted.
            if (SQLiteHelper.Instance.IsExistAdvancedSetting(AdvSettingModel.ID))
                SQLiteHelper.Instance.UpdataAdvancedSetting(AdvSettingModel);
            else
                SQLiteHelper.Instance.InsertAdvancedSetting(AdvSettingModel);

            ServerMgr.Mgr.UpdateServerInfo();

            SettingData.ResetEnableServerSettingButtonEnabled();
            SettingData.IsApplyButtonEnabled = false;

            ServerMgr.Mgr.GetDomains();

            // A changed server, certification flag or certification address logs the user out and
            // moves the form to the User tab for a fresh login.
            if (isServerChanged)
            {
                IsLogin = false;
                settingForm_.SetSelectedTab(SettingForm.TabButtonName.User);
            }
        }

        public void UpdateToUserModel(UserModel um)
        {
            if (um == null)
                return;

            um.UserName = SettingData.UserName;
            um.PassWord = SettingData.UserPassword;
            um.Timesid = SettingData.Timesid;
            um.AttachmentType = SettingData.IsUsedCloudAttachment;
            um.AutoTransfer = this.SettingData.IsUsedAutoUploadAttachment;
            // Index2Size turns the size choice into a minimum size. For example, index 3 is saved
            // as 5.
            um.MinAttchmentSize = Index2Size(SettingData.SizeLimitIndex);
            um.SendMailTip = this.SettingData.IsSendQuery;
            // The hint text doubles as the "no filter" marker. Any other value turns the type
            // filter on, and an emptied box is reset to the hint text before being saved; the
            // hint itself turns it off.
            if (SettingData.FileTypeFilter != CommonHelper.Common.FileTypeFilterDemo)
            {
                um.FileType = true;
                if (string.IsNullOrEmpty(this.SettingData.FileTypeFilter))
                {
                    SettingData.FileTypeFilter = CommonHelper.Common.FileTypeFilterDemo;
                }
                um.FileFilter = this.SettingData.FileTypeFilter;
            }
            else
            {
                um.FileType = false;
                um.FileFilter = this.SettingData.FileTypeFilter;
            }
            um.ValidTimeInt = this.SettingData.LinkIndateIndex;
            // Only a true SendMailTip forces SendMailType on. A false value leaves the previous
            // SendMailType untouched.
            if (um.SendMailTip)
            {
                um.SendMailType = true;
            }
        }

        public void ResetSettingData()
        {
            // Copies both saved models back into the form data, which discards any unsaved edits
            // in the form.
            Work.SettingData.UpdateFrom(this.UserModel);
            Work.SettingData.UpdateFrom(this.AdvSettingModel);
        }

        public void StopStoryboard()
        {
            settingForm_.StopStoryboard();
        }

        public void UpdateCodeCtrl(bool bEnable, string sBtnText)
        {
            settingForm_.setCodeCtrl(bEnable, sBtnText);
        }

        public void LoginWeb() {
            if (Globals.ThisAddIn.isCanOpenWeb)
            {
                ServerMgr.Mgr.LoginWeb();
            }
            else {
                MessageBox.Show("web访问已经被管理员禁止");
            }
        }

        public bool IsFileTypeFilterOk(string strAttachmentDisplayName)
        {
            // Returns true when filtering is off or the filter is still the hint text. A name with
            // no extension also passes.
            if (!UserModel.FileType)
                return true;
            else if (UserModel.FileFilter == CommonHelper.Common.FileTypeFilterDemo)
                return true;

            if (!System.IO.Path.HasExtension(strAttachmentDisplayName))
                return true;

            // GetExtension keeps the leading dot, so filter entries must include it. With a filter
            // of ".pdf, .exe", the name "Report.PDF" gives ".pdf", matches after trimming and
            // lowering, and is rejected.
            string ext = System.IO.Path.GetExtension(strAttachmentDisplayName).ToLower();

            string[] filterList = UserModel.FileFilter.Split(',');
            foreach (string item in filterList)
            {
                if (item.Trim().ToLower() == ext)
                    return false;
            }
            return true;
        }

        public bool IsSizeFilterOk(double dSize)
        {
            // Divides by 1024 twice, so 3,145,728 becomes 3. With MinAttchmentSize set to 5, that
            // size fails.
            double val = dSize / 1024 / 1024;
            if (val < UserModel.MinAttchmentSize)
                return false;
            // A maximum equal to the shared MaxAttachmentSize constant means there is no upper
            // bound.
            double max = UserModel.MaxAttchmentSize == CommonHelper.Common.MaxAttachmentSize ? Double.MaxValue : UserModel.MaxAttchmentSize;
            if (val > max)
                return false;

            return true;
        }

        private void InitDB()
        {
            SQLiteHelper.Instance.CreateAll();
        }

        private void InitSettingFromDB()
        {
            // Without a saved user, an empty UserModel is used so later reads of its fields work.
            UserModel = SQLiteHelper.Instance.LastUser();
            if (UserModel == null)
                UserModel = new UserModel();

            // This can stay null when no server settings are saved. IsPublicCloud and
            // UpdateToAdvanceSettinModel check for that, and ApplyServerSetting makes a new one.
            AdvSettingModel = SQLiteHelper.Instance.LastAdvancedSetting();
        }

		private void AutoLogin()
		{
			if (UserModel == null)
				isLogin_ = false;
			else
			{
				// Automatic login runs only for a saved, non-blank user name. Otherwise the login
				// flag is left as it is.
				if (!string.IsNullOrWhiteSpace(UserModel.UserName))
				{
                    LDServerApi.Inst.TheTimesid = SettingWorker.Work.SettingData.Timesid;

                    ServerMgr.Mgr.Login(true);
				}
			}
		}

        void sessionTimer__Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            ServerMgr.Mgr.GetUserInfo();
        }

        void verifyCodeTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Shows the current count and then decrements it. Starting from 60, the ticks display
            // 60 down to 1, and the next tick restores the button text, stops the timer and resets
            // the count to 60 for the next request.
            if (nLeftTime > 0)
            {
                UpdateCodeCtrl(false, (nLeftTime--).ToString());
            }
            else
            {
                UpdateCodeCtrl(true, "获取验证码");
                StopVerifyCodeTimer();
                nLeftTime = 60;
            }
        }

        private Double Index2Size(int index)
        {
            Double size = 0;
            // The switch reads SettingData.SizeLimitIndex. Indices 0–7 map to 0, 0.5, 1, 5, 10,
            // 20, 50 and 100, and any other value maps to 0.
            switch (SettingData.SizeLimitIndex)
            {
                case 0:
                    size = 0;
                    break;
                case 1:
                    size = 0.5;
                    break;
                case 2:
                    size = 1;
                    break;
                case 3:
                    size = 5;
                    break;
                case 4:
                    size = 10;
                    break;
                case 5:
                    size = 20;
                    break;
                case 6:
                    size = 50;
                    break;
                case 7:
                    size = 100;
                    break;
                default:
                    size = 0;
                    break;
            }
            return size;
        }

        private void UpdateToAdvanceSettinModel()
        {
            if (AdvSettingModel == null)
                return;

            // The first set flag wins. If none of the three is set, the saved proxy method stays
            // as it was.
            if (SettingData.IsNoProxy)
                AdvSettingModel.ProxyMethod = AdvancedSettingModel.ProxyMethodType.NoProxy;
            else if (SettingData.IsAutoProxy)
                AdvSettingModel.ProxyMethod = AdvancedSettingModel.ProxyMethodType.AutoProxy;
            else if (SettingData.IsManualProxy)
                AdvSettingModel.ProxyMethod = AdvancedSettingModel.ProxyMethodType.ManualProxy;

            switch (SettingData.ProxyTypeIndex)
            {
                // Only index 0 sets a proxy protocol (HTTP). Other indices leave ProxyInternet as
                // it was.
                case 0:
                    AdvSettingModel.ProxyInternet = AdvancedSettingModel.ProxyInternetType.HTTP;
                    break;
                default:
                    break;
            }
            AdvSettingModel.ProxyAddress = SettingData.ProxyAddress;
            AdvSettingModel.ProxyPort = SettingData.ProxyPort;
            AdvSettingModel.ProxyCheckPassword = SettingData.IsProxyAuth;
            AdvSettingModel.ProxyUser = SettingData.ProxyUserName;
            AdvSettingModel.ProxyPassword = SettingData.ProxyPassword;
            AdvSettingModel.ServerAddress = SettingData.ServerAddress;
            AdvSettingModel.UseCertification = SettingData.IsUsedAuthServer;
            AdvSettingModel.CertificationAddress = SettingData.ServerAuthAddress;
        }

        private CommonHelper.ILogger logger_ = null;

        private static SettingWorker work_ = null;

        private string role = "member";
        
        public SettingForm settingForm_ = null;

        private bool isLogin_ = false;

        private bool isNeedAuth_ = false;

        private bool isUserInfoUpdate = false;
        /// <summary>
        /// Seconds left in the verification-code countdown. The timer handler resets it to 60 when
        /// it runs out.
        /// </summary>
        public int nLeftTime = 60;

        private System.Timers.Timer sessionTimer_ = null;

        System.Timers.Timer verifyCodeTimer_ = null;
        public string ServerVersion { get; set; }
    }
}
