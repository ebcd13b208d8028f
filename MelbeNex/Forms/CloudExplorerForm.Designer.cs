namespace MelbeNex.Forms
{
    partial class CloudExplorerForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.PictureBox picSend;
            this.labelTitle = new System.Windows.Forms.Label();
            this.tvCloud = new System.Windows.Forms.TreeView();
            this.btnNewFolder = new MelbeNex.Controls.ButtonEx();
            this.btnOK = new MelbeNex.Controls.ButtonEx();
            this.btnCancel = new MelbeNex.Controls.ButtonEx();
            picSend = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(picSend)).BeginInit();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            btnClose.FlatAppearance.BorderSize = 0;
            btnClose.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            btnClose.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            // 
            // picSend
            // 
            picSend.BackColor = System.Drawing.Color.Transparent;
            picSend.Image = global::MelbeNex.Properties.Resources.ctrl_logo_mainwnd;
            picSend.Location = new System.Drawing.Point(2, 2);
            picSend.Name = "picSend";
            picSend.Size = new System.Drawing.Size(25, 25);
            picSend.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            picSend.TabIndex = 5;
            picSend.TabStop = false;
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelTitle.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.labelTitle.ForeColor = System.Drawing.Color.White;
            this.labelTitle.Location = new System.Drawing.Point(25, 8);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(72, 15);
            this.labelTitle.TabIndex = 4;
            this.labelTitle.Text = "从网盘选择";
            // 
            // tvCloud
            // 
            this.tvCloud.CheckBoxes = true;
            this.tvCloud.HideSelection = false;
            this.tvCloud.Location = new System.Drawing.Point(20, 45);
            this.tvCloud.Name = "tvCloud";
            this.tvCloud.Size = new System.Drawing.Size(410, 300);
            this.tvCloud.TabIndex = 0;
            this.tvCloud.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvCloud_BeforeExpand);
            // 
            // btnNewFolder
            // 
            this.btnNewFolder.BackgroundImage = global::MelbeNex.Properties.Resources.BtnBg76_27_Normal;
            this.btnNewFolder.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnNewFolder.FlatAppearance.BorderSize = 0;
            this.btnNewFolder.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnNewFolder.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnNewFolder.Location = new System.Drawing.Point(20, 358);
            this.btnNewFolder.Name = "btnNewFolder";
            this.btnNewFolder.Size = new System.Drawing.Size(90, 27);
            this.btnNewFolder.TabIndex = 1;
            this.btnNewFolder.TabStop = false;
            this.btnNewFolder.Text = "新建文件夹";
            this.btnNewFolder.UseVisualStyleBackColor = true;
            this.btnNewFolder.Click += new System.EventHandler(this.btnNewFolder_Click);
            // 
            // btnOK
            // 
            this.btnOK.BackgroundImage = global::MelbeNex.Properties.Resources.BtnBg76_27_Normal;
            this.btnOK.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnOK.FlatAppearance.BorderSize = 0;
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOK.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnOK.Location = new System.Drawing.Point(270, 358);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(76, 27);
            this.btnOK.TabIndex = 2;
            this.btnOK.TabStop = false;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.BackgroundImage = global::MelbeNex.Properties.Resources.BtnBg76_27_Normal;
            this.btnCancel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnCancel.FlatAppearance.BorderSize = 0;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnCancel.Location = new System.Drawing.Point(354, 358);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(76, 27);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.TabStop = false;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // CloudExplorerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::MelbeNex.Properties.Resources.newFolderBg;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(450, 400);
            this.Controls.Add(picSend);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnNewFolder);
            this.Controls.Add(this.tvCloud);
            this.Controls.Add(this.labelTitle);
            this.Name = "CloudExplorerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "从网盘选择";
            this.Load += new System.EventHandler(this.CloudExplorerForm_Load);
            ((System.ComponentModel.ISupportInitialize)(picSend)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.TreeView tvCloud;
        private MelbeNex.Controls.ButtonEx btnNewFolder;
        private MelbeNex.Controls.ButtonEx btnOK;
        private MelbeNex.Controls.ButtonEx btnCancel;
    }
}
