/*
 * Runs a settings dialog. Four tab buttons each host one reusable sub-form in panelMain and edit
 * the shared SettingWorker.Work state. Each tab button carries a BtnTag, and its own mouse
 * handlers swap background images using that tag's IsSelected flag. Data bindings tie the version
 * label, the Apply button and the attachment and server tabs to SettingWorker.Work. Apply applies
 * the server settings and writes them to the user's stored SQLite profile; OK applies if needed
 * and hides the form; Cancel and Close discard edits and hide it. The constructor must assign the
 * tags before any handler runs, and Load picks the first tab.
 */
using System;
using System.Windows.Forms;
using MelbeNex.Properties;
using System.Drawing;
using MelbeNex.Forms;
using Microsoft.Win32;
using System.Diagnostics;
using CommonHelper;
using ServerHelper;
using System.ComponentModel;
using MelbeNex.Controls;
using RalreRio.Win32.Const;
using RalreRio.Win32.Struct;
using RalreRio.Win32;
using System.IO;
using DBHelper;
using DBHelper.Model;

namespace MelbeNex.Forms
{
    /// <summary>
    /// Settings dialog that shows one sub-form at a time in panelMain, chosen by the four tab
    /// buttons, and edits the shared SettingWorker.Work state.
    /// </summary>
    public class SettingForm : BaseForm
    {
        private enum DataBase64Type
        {
            DataUnknow,
            DataText,
            DataBase64,
            DataBase64URL
        }

        /// <summary>
        /// Every tab button's Tag holds one of these, and the mouse handlers and tab switching cast
        /// Tag to it, so a tab button without one throws.
        /// </summary>
        private class BtnTag
        {
            public SettingForm.TabButtonName Name;
            /// <summary>
            /// Set by SetTabButtonSelected and cleared by SetTabButtonUnselected. The mouse
            /// handlers read it so hover and press images never replace the selected tab's image.
            /// </summary>
            public bool IsSelected;
            public BtnTag(SettingForm.TabButtonName name)
            {
                this.Name = name;
                this.IsSelected = false;
            }
        }
        /// <summary>
        /// Lets SetSelectedTab run the tab switch on the form's thread through Invoke.
        /// </summary>
        private delegate void DelegateSetSelectedTab(SettingForm.TabButtonName name);//为了AutoSelectedTab，允许跨线程修改

        /// <summary>
        /// Each value maps to one tab button and one case of methodDelegateSetSelectedTab. The
        /// constructor stores it in that button's BtnTag, and TabButton_Click reads it back.
        /// </summary>
        public enum TabButtonName
        {
            Attachment,
            User,
            Proxy,
            Server,
        }

        private System.Windows.Forms.Panel panelMain;
        private ButtonEx btnAttachment;
        private ButtonEx btnUser;
        private ButtonEx btnProxy;
        private ButtonEx btnServer;

        /// <summary>
        /// Created in the constructor; the catch blocks in the tab switch, tab click and Apply
        /// handlers report errors only through it.
        /// </summary>
        private ILogger logger_ = null;

        /// <summary>
        /// All sub-forms are built once in the constructor, and tab switches re-add the same
        /// instances, so their contents survive switching tabs.
        /// </summary>
        private SubSettingFormAttachment formAttachment_ = null;
        public SubSettingFormUserLogin formUserLogin_ = null;
        private SubSettingFormUserInfo formUserInfo_ = null;
        private SubFormAuth formLoginAuth = null;

        private SubSettingFormProxy formProxy_ = null;
        private SubSettingFormServer formServer_ = null;
        private ButtonEx btnOK;
        private ButtonEx btnCancel;
        private ButtonEx btnApply;
        private Label labelVersion;
        private Label labelUpdate;
        private Label labelTitle;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent has to run first, because it creates every control that the tags,
        /// bindings and images below touch.
        /// </summary>
        public SettingForm()
        {
            InitializeComponent();

            this.logger_ = LoggerManager.Instance.Create(TypeEnum.Trace, this.GetType().ToString());

            //将所有TabButton绑定到自己的Tag
            this.btnAttachment.Tag = new SettingForm.BtnTag(SettingForm.TabButtonName.Attachment);
            this.btnUser.Tag = new SettingForm.BtnTag(SettingForm.TabButtonName.User);
            this.btnProxy.Tag = new SettingForm.BtnTag(SettingForm.TabButtonName.Proxy);
            this.btnServer.Tag = new SettingForm.BtnTag(SettingForm.TabButtonName.Server);

            //取消Button本身的MouseDown MouseEnter MouseLeave事件，换成自己的
            this.btnAttachment.DisableMouseEvent();
            this.btnUser.DisableMouseEvent();
            this.btnProxy.DisableMouseEvent();
            this.btnServer.DisableMouseEvent();

            //数据绑定
            this.labelVersion.DataBindings.Add("Text", SettingWorker.Work.SettingData, "Version");
            // With DataSourceUpdateMode.Never, the button never writes Enabled back, so it only
            // follows IsApplyButtonEnabled.
            this.btnApply.DataBindings.Add("Enabled", SettingWorker.Work.SettingData, "IsApplyButtonEnabled", false, DataSourceUpdateMode.Never);
            // The attachment tab follows IsLogin directly while the server tab below gets the
            // negated value, so exactly one of these two tabs is enabled at a time.
            this.btnAttachment.DataBindings.Add("Enabled", SettingWorker.Work, "IsLogin");

            //对于此绑定，IsLogin为真时，禁止；IsLogin为假时，允许
            Binding bdServerEnabled = new Binding("Enabled", SettingWorker.Work, "IsLogin");
            // The handler casts the bound value to bool and negates it, so the server tab is
            // enabled only while logged out.
            bdServerEnabled.Format += new ConvertEventHandler(this.bdServerEnabled_Format);
            this.btnServer.DataBindings.Add(bdServerEnabled);

            //按钮状态图片
            this.btnOK.SetStateImage(Resources.BtnBg76_27_Normal, Resources.BtnBg76_27_Hover, Resources.BtnBg76_27_Press, Resources.BtnBg76_27_NoEnabled);
            this.btnCancel.SetStateImage(Resources.BtnBg76_27_Normal, Resources.BtnBg76_27_Hover, Resources.BtnBg76_27_Press, Resources.BtnBg76_27_NoEnabled);
            this.btnApply.SetStateImage(Resources.BtnBg76_27_Normal, Resources.BtnBg76_27_Hover, Resources.BtnBg76_27_Press, Resources.BtnBg76_27_NoEnabled);

            //窗口中的大小和位置适应
            //创建各控件
            Common.DpiXRate = this.Size.Width / 546d;
            Common.DpiYRate = this.Size.Height / 365d;

            this.formAttachment_ = new SubSettingFormAttachment();
            // On Outlook 2007 or older, the attachment sub-form's controls start disabled.
            if (Globals.ThisAddIn.OutlookVersion <= OutlookEnum.VERSION_2007)
            {
                this.formAttachment_.UpdateControlState(false);
            }
            this.formUserLogin_ = new SubSettingFormUserLogin();
            this.formUserInfo_ = new SubSettingFormUserInfo();
            this.formProxy_ = new SubSettingFormProxy();
            this.formServer_ = new SubSettingFormServer();
            this.formLoginAuth = new SubFormAuth();
            this.Text = Common.Cfg.SoftwareName + "设置";
        }

        /// <summary>
        /// Unboxes the bound IsLogin value as bool and negates it, so true disables the server tab
        /// and false enables it. A value that is not a bool makes the cast throw.
        /// </summary>
        private void bdServerEnabled_Format(object sender, ConvertEventArgs e)
        {
            e.Value = !(bool)e.Value;
        }

        /// <summary>
        /// Logged-in users land on the attachment tab; everyone else lands on the account tab.
        /// </summary>
        public void AutoSelectedTab()
        {
            if (SettingWorker.Work.IsLogin)
            {
                SetSelectedTab(SettingForm.TabButtonName.Attachment);
            }
            else
            {
                SetSelectedTab(SettingForm.TabButtonName.User);
            }
        }

        /// <summary>
        /// Called by AutoSelectedTab, TabButton_Click and btnApply_Click. Invoke blocks the caller
        /// until the switch has finished on the form's thread.
        /// </summary>
        public void SetSelectedTab(SettingForm.TabButtonName name)
        {
            // Invoke needs a window handle and throws without one, so without a handle the switch
            // runs directly. Called from the form's own thread, Invoke runs synchronously.
            if (this.IsHandleCreated)//否则closed后操作会出现异常
            {
                DelegateSetSelectedTab d = new SettingForm.DelegateSetSelectedTab(methodDelegateSetSelectedTab);
                this.Invoke(d, name);//允许跨线程修改
            }
            else
            {
                methodDelegateSetSelectedTab(name);
            }
        }

        /// <summary>
        /// Clears the panel and hosts exactly one sub-form. Failures are only logged, so a failed
        /// switch can leave the panel empty.
        /// </summary>
        private void methodDelegateSetSelectedTab(SettingForm.TabButtonName name)
        {
            try
            {
                // Resets all four buttons first, so only the tab chosen below shows as selected.
                SetTabButtonUnselected();
                // Clear removes the current sub-form without disposing it, so the same instance
                // can be added again later.
                panelMain.Controls.Clear();
                // A name outside the four cases adds nothing, which leaves the panel empty and
                // every tab unselected.
                switch (name)
                {
                    case SettingForm.TabButtonName.Attachment:
                        panelMain.Controls.Add(this.formAttachment_);
                        SetTabButtonSelected(btnAttachment);
                        break;
                    case SettingForm.TabButtonName.User:
                        // The account tab has three states: user info when logged in, the auth
                        // form when auth is required, and otherwise the login form.
                        if (SettingWorker.Work.IsLogin)
                        {
                            panelMain.Controls.Add(formUserInfo_);
                        }
                        else if (SettingWorker.Work.IsNeedAuth)
                        {
                            panelMain.Controls.Add(formLoginAuth);
                        }
                        else
                        {
                            panelMain.Controls.Add(formUserLogin_);
                        }
                        SetTabButtonSelected(btnUser);
                        break;
                    case SettingForm.TabButtonName.Proxy:
                        panelMain.Controls.Add(this.formProxy_);
                        SetTabButtonSelected(btnProxy);
                        break;
                    case SettingForm.TabButtonName.Server:
                        panelMain.Controls.Add(this.formServer_);
                        SetTabButtonSelected(btnServer);
                        break;
                }
            }
            catch (Exception e)
            {
                this.logger_.Debugs("methodDelegateSetSelectedTab Ex...");
                this.logger_.Debugs(e);
            }
        }

        /// <summary>
        /// Forwards to the login sub-form, which is created in the constructor, so this works even
        /// before the form is shown.
        /// </summary>
        public void StopStoryboard()
        {
            formUserLogin_.StopStoryboard();
        }

        /// <summary>
        /// Passes the enabled state and button text straight to the auth sub-form's get-code
        /// control.
        /// </summary>
        public void setCodeCtrl(bool bEnable, string sBtnText)
        {
            formLoginAuth.UpdateGetCodeCtrl(bEnable, sBtnText);
        }

        /// <summary>
        /// Casts Tag to BtnTag, so a button without one throws here. Selected tabs get the select
        /// image and blue text; SetTabButtonUnselected restores white text and no image.
        /// </summary>
        private void SetTabButtonSelected(Button btn)
        {
            (btn.Tag as BtnTag).IsSelected = true;
            btn.BackgroundImage = Resources.TabBtn_Select;
            btn.Font = new Font("Microsoft YaHei", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            btn.ForeColor = Color.FromArgb(58, 167, 207);
        }
        /// <summary>
        /// Resets all four tabs together because it cannot tell which one was selected. Callers
        /// then mark the new one.
        /// </summary>
        private void SetTabButtonUnselected()
        {
            (btnAttachment.Tag as BtnTag).IsSelected = false;
            (btnUser.Tag as BtnTag).IsSelected = false;
            (btnProxy.Tag as BtnTag).IsSelected = false;
            (btnServer.Tag as BtnTag).IsSelected = false;

            btnAttachment.BackgroundImage = null;
            btnUser.BackgroundImage = null;
            btnProxy.BackgroundImage = null;
            btnServer.BackgroundImage = null;

            btnAttachment.Font = new Font("Microsoft YaHei", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            btnAttachment.ForeColor = Color.White;
            btnUser.Font = new Font("Microsoft YaHei", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            btnUser.ForeColor = Color.White;
            btnProxy.Font = new Font("Microsoft YaHei", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            btnProxy.ForeColor = Color.White;
            btnServer.Font = new Font("Microsoft YaHei", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            btnServer.ForeColor = Color.White;
        }

        /// <summary>
        /// Runs when the form first loads and chooses the starting tab from the login state. It
        /// also sets the title label to the same text the constructor gave the window.
        /// </summary>
        private void SettingForm_Load(object sender, EventArgs e)
        {
            AutoSelectedTab();
            this.labelTitle.Text = Common.Cfg.SoftwareName + "设置";
        }

        /// <summary>
        /// Disabled tabs raise no Click, so bound enabled states keep logged-out users off the
        /// attachment tab and logged-in users off the server tab.
        /// </summary>
        private void TabButton_Click(object sender, EventArgs e)
        {
            try
            {
                BtnTag btnTag = (sender as Button).Tag as BtnTag;

                // When a server setting change is pending, any tab click logs the user out and
                // applies the server settings before switching.
                if (SettingWorker.Work.SettingData.IsEnableServerSettingButtonEnabled)
                {
                    if (SettingWorker.Work.IsLogin)
                    {
                        // Clearing IsLogin before switching means a click on the account tab then
                        // shows the auth or login form rather than user info.
                        SettingWorker.Work.IsLogin = false;
                    }
                    SettingWorker.Work.ApplyServerSetting();
                }
                
                SetSelectedTab(btnTag.Name);
            }
            catch (Exception ex)
            {
                this.logger_.Debugs("TabButton_Click Ex...");
                this.logger_.Debugs(ex);
            }
        }

        /// <summary>
        /// Applies the server settings, then saves to the stored profile of SettingData.UserName.
        /// With no stored profile, it logs out and shows the account tab instead. Errors are only
        /// logged.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            try
            {
                SettingWorker.Work.ApplyServerSetting();

                // A null result means no stored profile exists for the current user name.
                UserModel um = SQLiteHelper.Instance.IsExistUser(SettingWorker.Work.SettingData.UserName);
                if (um == null)
                {
                    MessageBox.Show(string.Format("请先登录您的{0}账号。", Common.Cfg.SoftwareName), "提示");
                    // The flag is cleared before the switch so the User case shows the auth or
                    // login form, not user info.
                    SettingWorker.Work.IsLogin = false;
                    SetSelectedTab(SettingForm.TabButtonName.User);
                }
                else
                {
                    // Copies the current settings into the stored model before it becomes the
                    // current one and is written back.
                    SettingWorker.Work.UpdateToUserModel(um);
                    SettingWorker.Work.UserModel = um;
                    SQLiteHelper.Instance.Updata(um);
                }
            }
            catch (Exception ex)
            {
                this.logger_.Debugs("btnApply_Click Ex...");
                this.logger_.Debugs(ex);
            }
        }

        /// <summary>
        /// Reuses the Apply handler with null arguments, which it never reads.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Applies only when there are pending changes. The form is hidden, not closed, so the
            // same instance and its handle stay in use.
            if (SettingWorker.Work.SettingData.IsApplyButtonEnabled)
                this.btnApply_Click(null, null);
            this.Hide();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Discards unapplied edits; the close button takes this same path.
            SettingWorker.Work.ResetSettingData();
            this.Hide();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.btnCancel_Click(null, null);
        }

        private void TabButton_EnabledChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The selected tab keeps its select image; the hover, press and clear images apply only to
        /// unselected tabs.
        /// </summary>
        private void TabButton_MouseDown(object sender, MouseEventArgs e)
        {
            // MouseUp and MouseLeave both clear the image, so an unselected tab returns to plain
            // after a press whether or not the pointer stays over it.
            if (!(((sender as Button).Tag as BtnTag).IsSelected))
                (sender as Button).BackgroundImage = Resources.TabBtn_Press;
        }

        private void TabButton_MouseEnter(object sender, EventArgs e)
        {
            if (!(((sender as Button).Tag as BtnTag).IsSelected))
                (sender as Button).BackgroundImage = Resources.TabBtn_Hover;
        }

        private void TabButton_MouseLeave(object sender, EventArgs e)
        {
            if (!(((sender as Button).Tag as BtnTag).IsSelected))
                (sender as Button).BackgroundImage = null;
        }

        private void TabButton_MouseUp(object sender, MouseEventArgs e)
        {
            if (!(((sender as Button).Tag as BtnTag).IsSelected))
                (sender as Button).BackgroundImage = null;
        }

        /// <summary>
        /// Hands the version check to ServerMgr; this form neither reads nor shows a result from
        /// it.
        /// </summary>
        private void labelUpdate_Click(object sender, EventArgs e)
        {
            ServerMgr.Mgr.GetNewVersion();
        }

        /// <summary>
        /// Disposes the designer container before the base form releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout on a 546x365 client area. btnClose is not declared in this class, so it
        /// comes from BaseForm, and its Click is routed to the cancel path. All four tab buttons
        /// share the TabButton_* handlers, and only btnServer also gets EnabledChanged.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.Label labelVerPrompt;
            System.Windows.Forms.PictureBox picIcon;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingForm));
            this.labelTitle = new System.Windows.Forms.Label();
            this.panelMain = new System.Windows.Forms.Panel();
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelUpdate = new System.Windows.Forms.Label();
            this.btnApply = new MelbeNex.Controls.ButtonEx();
            this.btnCancel = new MelbeNex.Controls.ButtonEx();
            this.btnOK = new MelbeNex.Controls.ButtonEx();
            this.btnServer = new MelbeNex.Controls.ButtonEx();
            this.btnProxy = new MelbeNex.Controls.ButtonEx();
            this.btnUser = new MelbeNex.Controls.ButtonEx();
            this.btnAttachment = new MelbeNex.Controls.ButtonEx();
            labelVerPrompt = new System.Windows.Forms.Label();
            picIcon = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(picIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnClose.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // labelVerPrompt
            // 
            labelVerPrompt.AutoSize = true;
            labelVerPrompt.BackColor = System.Drawing.Color.Transparent;
            labelVerPrompt.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            labelVerPrompt.ForeColor = System.Drawing.Color.FromArgb(133, 133, 133);
            labelVerPrompt.Location = new System.Drawing.Point(30, 329);
            labelVerPrompt.Name = "labelVerPrompt";
            labelVerPrompt.Size = new System.Drawing.Size(62, 15);
            labelVerPrompt.TabIndex = 20;
            labelVerPrompt.Text = "当前版本:";
            // 
            // picIcon
            // 
            picIcon.BackColor = System.Drawing.Color.Transparent;
            picIcon.Image = global::MelbeNex.Properties.Resources.ctrl_logo_mainwnd;
            picIcon.Location = new System.Drawing.Point(2, 2);
            picIcon.Name = "picIcon";
            picIcon.Size = new System.Drawing.Size(25, 25);
            picIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            picIcon.TabIndex = 28;
            picIcon.TabStop = false;
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelTitle.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.labelTitle.ForeColor = System.Drawing.Color.White;
            this.labelTitle.Location = new System.Drawing.Point(25, 8);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(98, 15);
            this.labelTitle.TabIndex = 1;
            this.labelTitle.Text = "云存储系统设置";
            // 
            // panelMain
            // 
            this.panelMain.BackColor = System.Drawing.Color.Transparent;
            this.panelMain.Location = new System.Drawing.Point(32, 76);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(480, 230);
            this.panelMain.TabIndex = 2;
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.BackColor = System.Drawing.Color.Transparent;
            this.labelVersion.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelVersion.ForeColor = System.Drawing.Color.FromArgb(133, 133, 133);
            this.labelVersion.Location = new System.Drawing.Point(93, 329);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(40, 15);
            this.labelVersion.TabIndex = 21;
            this.labelVersion.Text = "1.0.0.0";
            // 
            // labelUpdate
            // 
            this.labelUpdate.AutoSize = true;
            this.labelUpdate.BackColor = System.Drawing.Color.White;
            this.labelUpdate.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelUpdate.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Underline);
            this.labelUpdate.ForeColor = System.Drawing.Color.FromArgb(18, 149, 209);
            this.labelUpdate.Location = new System.Drawing.Point(154, 330);
            this.labelUpdate.Name = "labelUpdate";
            this.labelUpdate.Size = new System.Drawing.Size(59, 15);
            this.labelUpdate.TabIndex = 22;
            this.labelUpdate.Text = "检查更新";
            this.labelUpdate.Click += new System.EventHandler(this.labelUpdate_Click);
            // 
            // btnApply
            // 
            this.btnApply.BackgroundImage = global::MelbeNex.Properties.Resources.BtnBg76_27_Normal;
            this.btnApply.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnApply.FlatAppearance.BorderSize = 0;
            this.btnApply.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnApply.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnApply.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnApply.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnApply.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnApply.Location = new System.Drawing.Point(425, 323);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(76, 27);
            this.btnApply.TabIndex = 19;
            this.btnApply.TabStop = false;
            this.btnApply.Text = "应用";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.BackgroundImage = global::MelbeNex.Properties.Resources.BtnBg76_27_Normal;
            this.btnCancel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnCancel.FlatAppearance.BorderSize = 0;
            this.btnCancel.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnCancel.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnCancel.Location = new System.Drawing.Point(341, 323);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(76, 27);
            this.btnCancel.TabIndex = 18;
            this.btnCancel.TabStop = false;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.BackgroundImage = global::MelbeNex.Properties.Resources.BtnBg76_27_Normal;
            this.btnOK.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnOK.FlatAppearance.BorderSize = 0;
            this.btnOK.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnOK.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOK.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnOK.Location = new System.Drawing.Point(257, 323);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(76, 27);
            this.btnOK.TabIndex = 17;
            this.btnOK.TabStop = false;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnServer
            // 
            this.btnServer.BackColor = System.Drawing.Color.Transparent;
            this.btnServer.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnServer.FlatAppearance.BorderSize = 0;
            this.btnServer.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnServer.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnServer.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnServer.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnServer.ForeColor = System.Drawing.Color.White;
            this.btnServer.Location = new System.Drawing.Point(282, 32);
            this.btnServer.Name = "btnServer";
            this.btnServer.Size = new System.Drawing.Size(80, 25);
            this.btnServer.TabIndex = 16;
            this.btnServer.TabStop = false;
            this.btnServer.Text = "服务器设置";
            this.btnServer.UseVisualStyleBackColor = false;
            this.btnServer.EnabledChanged += new System.EventHandler(this.TabButton_EnabledChanged);
            this.btnServer.Click += new System.EventHandler(this.TabButton_Click);
            this.btnServer.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TabButton_MouseDown);
            this.btnServer.MouseEnter += new System.EventHandler(this.TabButton_MouseEnter);
            this.btnServer.MouseLeave += new System.EventHandler(this.TabButton_MouseLeave);
            this.btnServer.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TabButton_MouseUp);
            // 
            // btnProxy
            // 
            this.btnProxy.BackColor = System.Drawing.Color.Transparent;
            this.btnProxy.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnProxy.FlatAppearance.BorderSize = 0;
            this.btnProxy.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnProxy.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnProxy.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnProxy.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnProxy.ForeColor = System.Drawing.Color.White;
            this.btnProxy.Location = new System.Drawing.Point(192, 32);
            this.btnProxy.Name = "btnProxy";
            this.btnProxy.Size = new System.Drawing.Size(80, 25);
            this.btnProxy.TabIndex = 15;
            this.btnProxy.TabStop = false;
            this.btnProxy.Text = "代理设置";
            this.btnProxy.UseVisualStyleBackColor = false;
            this.btnProxy.Click += new System.EventHandler(this.TabButton_Click);
            this.btnProxy.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TabButton_MouseDown);
            this.btnProxy.MouseEnter += new System.EventHandler(this.TabButton_MouseEnter);
            this.btnProxy.MouseLeave += new System.EventHandler(this.TabButton_MouseLeave);
            this.btnProxy.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TabButton_MouseUp);
            // 
            // btnUser
            // 
            this.btnUser.BackColor = System.Drawing.Color.Transparent;
            this.btnUser.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnUser.FlatAppearance.BorderSize = 0;
            this.btnUser.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnUser.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnUser.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnUser.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnUser.ForeColor = System.Drawing.Color.White;
            this.btnUser.Location = new System.Drawing.Point(104, 32);
            this.btnUser.Name = "btnUser";
            this.btnUser.Size = new System.Drawing.Size(80, 25);
            this.btnUser.TabIndex = 15;
            this.btnUser.TabStop = false;
            this.btnUser.Text = "账号设置";
            this.btnUser.UseVisualStyleBackColor = false;
            this.btnUser.Click += new System.EventHandler(this.TabButton_Click);
            this.btnUser.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TabButton_MouseDown);
            this.btnUser.MouseEnter += new System.EventHandler(this.TabButton_MouseEnter);
            this.btnUser.MouseLeave += new System.EventHandler(this.TabButton_MouseLeave);
            this.btnUser.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TabButton_MouseUp);
            // 
            // btnAttachment
            // 
            this.btnAttachment.BackColor = System.Drawing.Color.Transparent;
            this.btnAttachment.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnAttachment.FlatAppearance.BorderSize = 0;
            this.btnAttachment.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnAttachment.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnAttachment.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAttachment.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAttachment.ForeColor = System.Drawing.Color.White;
            this.btnAttachment.Location = new System.Drawing.Point(10, 32);
            this.btnAttachment.Name = "btnAttachment";
            this.btnAttachment.Size = new System.Drawing.Size(80, 25);
            this.btnAttachment.TabIndex = 14;
            this.btnAttachment.TabStop = false;
            this.btnAttachment.Text = "附件设置";
            this.btnAttachment.UseVisualStyleBackColor = false;
            this.btnAttachment.Click += new System.EventHandler(this.TabButton_Click);
            this.btnAttachment.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TabButton_MouseDown);
            this.btnAttachment.MouseEnter += new System.EventHandler(this.TabButton_MouseEnter);
            this.btnAttachment.MouseLeave += new System.EventHandler(this.TabButton_MouseLeave);
            this.btnAttachment.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TabButton_MouseUp);
            // 
            // SettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::MelbeNex.Properties.Resources.EvritraSetting;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(546, 365);
            this.Controls.Add(picIcon);
            this.Controls.Add(this.labelUpdate);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(labelVerPrompt);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnServer);
            this.Controls.Add(this.btnProxy);
            this.Controls.Add(this.btnUser);
            this.Controls.Add(this.btnAttachment);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.labelTitle);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SettingForm";
            this.Text = "云存储系统";
            this.Load += new System.EventHandler(this.SettingForm_Load);
            ((System.ComponentModel.ISupportInitialize)(picIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
