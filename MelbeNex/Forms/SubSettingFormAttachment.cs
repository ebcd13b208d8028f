using MelbeNex.Controls;
using static MelbeNex.SettingWorker;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MelbeNex.Forms
{
    /// <summary>
    /// Attachment tab: cloud attachments, auto upload, minimum size, the question at send, the
    /// type filter and the link validity, each bound to Work.SettingData.
    /// </summary>
    public class SubSettingFormAttachment : UserControl
    {
        // Fields
        private CheckBoxEx cbCloudAttachment;
        private CheckBoxEx cbAutoUpload;
        private CheckBoxEx cbSendQuery;
        private ComboBoxEx cmbSizeLimit;
        private ComboBoxEx cmbLinkIndate;
        private TextBoxEx_125 tbFileType;
        private Label labelSizeLimit;
        private Label labelFileType;
        private Label labelLinkIndate;
        private IContainer components = null;

        // Methods
        public SubSettingFormAttachment()
        {
            // InitializeComponent must run first. The fields stay null until it creates the
            // controls, and the bindings below attach to them.
            InitializeComponent();
            // Edits go to Work.SettingData at once, like the proxy tab.
            Binding bdCloudAttachment = new Binding("Checked", Work.SettingData, "IsUsedCloudAttachment");
            bdCloudAttachment.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            cbCloudAttachment.DataBindings.Add(bdCloudAttachment);
            Binding bdAutoUpload = new Binding("Checked", Work.SettingData, "IsUsedAutoUploadAttachment");
            bdAutoUpload.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            cbAutoUpload.DataBindings.Add(bdAutoUpload);
            // The setting stores the list position, not a size. For example, index 3 is "5MB".
            // Reordering or inserting items in cmbSizeLimit changes what a saved index selects.
            Binding bdSizeLimit = new Binding("SelectedIndex", Work.SettingData, "SizeLimitIndex");
            bdSizeLimit.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            cmbSizeLimit.DataBindings.Add(bdSizeLimit);
            Binding bdSendQuery = new Binding("Checked", Work.SettingData, "IsSendQuery");
            bdSendQuery.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            cbSendQuery.DataBindings.Add(bdSendQuery);
            Binding bdFileType = new Binding("Text", Work.SettingData, "FileTypeFilter");
            bdFileType.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            // The binding goes on the inner RealTextBox, not on the TextBoxEx_125 wrapper.
            tbFileType.RealTextBox.DataBindings.Add(bdFileType);
            Binding bdLinkIndate = new Binding("SelectedIndex", Work.SettingData, "LinkIndateIndex");
            bdLinkIndate.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            cmbLinkIndate.DataBindings.Add(bdLinkIndate);
        }

        /// <summary>
        /// Enables or disables every option of the tab (disabled on Outlook 2007 and older).
        /// </summary>
        public void UpdateControlState(bool enabled)
        {
            // Controls[0] is gbAttachment, the only control added to this UserControl. The labels
            // sit inside it too, so they are disabled along with the options. A control added to
            // this UserControl ahead of it would change what gets toggled.
            foreach (Control ctrl in Controls[0].Controls)
                ctrl.Enabled = enabled;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            cbCloudAttachment = new CheckBoxEx();
            cbAutoUpload = new CheckBoxEx();
            cbSendQuery = new CheckBoxEx();
            cmbSizeLimit = new ComboBoxEx();
            cmbLinkIndate = new ComboBoxEx();
            tbFileType = new TextBoxEx_125();
            labelSizeLimit = new Label();
            labelFileType = new Label();
            labelLinkIndate = new Label();
            GroupBox gbAttachment = new GroupBox();
            gbAttachment.SuspendLayout();
            SuspendLayout();
            // gbAttachment
            gbAttachment.Controls.Add(cbCloudAttachment);
            gbAttachment.Controls.Add(cbAutoUpload);
            gbAttachment.Controls.Add(labelSizeLimit);
            gbAttachment.Controls.Add(cmbSizeLimit);
            gbAttachment.Controls.Add(cbSendQuery);
            gbAttachment.Controls.Add(labelFileType);
            gbAttachment.Controls.Add(tbFileType);
            gbAttachment.Controls.Add(labelLinkIndate);
            gbAttachment.Controls.Add(cmbLinkIndate);
            gbAttachment.Font = new Font("微软雅黑", 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
            gbAttachment.ForeColor = Color.FromArgb(18, 149, 209);
            gbAttachment.Location = new Point(0, 0);
            gbAttachment.Name = "gbAttachment";
            gbAttachment.Size = new Size(480, 230);
            gbAttachment.TabIndex = 0;
            gbAttachment.TabStop = false;
            gbAttachment.Text = "附件设置";
            // cbCloudAttachment
            cbCloudAttachment.AutoSize = true;
            cbCloudAttachment.BaseColor = Color.FromArgb(62, 159, 11);
            cbCloudAttachment.BorderBaseColor = Color.FromArgb(133, 133, 133);
            cbCloudAttachment.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            cbCloudAttachment.ForeColor = Color.FromArgb(64, 64, 64);
            cbCloudAttachment.Location = new Point(31, 25);
            cbCloudAttachment.Name = "cbCloudAttachment";
            cbCloudAttachment.TabIndex = 0;
            cbCloudAttachment.Text = "使用云附件发送邮件附件";
            cbCloudAttachment.UseVisualStyleBackColor = true;
            // cbAutoUpload
            cbAutoUpload.AutoSize = true;
            cbAutoUpload.BaseColor = Color.FromArgb(62, 159, 11);
            cbAutoUpload.BorderBaseColor = Color.FromArgb(133, 133, 133);
            cbAutoUpload.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            cbAutoUpload.ForeColor = Color.FromArgb(64, 64, 64);
            cbAutoUpload.Location = new Point(31, 51);
            cbAutoUpload.Name = "cbAutoUpload";
            cbAutoUpload.TabIndex = 1;
            cbAutoUpload.Text = "添加附件时自动上传";
            cbAutoUpload.UseVisualStyleBackColor = true;
            // labelSizeLimit
            labelSizeLimit.AutoSize = true;
            labelSizeLimit.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelSizeLimit.ForeColor = Color.FromArgb(64, 64, 64);
            labelSizeLimit.Location = new Point(30, 81);
            labelSizeLimit.Name = "labelSizeLimit";
            labelSizeLimit.TabIndex = 2;
            labelSizeLimit.Text = "附件大于此值时使用云附件:";
            // cmbSizeLimit
            cmbSizeLimit.ArrowColor = Color.FromArgb(96, 96, 96);
            cmbSizeLimit.BackColor = Color.White;
            cmbSizeLimit.BaseColor = Color.White;
            cmbSizeLimit.BorderColor = Color.FromArgb(193, 200, 203);
            cmbSizeLimit.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbSizeLimit.FlatStyle = FlatStyle.Flat;
            cmbSizeLimit.Font = new Font("微软雅黑", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            cmbSizeLimit.ForeColor = Color.FromArgb(64, 64, 64);
            cmbSizeLimit.Items.AddRange(new object[] { "0MB", "0.5MB", "1MB", "5MB", "10MB", "20MB", "50MB", "100MB" });
            cmbSizeLimit.Location = new Point(200, 77);
            cmbSizeLimit.Name = "cmbSizeLimit";
            cmbSizeLimit.Size = new Size(124, 25);
            cmbSizeLimit.TabIndex = 3;
            // cbSendQuery
            cbSendQuery.AutoSize = true;
            cbSendQuery.BaseColor = Color.FromArgb(62, 159, 11);
            cbSendQuery.BorderBaseColor = Color.FromArgb(133, 133, 133);
            cbSendQuery.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            cbSendQuery.ForeColor = Color.FromArgb(64, 64, 64);
            cbSendQuery.Location = new Point(31, 111);
            cbSendQuery.Name = "cbSendQuery";
            cbSendQuery.TabIndex = 4;
            cbSendQuery.Text = "发送邮件时询问是否使用云附件";
            cbSendQuery.UseVisualStyleBackColor = true;
            // labelFileType
            labelFileType.AutoSize = true;
            labelFileType.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelFileType.ForeColor = Color.FromArgb(64, 64, 64);
            labelFileType.Location = new Point(30, 145);
            labelFileType.Name = "labelFileType";
            labelFileType.TabIndex = 5;
            labelFileType.Text = "不使用云附件的类型:";
            // tbFileType
            tbFileType.BackColor = Color.Transparent;
            tbFileType.Font = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            tbFileType.ForeColor = Color.FromArgb(64, 64, 64);
            tbFileType.Location = new Point(160, 141);
            tbFileType.Name = "tbFileType";
            tbFileType.Size = new Size(260, 24);
            tbFileType.TabIndex = 6;
            // labelLinkIndate
            labelLinkIndate.AutoSize = true;
            labelLinkIndate.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelLinkIndate.ForeColor = Color.FromArgb(64, 64, 64);
            labelLinkIndate.Location = new Point(30, 181);
            labelLinkIndate.Name = "labelLinkIndate";
            labelLinkIndate.TabIndex = 7;
            labelLinkIndate.Text = "外链有效期:";
            // cmbLinkIndate
            cmbLinkIndate.ArrowColor = Color.FromArgb(96, 96, 96);
            cmbLinkIndate.BackColor = Color.White;
            cmbLinkIndate.BaseColor = Color.White;
            cmbLinkIndate.BorderColor = Color.FromArgb(193, 200, 203);
            cmbLinkIndate.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbLinkIndate.FlatStyle = FlatStyle.Flat;
            cmbLinkIndate.Font = new Font("微软雅黑", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            cmbLinkIndate.ForeColor = Color.FromArgb(64, 64, 64);
            // The order follows Common.ToValidDateTime.
            cmbLinkIndate.Items.AddRange(new object[] { "永久有效", "1天", "1周", "2周", "1个月", "2个月" });
            cmbLinkIndate.Location = new Point(160, 177);
            cmbLinkIndate.Name = "cmbLinkIndate";
            cmbLinkIndate.Size = new Size(124, 25);
            cmbLinkIndate.TabIndex = 8;
            // SubSettingFormAttachment
            AutoScaleDimensions = new SizeF(6f, 12f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Transparent;
            Controls.Add(gbAttachment);
            Name = "SubSettingFormAttachment";
            Size = new Size(480, 230);
            gbAttachment.ResumeLayout(false);
            gbAttachment.PerformLayout();
            ResumeLayout(false);
        }
    }
}
