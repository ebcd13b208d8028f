/*
 * Builds the server-settings panel and binds its inputs two-way to the shared Work.SettingData
 * object, so edits land in the settings as they happen. Enabled states are bound rather than set
 * in code: the auth label and box follow the checkbox, and the apply button follows a settings
 * property that the panel only reads. Clicking apply calls Work.ApplyServerSetting, and the panel
 * keeps no settings state of its own.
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
    /// Server tab (only while logged out): server address, certification server, and the button
    /// that applies them.
    /// </summary>
    public class SubSettingFormServer : UserControl
    {
        // Fields
        private TextBoxEx_125 tbServerAddress;
        private CheckBoxEx cbAuthServer;
        private TextBoxEx_125 tbAuthAddress;
        private ButtonEx btnApplyServer;
        private Label labelServerAddress;
        private Label labelAuthAddress;
        private IContainer components = null;

        // Methods
        public SubSettingFormServer()
        {
            InitializeComponent();
            Binding bdServerAddress = new Binding("Text", Work.SettingData, "ServerAddress");
            // OnPropertyChanged writes each change to the setting at once, instead of waiting for
            // validation when focus leaves the box.
            bdServerAddress.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            // The binding goes on the RealTextBox member rather than on the TextBoxEx_125 wrapper.
            tbServerAddress.RealTextBox.DataBindings.Add(bdServerAddress);
            Binding bdAuthServer = new Binding("Checked", Work.SettingData, "IsUsedAuthServer");
            bdAuthServer.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            cbAuthServer.DataBindings.Add(bdAuthServer);
            Binding bdAuthAddress = new Binding("Text", Work.SettingData, "ServerAuthAddress");
            bdAuthAddress.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            tbAuthAddress.RealTextBox.DataBindings.Add(bdAuthAddress);
            // The auth address is usable only with the auth server ticked.
            labelAuthAddress.DataBindings.Add("Enabled", cbAuthServer, "Checked");
            tbAuthAddress.DataBindings.Add("Enabled", cbAuthServer, "Checked");
            // Update mode Never makes this one-way, so the button's Enabled is never written back
            // into the settings. Formatting is turned off.
            btnApplyServer.DataBindings.Add("Enabled", Work.SettingData, "IsEnableServerSettingButtonEnabled", false, DataSourceUpdateMode.Never);
            // The four images are for the normal, hover, pressed and disabled states.
            btnApplyServer.SetStateImage(Resources.BtnBg76_27_Normal, Resources.BtnBg76_27_Hover, Resources.BtnBg76_27_Press, Resources.BtnBg76_27_NoEnabled);
        }

        protected override void Dispose(bool disposing)
        {
            // components is never assigned in this class, so only the base disposal runs here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void btnApplyServer_Click(object sender, EventArgs e)
        {
            // The bindings have already pushed the typed values into Work.SettingData, so nothing
            // is read from the controls here.
            Work.ApplyServerSetting();
        }

        private void InitializeComponent()
        {
            tbServerAddress = new TextBoxEx_125();
            cbAuthServer = new CheckBoxEx();
            tbAuthAddress = new TextBoxEx_125();
            btnApplyServer = new ButtonEx();
            labelServerAddress = new Label();
            labelAuthAddress = new Label();
            GroupBox gbServer = new GroupBox();
            gbServer.SuspendLayout();
            SuspendLayout();
            // gbServer
            gbServer.Controls.Add(labelServerAddress);
            gbServer.Controls.Add(tbServerAddress);
            gbServer.Controls.Add(cbAuthServer);
            gbServer.Controls.Add(labelAuthAddress);
            gbServer.Controls.Add(tbAuthAddress);
            gbServer.Controls.Add(btnApplyServer);
            gbServer.Font = new Font("微软雅黑", 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
            gbServer.ForeColor = Color.FromArgb(18, 149, 209);
            gbServer.Location = new Point(0, 0);
            gbServer.Name = "gbServer";
            gbServer.Size = new Size(480, 230);
            gbServer.TabIndex = 0;
            gbServer.TabStop = false;
            gbServer.Text = "服务器设置";
            // labelServerAddress
            labelServerAddress.AutoSize = true;
            labelServerAddress.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelServerAddress.ForeColor = Color.FromArgb(64, 64, 64);
            labelServerAddress.Location = new Point(30, 45);
            labelServerAddress.Name = "labelServerAddress";
            labelServerAddress.Text = "服务器地址:";
            // tbServerAddress
            tbServerAddress.BackColor = Color.Transparent;
            tbServerAddress.Font = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            tbServerAddress.ForeColor = Color.FromArgb(64, 64, 64);
            tbServerAddress.Location = new Point(120, 41);
            tbServerAddress.Name = "tbServerAddress";
            tbServerAddress.Size = new Size(300, 24);
            tbServerAddress.TabIndex = 0;
            // cbAuthServer
            cbAuthServer.AutoSize = true;
            cbAuthServer.BaseColor = Color.FromArgb(62, 159, 11);
            cbAuthServer.BorderBaseColor = Color.FromArgb(133, 133, 133);
            cbAuthServer.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            cbAuthServer.ForeColor = Color.FromArgb(64, 64, 64);
            cbAuthServer.Location = new Point(31, 80);
            cbAuthServer.Name = "cbAuthServer";
            cbAuthServer.TabIndex = 1;
            cbAuthServer.Text = "使用认证服务器";
            cbAuthServer.UseVisualStyleBackColor = true;
            // labelAuthAddress
            labelAuthAddress.AutoSize = true;
            labelAuthAddress.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelAuthAddress.ForeColor = Color.FromArgb(64, 64, 64);
            labelAuthAddress.Location = new Point(30, 115);
            labelAuthAddress.Name = "labelAuthAddress";
            labelAuthAddress.Text = "认证地址:";
            // tbAuthAddress
            tbAuthAddress.BackColor = Color.Transparent;
            tbAuthAddress.Font = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            tbAuthAddress.ForeColor = Color.FromArgb(64, 64, 64);
            tbAuthAddress.Location = new Point(120, 111);
            tbAuthAddress.Name = "tbAuthAddress";
            tbAuthAddress.Size = new Size(300, 24);
            tbAuthAddress.TabIndex = 2;
            // btnApplyServer
            btnApplyServer.BackgroundImage = Resources.BtnBg76_27_Normal;
            btnApplyServer.BackgroundImageLayout = ImageLayout.Stretch;
            btnApplyServer.FlatAppearance.BorderSize = 0;
            btnApplyServer.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnApplyServer.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnApplyServer.FlatStyle = FlatStyle.Flat;
            btnApplyServer.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            btnApplyServer.ForeColor = SystemColors.ControlText;
            btnApplyServer.Location = new Point(120, 155);
            btnApplyServer.Name = "btnApplyServer";
            btnApplyServer.Size = new Size(100, 27);
            btnApplyServer.TabIndex = 3;
            btnApplyServer.Text = "应用服务器设置";
            btnApplyServer.UseVisualStyleBackColor = true;
            btnApplyServer.Click += btnApplyServer_Click;
            // SubSettingFormServer
            AutoScaleDimensions = new SizeF(6f, 12f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Transparent;
            Controls.Add(gbServer);
            Name = "SubSettingFormServer";
            Size = new Size(480, 230);
            gbServer.ResumeLayout(false);
            gbServer.PerformLayout();
            ResumeLayout(false);
        }
    }
}
