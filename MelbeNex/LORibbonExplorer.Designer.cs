using System.Drawing;
using System.Windows.Forms;
namespace MelbeNex
{
    partial class LORibbonExplorer : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        public LORibbonExplorer()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabExplorer = this.Factory.CreateRibbonTab();
            this.groupExplorer = this.Factory.CreateRibbonGroup();
            this.btnShowProgress = this.Factory.CreateRibbonButton();
            this.btnSetting = this.Factory.CreateRibbonButton();
            this.btnLoginWeb = this.Factory.CreateRibbonButton();
            this.tabExplorer.SuspendLayout();
            this.groupExplorer.SuspendLayout();
            // 
            // tabExplorer
            // 
            this.tabExplorer.ControlId.ControlIdType = Microsoft.Office.Tools.Ribbon.RibbonControlIdType.Office;
            this.tabExplorer.ControlId.OfficeId = "TabMail";
            this.tabExplorer.Groups.Add(this.groupExplorer);
            this.tabExplorer.Label = "TabMail";
            this.tabExplorer.Name = "tabExplorer";
            // 
            // groupExplorer
            // 
            this.groupExplorer.Items.Add(this.btnShowProgress);
            this.groupExplorer.Items.Add(this.btnSetting);
            this.groupExplorer.Items.Add(this.btnLoginWeb);
            this.groupExplorer.Label = "zBox邮件云附件";
            this.groupExplorer.Name = "groupExplorer";
            // 
            // btnShowProgress
            // 
            this.btnShowProgress.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnShowProgress.Label = "显示进度";
            this.btnShowProgress.Name = "btnShowProgress";
            this.btnShowProgress.ShowImage = true;
            this.btnShowProgress.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnShowProgess_Click);
            // 
            // btnSetting
            // 
            this.btnSetting.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnSetting.Image = global::MelbeNex.Properties.Resources.SettingSelect;
            this.btnSetting.Label = "设置";
            this.btnSetting.Name = "btnSetting";
            this.btnSetting.ShowImage = true;
            this.btnSetting.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnSetting_Click);
            // 
            // btnLoginWeb
            // 
            this.btnLoginWeb.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnLoginWeb.Image = global::MelbeNex.Properties.Resources.logo32;
            this.btnLoginWeb.Label = "登录官网";
            this.btnLoginWeb.Name = "btnLoginWeb";
            this.btnLoginWeb.ShowImage = true;
            this.btnLoginWeb.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnLoginWeb_Click);
            // 
            // LORibbonExplorer
            // 
            this.Name = "LORibbonExplorer";
            this.RibbonType = "Microsoft.Outlook.Explorer";
            this.Tabs.Add(this.tabExplorer);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.LORibbonExplorer_Load);
            this.tabExplorer.ResumeLayout(false);
            this.tabExplorer.PerformLayout();
            this.groupExplorer.ResumeLayout(false);
            this.groupExplorer.PerformLayout();
        }

        #endregion

        internal Microsoft.Office.Tools.Ribbon.RibbonTab tabExplorer;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup groupExplorer;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnShowProgress;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnSetting;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnLoginWeb;
    }
}
