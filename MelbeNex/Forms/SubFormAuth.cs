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
    /// Account tab when the server asks for a second factor: the get-code button (counting down
    /// 60 s once a code is sent), the code and the verify button.
    /// </summary>
    public class SubFormAuth : UserControl
    {
        private delegate void DelegateUpdateGetCodeCtrl(bool bEnable, string sBtnText);

        // Fields
        private TextBoxEx_125 tbCode;
        private ButtonEx btnGetCode;
        private ButtonEx btnVerify;
        private Label labelPrompt;
        private Label labelCode;
        private IContainer components = null;

        // Methods
        public SubFormAuth()
        {
            InitializeComponent();
            // OnPropertyChanged pushes every keystroke into SettingData.UserVerifyCode, rather
            // than waiting until the box loses focus.
            Binding bdVerifyCode = new Binding("Text", Work.SettingData, "UserVerifyCode");
            bdVerifyCode.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            tbCode.RealTextBox.DataBindings.Add(bdVerifyCode);
            btnGetCode.SetStateImage(Resources.BtnBg76_27_Normal, Resources.BtnBg76_27_Hover, Resources.BtnBg76_27_Press, Resources.BtnBg76_27_NoEnabled);
            btnVerify.SetStateImage(Resources.BtnBg76_27_Normal, Resources.BtnBg76_27_Hover, Resources.BtnBg76_27_Press, Resources.BtnBg76_27_NoEnabled);
        }

        /// <summary>
        /// Called each second by SettingWorker's countdown timer, from a pool thread.
        /// </summary>
        public void UpdateGetCodeCtrl(bool bEnable, string sBtnText)
        {
            // Marshals the timer's call onto the UI thread. Before the handle exists there is
            // nothing to invoke on, so the button is set directly.
            if (IsHandleCreated && InvokeRequired)
            {
                Invoke(new DelegateUpdateGetCodeCtrl(UpdateGetCodeCtrl), bEnable, sBtnText);
                return;
            }
            btnGetCode.Enabled = bEnable;
            btnGetCode.Text = sBtnText;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void btnGetCode_Click(object sender, EventArgs e)
        {
            if (ServerMgr.Mgr.GetVerifyCode())
            {
                // The count is set before the timer starts, so the button shows 60 and is disabled
                // from the first moment.
                Work.nLeftTime = 60;
                UpdateGetCodeCtrl(false, Work.nLeftTime.ToString());
                Work.StartVerifyCodeTimer();
            }
        }

        private void btnVerify_Click(object sender, EventArgs e)
        {
            if (ServerMgr.Mgr.LoginWithVerifyCode())
            {
                // The timer is stopped first so it stops rewriting the button. The count is then
                // reset for the next request.
                Work.StopVerifyCodeTimer();
                Work.nLeftTime = 60;
                UpdateGetCodeCtrl(true, "获取验证码");
                Work.SettingForm.SetSelectedTab(SettingForm.TabButtonName.User);
            }
        }

        private void InitializeComponent()
        {
            tbCode = new TextBoxEx_125();
            btnGetCode = new ButtonEx();
            btnVerify = new ButtonEx();
            labelPrompt = new Label();
            labelCode = new Label();
            GroupBox gbAuth = new GroupBox();
            gbAuth.SuspendLayout();
            SuspendLayout();
            // gbAuth
            gbAuth.Controls.Add(labelPrompt);
            gbAuth.Controls.Add(labelCode);
            gbAuth.Controls.Add(tbCode);
            gbAuth.Controls.Add(btnGetCode);
            gbAuth.Controls.Add(btnVerify);
            gbAuth.Font = new Font("微软雅黑", 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
            gbAuth.ForeColor = Color.FromArgb(18, 149, 209);
            gbAuth.Location = new Point(0, 0);
            gbAuth.Name = "gbAuth";
            gbAuth.Size = new Size(480, 230);
            gbAuth.TabIndex = 0;
            gbAuth.TabStop = false;
            gbAuth.Text = "二次验证";
            // labelPrompt
            labelPrompt.AutoSize = true;
            labelPrompt.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelPrompt.ForeColor = Color.FromArgb(64, 64, 64);
            labelPrompt.Location = new Point(60, 40);
            labelPrompt.Name = "labelPrompt";
            labelPrompt.Text = "您的账号需要二次验证，请获取验证码后输入。";
            // labelCode
            labelCode.AutoSize = true;
            labelCode.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelCode.ForeColor = Color.FromArgb(64, 64, 64);
            labelCode.Location = new Point(60, 87);
            labelCode.Name = "labelCode";
            labelCode.Text = "验证码:";
            // tbCode
            tbCode.BackColor = Color.Transparent;
            tbCode.Font = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            tbCode.ForeColor = Color.FromArgb(64, 64, 64);
            tbCode.Location = new Point(120, 83);
            tbCode.Name = "tbCode";
            tbCode.Size = new Size(150, 24);
            tbCode.TabIndex = 0;
            // btnGetCode
            btnGetCode.BackgroundImage = Resources.BtnBg76_27_Normal;
            btnGetCode.BackgroundImageLayout = ImageLayout.Stretch;
            btnGetCode.FlatAppearance.BorderSize = 0;
            btnGetCode.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnGetCode.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnGetCode.FlatStyle = FlatStyle.Flat;
            btnGetCode.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            btnGetCode.ForeColor = SystemColors.ControlText;
            btnGetCode.Location = new Point(280, 81);
            btnGetCode.Name = "btnGetCode";
            btnGetCode.Size = new Size(90, 27);
            btnGetCode.TabIndex = 1;
            btnGetCode.Text = "获取验证码";
            btnGetCode.UseVisualStyleBackColor = true;
            btnGetCode.Click += btnGetCode_Click;
            // btnVerify
            btnVerify.BackgroundImage = Resources.BtnBg76_27_Normal;
            btnVerify.BackgroundImageLayout = ImageLayout.Stretch;
            btnVerify.FlatAppearance.BorderSize = 0;
            btnVerify.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnVerify.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnVerify.FlatStyle = FlatStyle.Flat;
            btnVerify.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            btnVerify.ForeColor = SystemColors.ControlText;
            btnVerify.Location = new Point(120, 130);
            btnVerify.Name = "btnVerify";
            btnVerify.Size = new Size(76, 27);
            btnVerify.TabIndex = 2;
            btnVerify.Text = "验证";
            btnVerify.UseVisualStyleBackColor = true;
            btnVerify.Click += btnVerify_Click;
            // SubFormAuth
            AutoScaleDimensions = new SizeF(6f, 12f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Transparent;
            Controls.Add(gbAuth);
            Name = "SubFormAuth";
            Size = new Size(480, 230);
            gbAuth.ResumeLayout(false);
            gbAuth.PerformLayout();
            ResumeLayout(false);
        }
    }
}
