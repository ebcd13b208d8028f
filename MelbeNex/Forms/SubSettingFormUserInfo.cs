/*
 * Shows the logged-in account from Work.SettingData in display-only labels and a capacity bar, and
 * offers logout. InitializeComponent builds four prompt/value label pairs through AddRow, which
 * returns only the value label so the constructor can bind it. Logout clears the login flag and
 * the auto-upload attachments, then has the settings form reselect the user tab.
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
    /// Account tab while logged in: name, email, company, used capacity, and logout.
    /// </summary>
    public class SubSettingFormUserInfo : UserControl
    {
        // Fields
        private Label labelUserName;
        private Label labelEmail;
        private Label labelCompany;
        private Label labelCapacity;
        private ProgressBarEx pbCapacity;
        private ButtonEx btnLogout;
        private IContainer components = null;

        // Methods
        public SubSettingFormUserInfo()
        {
            // This must run first because AddRow creates the labels bound below, and until then
            // those fields are null.
            InitializeComponent();
            // Display only: the server's values flow from Work.SettingData to the labels.
            labelUserName.DataBindings.Add("Text", Work.SettingData, "UserName");
            labelEmail.DataBindings.Add("Text", Work.SettingData, "UserEmail");
            labelCompany.DataBindings.Add("Text", Work.SettingData, "BelongCompany");
            labelCapacity.DataBindings.Add("Text", Work.SettingData, "Capacity");
            // With update mode Never and formatting off, the bar's Value only follows
            // CapacityProgressBar and is never written back.
            pbCapacity.DataBindings.Add("Value", Work.SettingData, "CapacityProgressBar", false, DataSourceUpdateMode.Never);
            btnLogout.SetStateImage(Resources.BtnBg76_27_Normal, Resources.BtnBg76_27_Hover, Resources.BtnBg76_27_Press, Resources.BtnBg76_27_NoEnabled);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void btnLogout_Click(object sender, EventArgs e)
        {
            // IsLogin is cleared before the tab is reselected, so the reselection sees the
            // logged-out state.
            Work.IsLogin = false;
            Work.ClearAutoUploadAttachment();
            Work.SettingForm.SetSelectedTab(SettingForm.TabButtonName.User);
        }

        /// <summary>
        /// Adds a grey prompt label at x 60 and a darker value label at x 140 on the same row. For
        /// example, y 35 gives the prompt at (60, 35) and the value at (140, 35). The prompt is not
        /// kept in any field, and only the value label is returned for binding.
        /// </summary>
        private Label AddRow(GroupBox gb, string text, int y)
        {
            Label prompt = new Label();
            prompt.AutoSize = true;
            prompt.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            prompt.ForeColor = Color.FromArgb(133, 133, 133);
            prompt.Location = new Point(60, y);
            prompt.Text = text;
            Label value = new Label();
            value.AutoSize = true;
            value.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            value.ForeColor = Color.FromArgb(64, 64, 64);
            value.Location = new Point(140, y);
            gb.Controls.Add(prompt);
            gb.Controls.Add(value);
            return value;
        }

        /// <summary>
        /// Rows from AddRow are spaced 30 px apart, from y 35 to 125. The capacity bar sits under
        /// the last row at y 148, and logout is at y 180.
        /// </summary>
        private void InitializeComponent()
        {
            pbCapacity = new ProgressBarEx();
            btnLogout = new ButtonEx();
            GroupBox gbUserInfo = new GroupBox();
            gbUserInfo.SuspendLayout();
            SuspendLayout();
            // gbUserInfo
            gbUserInfo.Font = new Font("微软雅黑", 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
            gbUserInfo.ForeColor = Color.FromArgb(18, 149, 209);
            gbUserInfo.Location = new Point(0, 0);
            gbUserInfo.Name = "gbUserInfo";
            gbUserInfo.Size = new Size(480, 230);
            gbUserInfo.TabIndex = 0;
            gbUserInfo.TabStop = false;
            gbUserInfo.Text = "账号信息";
            labelUserName = AddRow(gbUserInfo, "用户名:", 35);
            labelEmail = AddRow(gbUserInfo, "邮箱:", 65);
            labelCompany = AddRow(gbUserInfo, "公司:", 95);
            labelCapacity = AddRow(gbUserInfo, "已用空间:", 125);
            // pbCapacity
            pbCapacity.Location = new Point(140, 148);
            pbCapacity.Name = "pbCapacity";
            pbCapacity.Size = new Size(250, 10);
            gbUserInfo.Controls.Add(pbCapacity);
            // btnLogout
            btnLogout.BackgroundImage = Resources.BtnBg76_27_Normal;
            btnLogout.BackgroundImageLayout = ImageLayout.Stretch;
            btnLogout.FlatAppearance.BorderSize = 0;
            btnLogout.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnLogout.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnLogout.FlatStyle = FlatStyle.Flat;
            btnLogout.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            btnLogout.ForeColor = SystemColors.ControlText;
            btnLogout.Location = new Point(140, 180);
            btnLogout.Name = "btnLogout";
            btnLogout.Size = new Size(76, 27);
            btnLogout.TabIndex = 1;
            btnLogout.Text = "注销";
            btnLogout.UseVisualStyleBackColor = true;
            btnLogout.Click += btnLogout_Click;
            gbUserInfo.Controls.Add(btnLogout);
            // SubSettingFormUserInfo
            AutoScaleDimensions = new SizeF(6f, 12f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Transparent;
            Controls.Add(gbUserInfo);
            Name = "SubSettingFormUserInfo";
            Size = new Size(480, 230);
            gbUserInfo.ResumeLayout(false);
            gbUserInfo.PerformLayout();
            ResumeLayout(false);
        }
    }
}
