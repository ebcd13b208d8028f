/*
 * Logged-out account panel whose user and password boxes bind two-way to Work.SettingData. The
 * login-method list is rebuilt whenever the control gets a parent: item 0 is the normal login, and
 * item i maps to ServerMgr.Mgr.Domains[i - 1]. Selecting an item writes LoginMethodIndex and
 * Timesid into the settings. Login shows the status label, disables the button, calls
 * ServerMgr.Mgr.Login and reselects the user tab. StopStoryboard undoes the label and button
 * changes.
 */
using MelbeNex.Controls;
using MelbeNex.Properties;
using static MelbeNex.SettingWorker;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MelbeNex.Forms
{
    /// <summary>
    /// Account tab while logged out: user, password, login method (normal or one of the server's
    /// domains) and the login button.
    /// </summary>
    public class SubSettingFormUserLogin : UserControl
    {
        // Fields
        private TextBoxEx_125 tbUser;
        private TextBoxEx_125 tbPassword;
        private ComboBoxEx cmbLoginMethod;
        private ButtonEx btnLogin;
        private Label labelUser;
        private Label labelPassword;
        private Label labelLoginMethod;
        private Label labelLogining;
        private IContainer components = null;

        // Methods
        public SubSettingFormUserLogin()
        {
            InitializeComponent();
            Binding bdUser = new Binding("Text", Work.SettingData, "UserName");
            bdUser.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            tbUser.RealTextBox.DataBindings.Add(bdUser);
            Binding bdPassword = new Binding("Text", Work.SettingData, "UserPassword");
            bdPassword.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            tbPassword.RealTextBox.DataBindings.Add(bdPassword);
            // Masks the typed password.
            tbPassword.IsPassWord = true;
            btnLogin.SetStateImage(Resources.BtnBg76_27_Normal, Resources.BtnBg76_27_Hover, Resources.BtnBg76_27_Press, Resources.BtnBg76_27_NoEnabled);
        }

        /// <summary>
        /// Ends the "logging in" state that the login button started.
        /// </summary>
        public void StopStoryboard()
        {
            // Reverses the first two steps of btnLogin_Click. Nothing in this class calls it.
            labelLogining.Visible = false;
            btnLogin.Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each time the tab is shown: lists the normal login and the server's domains, and selects
        /// the one whose timesid is saved.
        /// </summary>
        private void SubSettingFormUserLogin_ParentChanged(object sender, EventArgs e)
        {
            // ParentChanged also fires on removal, when Parent is null; the list is then left as
            // it is.
            if (Parent == null)
                return;
            // Read before the list is rebuilt, because selection changes run
            // cmbLoginMethod_SelectedIndexChanged, which overwrites Timesid.
            string timesid = Work.SettingData.Timesid;
            cmbLoginMethod.Items.Clear();
            cmbLoginMethod.Items.Add("普通登录");
            // Stays 0 (normal login) when no timesid is saved or no domain matches; if several
            // domains match, the last one wins. Example: with domains A and B and the saved
            // timesid equal to B's, items are [normal, A, B] and index becomes 2.
            int index = 0;
            foreach (ServerHelper.JsonModuls.DomainsJson domain in ServerMgr.Mgr.Domains)
            {
                cmbLoginMethod.Items.Add(domain.DnName);
                if (!string.IsNullOrEmpty(timesid) && domain.Timesid == timesid)
                    index = cmbLoginMethod.Items.Count - 1;
            }
            // Raises SelectedIndexChanged when the index changes, which writes the method and
            // timesid back to the settings.
            cmbLoginMethod.SelectedIndex = index;
        }

        private void cmbLoginMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = cmbLoginMethod.SelectedIndex;
            Work.SettingData.LoginMethodIndex = index;
            // Subtracts one because item 0 is the normal login, so Items and Domains must keep the
            // same order. Index 2 reads Domains[1]. Index 0 or -1 stores an empty timesid.
            Work.SettingData.Timesid = index > 0 ? ServerMgr.Mgr.Domains[index - 1].Timesid : string.Empty;
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            labelLogining.Visible = true;
            btnLogin.Enabled = false;
            // Lets the status label and disabled button paint before Login runs on this thread.
            Application.DoEvents();
            ServerMgr.Mgr.Login(false);
            // The account tab shows user info, the verify code or the login form again.
            Work.SettingForm.SetSelectedTab(SettingForm.TabButtonName.User);
        }

        private void InitializeComponent()
        {
            tbUser = new TextBoxEx_125();
            tbPassword = new TextBoxEx_125();
            cmbLoginMethod = new ComboBoxEx();
            btnLogin = new ButtonEx();
            labelUser = new Label();
            labelPassword = new Label();
            labelLoginMethod = new Label();
            labelLogining = new Label();
            GroupBox gbUser = new GroupBox();
            gbUser.SuspendLayout();
            SuspendLayout();
            // gbUser
            gbUser.Controls.Add(labelUser);
            gbUser.Controls.Add(tbUser);
            gbUser.Controls.Add(labelPassword);
            gbUser.Controls.Add(tbPassword);
            gbUser.Controls.Add(labelLoginMethod);
            gbUser.Controls.Add(cmbLoginMethod);
            gbUser.Controls.Add(btnLogin);
            gbUser.Controls.Add(labelLogining);
            gbUser.Font = new Font("微软雅黑", 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
            gbUser.ForeColor = Color.FromArgb(18, 149, 209);
            gbUser.Location = new Point(0, 0);
            gbUser.Name = "gbUser";
            gbUser.Size = new Size(480, 230);
            gbUser.TabIndex = 0;
            gbUser.TabStop = false;
            gbUser.Text = "账号登录";
            // labelUser
            labelUser.AutoSize = true;
            labelUser.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelUser.ForeColor = Color.FromArgb(64, 64, 64);
            labelUser.Location = new Point(100, 45);
            labelUser.Name = "labelUser";
            labelUser.Text = "用户名:";
            // tbUser
            tbUser.BackColor = Color.Transparent;
            tbUser.Font = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            tbUser.ForeColor = Color.FromArgb(64, 64, 64);
            tbUser.Location = new Point(170, 41);
            tbUser.Name = "tbUser";
            tbUser.Size = new Size(180, 24);
            tbUser.TabIndex = 0;
            // labelPassword
            labelPassword.AutoSize = true;
            labelPassword.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelPassword.ForeColor = Color.FromArgb(64, 64, 64);
            labelPassword.Location = new Point(100, 82);
            labelPassword.Name = "labelPassword";
            labelPassword.Text = "密码:";
            // tbPassword
            tbPassword.BackColor = Color.Transparent;
            tbPassword.Font = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            tbPassword.ForeColor = Color.FromArgb(64, 64, 64);
            tbPassword.Location = new Point(170, 78);
            tbPassword.Name = "tbPassword";
            tbPassword.Size = new Size(180, 24);
            tbPassword.TabIndex = 1;
            // labelLoginMethod
            labelLoginMethod.AutoSize = true;
            labelLoginMethod.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelLoginMethod.ForeColor = Color.FromArgb(64, 64, 64);
            labelLoginMethod.Location = new Point(100, 119);
            labelLoginMethod.Name = "labelLoginMethod";
            labelLoginMethod.Text = "登录方式:";
            // cmbLoginMethod
            cmbLoginMethod.ArrowColor = Color.FromArgb(96, 96, 96);
            cmbLoginMethod.BackColor = Color.White;
            cmbLoginMethod.BaseColor = Color.White;
            cmbLoginMethod.BorderColor = Color.FromArgb(193, 200, 203);
            cmbLoginMethod.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbLoginMethod.FlatStyle = FlatStyle.Flat;
            cmbLoginMethod.Font = new Font("微软雅黑", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            cmbLoginMethod.ForeColor = Color.FromArgb(64, 64, 64);
            cmbLoginMethod.Location = new Point(170, 115);
            cmbLoginMethod.Name = "cmbLoginMethod";
            cmbLoginMethod.Size = new Size(180, 25);
            cmbLoginMethod.TabIndex = 2;
            cmbLoginMethod.SelectedIndexChanged += cmbLoginMethod_SelectedIndexChanged;
            // btnLogin
            btnLogin.BackgroundImage = Resources.BtnBg76_27_Normal;
            btnLogin.BackgroundImageLayout = ImageLayout.Stretch;
            btnLogin.FlatAppearance.BorderSize = 0;
            btnLogin.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnLogin.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnLogin.FlatStyle = FlatStyle.Flat;
            btnLogin.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            btnLogin.ForeColor = SystemColors.ControlText;
            btnLogin.Location = new Point(170, 158);
            btnLogin.Name = "btnLogin";
            btnLogin.Size = new Size(76, 27);
            btnLogin.TabIndex = 3;
            btnLogin.Text = "登录";
            btnLogin.UseVisualStyleBackColor = true;
            btnLogin.Click += btnLogin_Click;
            // labelLogining
            labelLogining.AutoSize = true;
            labelLogining.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelLogining.ForeColor = Color.FromArgb(133, 133, 133);
            labelLogining.Location = new Point(256, 164);
            labelLogining.Name = "labelLogining";
            labelLogining.Text = "正在登录...";
            labelLogining.Visible = false;
            // SubSettingFormUserLogin
            AutoScaleDimensions = new SizeF(6f, 12f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Transparent;
            Controls.Add(gbUser);
            Name = "SubSettingFormUserLogin";
            Size = new Size(480, 230);
            ParentChanged += SubSettingFormUserLogin_ParentChanged;
            gbUser.ResumeLayout(false);
            gbUser.PerformLayout();
            ResumeLayout(false);
        }
    }
}
