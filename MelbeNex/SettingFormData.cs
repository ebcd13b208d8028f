/*
 * Backs the settings form with bindable fields for base, account, proxy and server settings, and
 * raises change notifications through PropertyChangedBase. Each setter does nothing when the value
 * is unchanged. Most setters then ask SettingWorker.Work whether the data differs from the saved
 * data, and use the answer to set the Apply flag. The server setters also refresh a second button
 * flag. UpdateFrom copies the saved user and advanced models into the properties and then forces
 * Apply off. The Equals overloads compare the current values against those same models.
 */
using System;
using System.Windows.Forms;
using CommonHelper;
using System.Runtime.CompilerServices;

namespace MelbeNex
{
    public class SettingFormData : PropertyChangedBase
    {
        #region Member Variables
        /// <summary>
        /// Static, so one verify code is shared by every SettingFormData instance. UserVerifyCode
        /// reads through it, so a code set on one instance shows up on all others.
        /// </summary>
        private static string sharedUserVerifyCode_;
        #endregion

        #region Constructors

        /// <summary>
        /// Assigns the backing fields directly instead of going through the properties. As a
        /// result, construction raises no notifications and never calls SettingWorker.Work.
        /// userEmail_, rsaEncodedPwd_, capacityProgressBar_ and remainCapacity keep their default
        /// values of null or 0.
        /// </summary>
        public SettingFormData()
        {
            version_ = "X.X.X.X";
            isApplyButtonEnabled_ = false;
            isUsedCloudAttachment_ = true;
            isUsedAutoUploadAttachment_ = false;
            sizeLimitIndex_ = 0;
            isSendQuery_ = true;
            fileTypeFilter_ = Common.FileTypeFilterDemo;
            linkIndateIndex_ = 0;
            userName_ = string.Empty;
            userPassword_ = string.Empty;
            loginMethodIndex_ = 0;
            belongCompany_ = string.Empty;
            capacity_ = string.Empty;
            timesid_ = string.Empty;
            userVerifyCode_ = string.Empty;

            isNoProxy_ = false;
            // Of the three proxy-mode flags, the automatic one starts true.
            isAutoProxy_ = true;
            isManualProxy_ = false;
            proxyTypeIndex_ = 0;
            proxyAddress_ = string.Empty;
            proxyPort_ = string.Empty;
            isProxyAuth_ = false;
            proxyUserName_ = string.Empty;
            proxyPassword_ = string.Empty;

            serverAddress_ = string.Empty;
            isUsedAuthServer_ = false;
            serverAuthAddress_ = string.Empty;
        }
        
        #endregion

        #region All Setting Notify

        /* SettingForm notify user changed */

        /* Base Setting */

        private string version_;
        public string Version
        {
            get { return version_; }
            set
            {
                // Comparing before assigning means that setting the same value again raises no
                // PropertyChanged, so a binding that writes back the value it just read does not
                // start a loop.
                if (version_ != value)
                {
                    version_ = value;
                    OnPropertyChanged("Version");
                }
            }
        }

        private bool isApplyButtonEnabled_;
        public bool IsApplyButtonEnabled
        {
            get { return isApplyButtonEnabled_; }
            set
            {
                if (isApplyButtonEnabled_ != value)
                {
                    isApplyButtonEnabled_ = value;
                    OnPropertyChanged("IsApplyButtonEnabled");
                }
            }
        }

        private bool isUsedCloudAttachment_;
        public bool IsUsedCloudAttachment
        {
            get { return isUsedCloudAttachment_; }
            set
            {
                if (isUsedCloudAttachment_ != value)
                {
                    isUsedCloudAttachment_ = value;
                    OnPropertyChanged("IsUsedCloudAttachment");
                    // The Apply flag is recomputed from SettingWorker.Work.CheckAllDataChange
                    // instead of simply being switched on. So its state follows that check, not
                    // the fact that an edit happened.
                    ResetApplyButtonEnabled();
                }
            }
        }

        private bool isUsedAutoUploadAttachment_;
        public bool IsUsedAutoUploadAttachment
        {
            get { return isUsedAutoUploadAttachment_; }
            set
            {
                if (isUsedAutoUploadAttachment_ != value)
                {
                    isUsedAutoUploadAttachment_ = value;
                    OnPropertyChanged("IsUsedAutoUploadAttachment");
                    ResetApplyButtonEnabled();
                }
            }
        }

        private int sizeLimitIndex_;
        public int SizeLimitIndex
        {
            get { return sizeLimitIndex_; }
            set
            {
                if (sizeLimitIndex_ != value)
                {
                    sizeLimitIndex_ = value;
                    OnPropertyChanged("SizeLimitIndex");
                    ResetApplyButtonEnabled();
                }
            }
        }

        private bool isSendQuery_;
        public bool IsSendQuery
        {
            get { return isSendQuery_; }
            set
            {
                if (isSendQuery_ != value)
                {
                    isSendQuery_ = value;
                    OnPropertyChanged("IsSendQuery");
                    ResetApplyButtonEnabled();
                }
            }
        }

        private string fileTypeFilter_;
        public string FileTypeFilter
        {
            get { return fileTypeFilter_; }
            set
            {
                if (fileTypeFilter_ != value)
                {
                    fileTypeFilter_ = value;
                    OnPropertyChanged("FileTypeFilter");
                    ResetApplyButtonEnabled();
                }
            }
        }

        private int linkIndateIndex_;
        public int LinkIndateIndex
        {
            get { return linkIndateIndex_; }
            set
            {
                if (linkIndateIndex_ != value)
                {
                    linkIndateIndex_ = value;
                    OnPropertyChanged("LinkIndateIndex");
                    ResetApplyButtonEnabled();
                }
            }
        }

        /* Account Setting */

        private string userName_;
        public string UserName
        {
            get { return userName_; }
            set
            {
                if (userName_ != value)
                {
                    // The comparison uses the raw value but the stored value is trimmed. Setting "
                    // abc" when "abc" is stored still passes the check and raises a notification.
                    // A null value throws at Trim unless the field is null too; the constructor
                    // sets the field to empty, so a null there does throw.
                    userName_ = value.Trim();
                    OnPropertyChanged("UserName");
                    ResetApplyButtonEnabled();
                }

            }
        }

        private String userVerifyCode_;
        public String UserVerifyCode
        {
            // Each read overwrites the instance field with the shared static value. The setter's
            // comparison therefore only sees another instance's change if this getter ran since
            // that change.
            get {   

                userVerifyCode_ = sharedUserVerifyCode_;

                return userVerifyCode_; }
            set
            {
                // Unlike the other account setters, this one raises no PropertyChanged, so a bound
                // control only sees the new code when it reads the property again.
                if (userVerifyCode_ != value)
                {
                    userVerifyCode_ = value.Trim();
                    sharedUserVerifyCode_ = userVerifyCode_;
                    ResetApplyButtonEnabled();
                }

            }
        }

        private string userPassword_;
        public string UserPassword
        {
            get { return userPassword_; }
            set
            {
                if (userPassword_ != value)
                {
                    userPassword_ = value;
                    OnPropertyChanged("UserPassword");
                    ResetApplyButtonEnabled();
                }
            }
        }


        private string rsaEncodedPwd_;
        public string RsaEncodedPwd
        {
            get { return rsaEncodedPwd_; }
            set
            {
                // RsaEncodedPwd and Timesid store values silently: they raise no notification and
                // do not recompute the Apply flag.
                if (rsaEncodedPwd_ != value)
                {
                    rsaEncodedPwd_ = value;
                }
            }
        }

        private string timesid_="";
        public string Timesid
        {
            get { return timesid_; }
            set
            {
                if (timesid_ != value)
                {
                    timesid_ =value;
                }
            }
        }

        private int loginMethodIndex_;
        public int LoginMethodIndex
        {
            get { return loginMethodIndex_; }
            set
            {
                // LoginMethodIndex, UserEmail, BelongCompany, CapacityProgressBar, Capacity and
                // RemainCapacity notify bindings, but none of them recomputes the Apply flag.
                if (loginMethodIndex_ != value)
                {
                    loginMethodIndex_ = value;
                    OnPropertyChanged("LoginMethodIndex");
                }
            }
        }

        private string userEmail_;
        public string UserEmail
        {
            get { return userEmail_; }
            set
            {
                if (userEmail_ != value)
                {
                    userEmail_ = value.Trim();
                    OnPropertyChanged("UserEmail");
                }
            }
        }

        private string belongCompany_;
        public string BelongCompany
        {
            get { return belongCompany_; }
            set
            {
                if (belongCompany_ != value)
                {
                    belongCompany_ = value.Trim();
                    OnPropertyChanged("BelongCompany");
                }
            }
        }


        private int capacityProgressBar_;
        public int CapacityProgressBar
        {
            get { return capacityProgressBar_; }
            set
            {
                if (capacityProgressBar_ != value)
                {
                    capacityProgressBar_ = value;
                    OnPropertyChanged("CapacityProgressBar");
                }
            }
        }


        private string capacity_;
        public string Capacity
        {
            get { return capacity_; }
            set
            {
                if (capacity_ != value)
                {
                    capacity_ = value.Trim();
                    OnPropertyChanged("Capacity");
                }
            }
        }

        private long remainCapacity;
        public long RemainCapacity
        {
            get { return remainCapacity; }
            set
            {
                if (remainCapacity != value)
                {
                    remainCapacity = value;
                    OnPropertyChanged("RemainCapacity");
                }
            }
        }

        /* Proxy Setting */

        private bool isNoProxy_;
        public bool IsNoProxy
        {
            get { return isNoProxy_; }
            set
            {
                if (isNoProxy_ != value)
                {
                    // The three proxy-mode setters do not clear each other, so more than one mode
                    // flag can be true at once unless the caller clears the others.
                    // UpdateFrom(AdvancedSettingModel) clears all three first.
                    isNoProxy_ = value;
                    OnPropertyChanged("IsNoProxy");
                    ResetApplyButtonEnabled();
                }
            }
        }

        private bool isAutoProxy_;
        public bool IsAutoProxy
        {
            get { return isAutoProxy_; }
            set
            {
                if (isAutoProxy_ != value)
                {
                    isAutoProxy_ = value;
                    OnPropertyChanged("IsAutoProxy");
                    ResetApplyButtonEnabled();
                }
            }
        }

        private bool isManualProxy_;
        public bool IsManualProxy
        {
            get { return isManualProxy_; }
            set
            {
                if (isManualProxy_ != value)
                {
                    isManualProxy_ = value;
                    OnPropertyChanged("IsManualProxy");
                    ResetApplyButtonEnabled();
                }
            }
        }

        private int proxyTypeIndex_;
        public int ProxyTypeIndex
        {
            get { return proxyTypeIndex_; }
            set
            {
                if (proxyTypeIndex_ != value)
                {
                    proxyTypeIndex_ = value;
                    OnPropertyChanged("ProxyTypeIndex");
                    ResetApplyButtonEnabled();
                }
            }
        }

        private string proxyAddress_;
        public string ProxyAddress
        {
            get { return proxyAddress_; }
            set
            {
                if (proxyAddress_ != value)
                {
                    proxyAddress_ = value.Trim();
                    OnPropertyChanged("ProxyAddress");
                    ResetApplyButtonEnabled();
                }
            }
        }

        private string proxyPort_;
        public string ProxyPort
        {
            get { return proxyPort_; }
            set
            {
                if (proxyPort_ != value)
                {
                    proxyPort_ = value.Trim();
                    OnPropertyChanged("ProxyPort");
                    ResetApplyButtonEnabled();
                }
            }
        }

        private bool isProxyAuth_;
        public bool IsProxyAuth
        {
            get { return isProxyAuth_; }
            set
            {
                if (isProxyAuth_ != value)
                {
                    isProxyAuth_ = value;
                    OnPropertyChanged("IsProxyAuth");
                    ResetApplyButtonEnabled();
                }
            }
        }

        private string proxyUserName_;
        public string ProxyUserName
        {
            get { return proxyUserName_; }
            set
            {
                if (proxyUserName_ != value)
                {
                    proxyUserName_ = value.Trim();
                    OnPropertyChanged("ProxyUserName");
                    ResetApplyButtonEnabled();
                }
            }
        }

        private string proxyPassword_;
        public string ProxyPassword
        {
            get { return proxyPassword_; }
            set
            {
                if (proxyPassword_ != value)
                {
                    // Passwords are stored as given, while user names, addresses and ports are
                    // trimmed.
                    proxyPassword_ = value;
                    OnPropertyChanged("ProxyPassword");
                    ResetApplyButtonEnabled();
                }
            }
        }

        /* Server Setting */

        private string serverAddress_;
        public string ServerAddress
        {
            get { return serverAddress_; }
            set
            {
                if (serverAddress_ != value)
                {
                    serverAddress_ = value.Trim();
                    OnPropertyChanged("ServerAddress");
                    // A server change refreshes the server-setting button flag first and then the
                    // Apply flag. Both come from SettingWorker.Work checks.
                    ResetEnableServerSettingButtonEnabled();
                    ResetApplyButtonEnabled();
                }
            }
        }

        private bool isUsedAuthServer_;
        public bool IsUsedAuthServer
        {
            get { return isUsedAuthServer_; }
            set
            {
                if (isUsedAuthServer_ != value)
                {
                    isUsedAuthServer_ = value;
                    OnPropertyChanged("IsUsedAuthServer");
                    ResetEnableServerSettingButtonEnabled();
                    ResetApplyButtonEnabled();
                }
            }
        }

        private string serverAuthAddress_;
        public string ServerAuthAddress
        {
            get { return serverAuthAddress_; }
            set
            {
                if (serverAuthAddress_ != value)
                {
                    serverAuthAddress_ = value.Trim();
                    OnPropertyChanged("ServerAuthAddress");
                    ResetEnableServerSettingButtonEnabled();
                    ResetApplyButtonEnabled();
                }
            }
        }

        /// <summary>
        /// Within this class the value comes only from ResetEnableServerSettingButtonEnabled, and
        /// it does not trigger the Apply check itself.
        /// </summary>
        private bool isEnableServerSettingButtonEnabled_;
        public bool IsEnableServerSettingButtonEnabled
        {
            get { return isEnableServerSettingButtonEnabled_; }
            set
            {
                if (isEnableServerSettingButtonEnabled_ != value)
                {
                    isEnableServerSettingButtonEnabled_ = value;
                    OnPropertyChanged("IsEnableServerSettingButtonEnabled");
                }
            }
        }

        #endregion

        #region Setting Operate

        /// <summary>
        /// A null model leaves every property unchanged. Because values go through the property
        /// setters, each change raises its notification and calls SettingWorker.Work partway
        /// through the load, while some fields still hold old values.
        /// </summary>
        public void UpdateFrom(DBHelper.Model.UserModel um)
        {
            if (um == null)
                return;

            UserName = um.UserName;
            UserPassword = um.PassWord;
            IsUsedCloudAttachment = um.AttachmentType;
            IsUsedAutoUploadAttachment = um.AutoTransfer;
            // The stored size is a double. Size2Index turns it into a list index, for example 5.0
            // becomes 3.
            SizeLimitIndex = Size2Index(um.MinAttchmentSize);
            Timesid = um.Timesid;
            IsSendQuery = um.SendMailTip;
            // When um.FileType is false, FileTypeFilter keeps whatever value it already had.
            if (um.FileType)
                FileTypeFilter = um.FileFilter;
            LinkIndateIndex = um.ValidTimeInt;
            // Forced off after loading, because the checks run during the load may have left Apply
            // on while only some values were copied.
            IsApplyButtonEnabled = false;
        }

        public void UpdateFrom(DBHelper.Model.AdvancedSettingModel asm)
        {
            if (asm == null)
                return;

            // All three flags are cleared before the switch. Afterwards exactly one is true if
            // ProxyMethod matches a case, and none is true if it matches no case.
            this.IsNoProxy = false;
            this.IsAutoProxy = false;
            this.IsManualProxy = false;
            switch (asm.ProxyMethod)
            {
                case DBHelper.Model.AdvancedSettingModel.ProxyMethodType.NoProxy:
                    this.IsNoProxy = true;
                    break;
                case DBHelper.Model.AdvancedSettingModel.ProxyMethodType.AutoProxy:
                    this.IsAutoProxy = true;
                    break;
                case DBHelper.Model.AdvancedSettingModel.ProxyMethodType.ManualProxy:
                    this.IsManualProxy = true;
                    break;
            }

            DBHelper.Model.AdvancedSettingModel.ProxyInternetType proxyType = asm.ProxyInternet;
            // Only HTTP maps to an index (0). Any other ProxyInternet value leaves ProxyTypeIndex
            // as it was.
            switch (proxyType)
            {
                case DBHelper.Model.AdvancedSettingModel.ProxyInternetType.HTTP:
                    this.ProxyTypeIndex = 0;
                    break;

            }

            this.ProxyAddress = asm.ProxyAddress;
            this.ProxyPort = asm.ProxyPort;
            this.IsProxyAuth = asm.ProxyCheckPassword;
            this.ProxyUserName = asm.ProxyUser;
            this.ProxyPassword = asm.ProxyPassword;

            this.ServerAddress = asm.ServerAddress;
            this.IsUsedAuthServer = asm.UseCertification;
            this.ServerAuthAddress = asm.CertificationAddress;

            // Cleared for the same reason as in the user-model overload: the setters above may
            // have turned Apply on partway through the load.
            IsApplyButtonEnabled = false;
        }

        public bool Equals(DBHelper.Model.UserModel um)
        {
            // Returns false for a null model or on the first field that differs. FileTypeFilter is
            // compared even when um.FileType is false, although UpdateFrom copies it only when
            // FileType is true. LoginMethodIndex, UserVerifyCode and RsaEncodedPwd take no part in
            // the comparison.
            if (um == null || UserName != um.UserName || UserPassword != um.PassWord
                || IsUsedCloudAttachment != um.AttachmentType || IsUsedAutoUploadAttachment != um.AutoTransfer
                || LinkIndateIndex != um.ValidTimeInt || FileTypeFilter != um.FileFilter
                || LinkIndateIndex != um.ValidTimeInt || SizeLimitIndex != Size2Index(um.MinAttchmentSize)
                || IsSendQuery != um.SendMailTip || Timesid != um.Timesid)
                return false;

            return true;
        }

        public bool Equals(DBHelper.Model.AdvancedSettingModel asm)
        {
            // Both halves must match. A null model fails at ServerSettingEquals, so
            // ProxySettingEquals is not reached.
            return ServerSettingEquals(asm) && ProxySettingEquals(asm);
        }

        public bool ServerSettingEquals(DBHelper.Model.AdvancedSettingModel asm)
        {
            if (asm == null || ServerAddress != asm.ServerAddress
                || IsUsedAuthServer != asm.UseCertification || ServerAuthAddress != asm.CertificationAddress)
                return false;

            return true;
        }

        public bool ProxySettingEquals(DBHelper.Model.AdvancedSettingModel asm)
        {
            if (asm == null)
                return false;

            // Only the flag for the stored mode is checked. For example, a stored NoProxy with
            // both IsNoProxy and IsAutoProxy true still passes. A ProxyMethod value outside the
            // three cases skips this check, and ProxyTypeIndex is never compared.
            switch (asm.ProxyMethod)
            {
                case DBHelper.Model.AdvancedSettingModel.ProxyMethodType.NoProxy:
                    if (!this.IsNoProxy) return false;
                    break;
                case DBHelper.Model.AdvancedSettingModel.ProxyMethodType.AutoProxy:
                    if (!this.IsAutoProxy) return false;
                    break;
                case DBHelper.Model.AdvancedSettingModel.ProxyMethodType.ManualProxy:
                    if (!this.IsManualProxy) return false;
                    break;
            }

            if (this.ProxyAddress != asm.ProxyAddress || this.ProxyPort != asm.ProxyPort
                || this.IsProxyAuth != asm.ProxyCheckPassword || this.ProxyUserName != asm.ProxyUser
                || this.ProxyPassword != asm.ProxyPassword)
                return false;

            return true;
        }

        public void ResetApplyButtonEnabled()
        {
            // Depends on the static SettingWorker.Work being available whenever a setter that
            // calls this runs, including during UpdateFrom.
            IsApplyButtonEnabled = SettingWorker.Work.CheckAllDataChange();
        }

        public void ResetEnableServerSettingButtonEnabled()
        {
            IsEnableServerSettingButtonEnabled = SettingWorker.Work.CheckServerDataChange();
        }

        /// <summary>
        /// Matches the size against fixed values within 0.0001: 0.5 gives 1, 1 gives 2, 5 gives 3,
        /// 10 gives 4, 20 gives 5, 50 gives 6 and 100 gives 7. Zero and any unmatched value, such
        /// as 2.0, give 0. A value of 4.99995 is within tolerance of 5, so it gives 3.
        /// </summary>
        private int Size2Index(double size)
        {
            int index = 0;
            if (Math.Abs(size) < 0.0001)
                index = 0;
            // This chain is separate from the zero check above. Since zero and the default both
            // give 0, the result is the same either way.
            if (Math.Abs(size - 0.5) < 0.0001)
                index = 1;
            else if (Math.Abs(size - 1.0) < 0.0001)
                index = 2;
            else if (Math.Abs(size - 5.0) < 0.0001)
                index = 3;
            else if (Math.Abs(size - 10.0) < 0.0001)
                index = 4;
            else if (Math.Abs(size - 20.0) < 0.0001)
                index = 5;
            else if (Math.Abs(size - 50.0) < 0.0001)
                index = 6;
            else if (Math.Abs(size - 100.0) < 0.0001)
                index = 7;

            return index;
        }

        #endregion
    }
}
