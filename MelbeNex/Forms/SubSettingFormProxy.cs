/*
 * A user control that edits the proxy part of the shared Work.SettingData object. It offers three
 * radio buttons for no proxy, automatic and manual mode, and manual mode adds a type, an address,
 * a port and an optional user and password. The constructor builds the controls, binds each input
 * to a SettingData property and binds the Enabled state of the manual-only inputs to rbManual. The
 * radio and auth handlers write the mode flags back and recompute which inputs can be used. On
 * Load the stored flags pick the checked radio button.
 */
using MelbeNex.Controls;
using static MelbeNex.SettingWorker;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MelbeNex.Forms
{
    /// <summary>
    /// Holds no copy of the settings; every read and write goes straight to Work.SettingData.
    /// </summary>
    public class SubSettingFormProxy : UserControl
    {
        // Fields
        private ComboBoxEx cmbType;
        private RadioButtonEx rbManual;
        private RadioButtonEx rbAuto;
        private RadioButtonEx rbNoUsed;
        private TextBoxEx_125 tbAddress;
        private CheckBoxEx cbAuth;
        private TextBoxEx_125 tbPassword;
        private TextBoxEx_125 tbUser;
        private TextBoxEx_125 tbPort;
        private Label labelPassword;
        private Label labelUser;
        private Label labelPort;
        private Label labelAddress;
        private Label labelType;
        private IContainer components = null;

        // Methods
        public SubSettingFormProxy()
        {
            // This has to run first, because the bindings below use fields that
            // InitializeComponent creates and that are null until then.
            InitializeComponent();
            // Each edit is pushed to Work.SettingData as soon as the property changes, not when
            // the control loses focus, so the settings object always holds what is on screen.
            Binding bdProxyType = new Binding("SelectedIndex", Work.SettingData, "ProxyTypeIndex");
            bdProxyType.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            cmbType.DataBindings.Add(bdProxyType);
            Binding bdProxyAddress = new Binding("Text", Work.SettingData, "ProxyAddress");
            bdProxyAddress.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            // Text bindings attach to each wrapper's RealTextBox, while the Enabled bindings
            // further down attach to the wrapper control itself.
            tbAddress.RealTextBox.DataBindings.Add(bdProxyAddress);
            Binding bdProxyPort = new Binding("Text", Work.SettingData, "ProxyPort");
            bdProxyPort.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            tbPort.RealTextBox.DataBindings.Add(bdProxyPort);
            Binding bdProxyAuth = new Binding("Checked", Work.SettingData, "IsProxyAuth");
            bdProxyAuth.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            cbAuth.DataBindings.Add(bdProxyAuth);
            Binding bdProxyUser = new Binding("Text", Work.SettingData, "ProxyUserName");
            bdProxyUser.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            tbUser.RealTextBox.DataBindings.Add(bdProxyUser);
            Binding bdProxyPassword = new Binding("Text", Work.SettingData, "ProxyPassword");
            bdProxyPassword.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            tbPassword.RealTextBox.DataBindings.Add(bdProxyPassword);
            // Type, address, port and the auth box are usable only in manual mode. User and
            // password also depend on cbAuth, so they are set in ResetUserAndPasswordEnabled
            // instead.
            labelType.DataBindings.Add("Enabled", rbManual, "Checked");
            // Here the data source is a control rather than the settings, so these lines only tie
            // control states together and never touch Work.SettingData.
            cmbType.DataBindings.Add("Enabled", rbManual, "Checked");
            labelAddress.DataBindings.Add("Enabled", rbManual, "Checked");
            tbAddress.DataBindings.Add("Enabled", rbManual, "Checked");
            labelPort.DataBindings.Add("Enabled", rbManual, "Checked");
            tbPort.DataBindings.Add("Enabled", rbManual, "Checked");
            cbAuth.DataBindings.Add("Enabled", rbManual, "Checked");
            // These labels follow their own Enabled state, so greying them out needs no extra code
            // when Enabled changes.
            Binding bdLabelTypeColor = new Binding("ForeColor", labelType, "Enabled");
            bdLabelTypeColor.Format += bdFC_Format;
            labelType.DataBindings.Add(bdLabelTypeColor);
            Binding bdLabelAddressColor = new Binding("ForeColor", labelAddress, "Enabled");
            bdLabelAddressColor.Format += bdFC_Format;
            labelAddress.DataBindings.Add(bdLabelAddressColor);
            Binding bdLabelPortColor = new Binding("ForeColor", labelPort, "Enabled");
            bdLabelPortColor.Format += bdFC_Format;
            labelPort.DataBindings.Add(bdLabelPortColor);
            Binding bdAuthColor = new Binding("ForeColor", cbAuth, "Enabled");
            bdAuthColor.Format += bdFC_Format;
            cbAuth.DataBindings.Add(bdAuthColor);
            Binding bdLabelUserColor = new Binding("ForeColor", labelUser, "Enabled");
            bdLabelUserColor.Format += bdFC_Format;
            labelUser.DataBindings.Add(bdLabelUserColor);
            Binding bdLabelPasswordColor = new Binding("ForeColor", labelPassword, "Enabled");
            bdLabelPasswordColor.Format += bdFC_Format;
            labelPassword.DataBindings.Add(bdLabelPasswordColor);
            tbPassword.IsPassWord = true;
        }

        /// <summary>
        /// All six ForeColor bindings share this handler, which swaps the bound bool for a Color
        /// before the binding assigns ForeColor.
        /// </summary>
        private void bdFC_Format(object sender, ConvertEventArgs e)
        {
            // e.Value is the bound Enabled flag, so it is always a bool. Enabled shows black and
            // disabled shows mid grey (128,128,128).
            if ((bool)e.Value)
                e.Value = Color.Black;
            else
                e.Value = Color.FromArgb(0x80, 0x80, 0x80);
        }

        /// <summary>
        /// The components container is released only on an explicit dispose and only if it was
        /// created.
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
        /// gbProxy is a local variable, so after this method it can be reached only through
        /// Controls. Because rbAuto.Checked is set before its CheckedChanged handler is attached,
        /// that default raises no event.
        /// </summary>
        private void InitializeComponent()
        {
            cbAuth = new CheckBoxEx();
            tbPassword = new TextBoxEx_125();
            tbUser = new TextBoxEx_125();
            tbPort = new TextBoxEx_125();
            tbAddress = new TextBoxEx_125();
            cmbType = new ComboBoxEx();
            labelPassword = new Label();
            labelUser = new Label();
            labelPort = new Label();
            labelAddress = new Label();
            labelType = new Label();
            rbManual = new RadioButtonEx();
            rbAuto = new RadioButtonEx();
            rbNoUsed = new RadioButtonEx();
            GroupBox gbProxy = new GroupBox();
            gbProxy.SuspendLayout();
            SuspendLayout();
            // gbProxy
            gbProxy.Controls.Add(cbAuth);
            gbProxy.Controls.Add(tbPassword);
            gbProxy.Controls.Add(tbUser);
            gbProxy.Controls.Add(tbPort);
            gbProxy.Controls.Add(tbAddress);
            gbProxy.Controls.Add(cmbType);
            gbProxy.Controls.Add(labelPassword);
            gbProxy.Controls.Add(labelUser);
            gbProxy.Controls.Add(labelPort);
            gbProxy.Controls.Add(labelAddress);
            gbProxy.Controls.Add(labelType);
            gbProxy.Controls.Add(rbManual);
            gbProxy.Controls.Add(rbAuto);
            gbProxy.Controls.Add(rbNoUsed);
            gbProxy.Font = new Font("微软雅黑", 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
            gbProxy.ForeColor = Color.FromArgb(18, 149, 209);
            gbProxy.Location = new Point(0, 0);
            gbProxy.Name = "gbProxy";
            gbProxy.Size = new Size(480, 230);
            gbProxy.TabIndex = 0;
            gbProxy.TabStop = false;
            gbProxy.Text = "代理设置";
            // cbAuth
            cbAuth.AutoSize = true;
            cbAuth.BaseColor = Color.FromArgb(62, 159, 11);
            cbAuth.BorderBaseColor = Color.FromArgb(133, 133, 133);
            cbAuth.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            cbAuth.ForeColor = Color.FromArgb(64, 64, 64);
            cbAuth.Location = new Point(31, 164);
            cbAuth.Name = "cbAuth";
            cbAuth.Size = new Size(134, 19);
            cbAuth.TabIndex = 6;
            cbAuth.Text = "代理服务器需要密码";
            cbAuth.UseVisualStyleBackColor = true;
            cbAuth.CheckedChanged += cbAuth_CheckedChanged;
            // tbPassword
            tbPassword.BackColor = Color.Transparent;
            tbPassword.Font = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            tbPassword.ForeColor = Color.FromArgb(64, 64, 64);
            tbPassword.Location = new Point(265, 187);
            tbPassword.Name = "tbPassword";
            tbPassword.Size = new Size(125, 24);
            tbPassword.TabIndex = 8;
            // tbUser
            tbUser.BackColor = Color.Transparent;
            tbUser.Font = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            tbUser.ForeColor = Color.FromArgb(64, 64, 64);
            tbUser.Location = new Point(79, 187);
            tbUser.Name = "tbUser";
            tbUser.Size = new Size(125, 24);
            tbUser.TabIndex = 7;
            // tbPort
            tbPort.BackColor = Color.Transparent;
            tbPort.Font = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            tbPort.ForeColor = Color.FromArgb(64, 64, 64);
            tbPort.Location = new Point(264, 131);
            tbPort.Name = "tbPort";
            tbPort.Size = new Size(125, 24);
            tbPort.TabIndex = 5;
            // tbAddress
            tbAddress.BackColor = Color.Transparent;
            tbAddress.Font = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            tbAddress.ForeColor = Color.FromArgb(64, 64, 64);
            tbAddress.Location = new Point(66, 131);
            tbAddress.Name = "tbAddress";
            tbAddress.Size = new Size(125, 24);
            tbAddress.TabIndex = 4;
            // cmbType
            cmbType.ArrowColor = Color.FromArgb(96, 96, 96);
            cmbType.BackColor = Color.White;
            cmbType.BaseColor = Color.White;
            cmbType.BorderColor = Color.FromArgb(193, 200, 203);
            cmbType.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbType.FlatStyle = FlatStyle.Flat;
            cmbType.Font = new Font("微软雅黑", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            cmbType.ForeColor = Color.FromArgb(64, 64, 64);
            cmbType.FormattingEnabled = true;
            cmbType.Items.AddRange(new object[] { "HTTP" });
            cmbType.Location = new Point(66, 102);
            cmbType.Name = "cmbType";
            cmbType.Size = new Size(124, 25);
            cmbType.TabIndex = 3;
            // labelPassword
            labelPassword.AutoSize = true;
            labelPassword.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelPassword.ForeColor = Color.FromArgb(64, 64, 64);
            labelPassword.Location = new Point(227, 191);
            labelPassword.Name = "labelPassword";
            labelPassword.Size = new Size(34, 15);
            labelPassword.TabIndex = 13;
            labelPassword.Text = "密码:";
            // labelUser
            labelUser.AutoSize = true;
            labelUser.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelUser.ForeColor = Color.FromArgb(64, 64, 64);
            labelUser.Location = new Point(30, 191);
            labelUser.Name = "labelUser";
            labelUser.Size = new Size(46, 15);
            labelUser.TabIndex = 11;
            labelUser.Text = "用户名:";
            // labelPort
            labelPort.AutoSize = true;
            labelPort.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelPort.ForeColor = Color.FromArgb(64, 64, 64);
            labelPort.Location = new Point(227, 135);
            labelPort.Name = "labelPort";
            labelPort.Size = new Size(34, 15);
            labelPort.TabIndex = 12;
            labelPort.Text = "端口:";
            // labelAddress
            labelAddress.AutoSize = true;
            labelAddress.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelAddress.ForeColor = Color.FromArgb(64, 64, 64);
            labelAddress.Location = new Point(30, 135);
            labelAddress.Name = "labelAddress";
            labelAddress.Size = new Size(34, 15);
            labelAddress.TabIndex = 10;
            labelAddress.Text = "地址:";
            // labelType
            labelType.AutoSize = true;
            labelType.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            labelType.ForeColor = Color.FromArgb(64, 64, 64);
            labelType.Location = new Point(30, 106);
            labelType.Name = "labelType";
            labelType.Size = new Size(34, 15);
            labelType.TabIndex = 9;
            labelType.Text = "类型:";
            // rbManual
            rbManual.AutoSize = true;
            rbManual.BaseColor = Color.FromArgb(84, 167, 43);
            rbManual.BorderBaseColor = Color.FromArgb(133, 133, 133);
            rbManual.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            rbManual.ForeColor = Color.FromArgb(64, 64, 64);
            rbManual.Location = new Point(31, 77);
            rbManual.Name = "rbManual";
            rbManual.Size = new Size(73, 19);
            rbManual.TabIndex = 2;
            rbManual.Text = "手工配置";
            rbManual.UseVisualStyleBackColor = true;
            rbManual.CheckedChanged += RadioButtonChecked_Changed;
            // rbAuto
            rbAuto.AutoSize = true;
            rbAuto.BaseColor = Color.FromArgb(84, 167, 43);
            rbAuto.BorderBaseColor = Color.FromArgb(133, 133, 133);
            rbAuto.Checked = true;
            rbAuto.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            rbAuto.ForeColor = Color.FromArgb(64, 64, 64);
            rbAuto.Location = new Point(31, 51);
            rbAuto.Name = "rbAuto";
            rbAuto.Size = new Size(73, 19);
            rbAuto.TabIndex = 1;
            rbAuto.TabStop = true;
            rbAuto.Text = "自动检测";
            rbAuto.UseVisualStyleBackColor = true;
            rbAuto.CheckedChanged += RadioButtonChecked_Changed;
            // rbNoUsed
            rbNoUsed.AutoSize = true;
            rbNoUsed.BaseColor = Color.FromArgb(84, 167, 43);
            rbNoUsed.BorderBaseColor = Color.FromArgb(133, 133, 133);
            rbNoUsed.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            rbNoUsed.ForeColor = Color.FromArgb(64, 64, 64);
            rbNoUsed.Location = new Point(31, 25);
            rbNoUsed.Name = "rbNoUsed";
            rbNoUsed.Size = new Size(85, 19);
            rbNoUsed.TabIndex = 0;
            rbNoUsed.Text = "不使用代理";
            rbNoUsed.UseVisualStyleBackColor = true;
            rbNoUsed.CheckedChanged += RadioButtonChecked_Changed;
            // SubSettingFormProxy
            AutoScaleDimensions = new SizeF(6f, 12f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Transparent;
            Controls.Add(gbProxy);
            Name = "SubSettingFormProxy";
            Size = new Size(480, 230);
            Load += SubSettingFormProxy_Load;
            gbProxy.ResumeLayout(false);
            gbProxy.PerformLayout();
            ResumeLayout(false);
        }

        /// <summary>
        /// All three radio buttons share this handler, so it runs for the button being cleared and
        /// for the one being set. Writing all three flags each time keeps exactly one of them true
        /// once the switch is done.
        /// </summary>
        private void RadioButtonChecked_Changed(object sender, EventArgs e)
        {
            Work.SettingData.IsNoProxy = rbNoUsed.Checked;
            Work.SettingData.IsAutoProxy = rbAuto.Checked;
            Work.SettingData.IsManualProxy = rbManual.Checked;
            // User and password depend on rbManual, so they are recomputed on every mode switch.
            // For example, going from manual to automatic with cbAuth ticked gives false && true =
            // false, and both inputs are disabled.
            ResetUserAndPasswordEnabled();
            // This runs after the flags are written, so the apply button state reflects the new
            // mode.
            Work.SettingData.ResetApplyButtonEnabled();
        }

        /// <summary>
        /// Ticking cbAuth changes only whether user and password can be edited, not the mode.
        /// </summary>
        private void cbAuth_CheckedChanged(object sender, EventArgs e)
        {
            ResetUserAndPasswordEnabled();
        }

        /// <summary>
        /// Setting Checked here raises RadioButtonChecked_Changed, which writes all three flags
        /// back. If IsNoProxy and IsManualProxy were both stored as true, rbNoUsed is checked, the
        /// handler clears IsManualProxy, and only one flag stays true.
        /// </summary>
        private void SubSettingFormProxy_Load(object sender, EventArgs e)
        {
            // The checks run in order, so if several flags are true, no proxy wins over automatic,
            // and automatic wins over manual. If none is true, the designer default of automatic
            // stays checked.
            if (Work.SettingData.IsNoProxy)
                rbNoUsed.Checked = true;
            else if (Work.SettingData.IsAutoProxy)
                rbAuto.Checked = true;
            else if (Work.SettingData.IsManualProxy)
                rbManual.Checked = true;
            // The designer default raises no CheckedChanged, so the boxes are set here too.
            ResetUserAndPasswordEnabled();
        }

        private void ResetUserAndPasswordEnabled()
        {
            // User and password need both manual mode and the auth box ticked.
            bool enabled = rbManual.Checked && cbAuth.Checked;
            // With rbManual checked and cbAuth ticked, enabled is true && true = true. The label
            // Enabled changes then also drive the grey-or-black ForeColor bindings.
            tbUser.Enabled = enabled;
            tbPassword.Enabled = enabled;
            labelUser.Enabled = enabled;
            labelPassword.Enabled = enabled;
        }
    }
}
