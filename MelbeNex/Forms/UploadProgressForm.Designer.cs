namespace MelbeNex.Forms
{
    partial class UploadProgressForm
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
            RalreRio.ProgressBarColorTable progressBarColorTable1 = new RalreRio.ProgressBarColorTable();
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelProgress = new System.Windows.Forms.Label();
            this.pbProgress = new MelbeNex.Controls.ProgressBarEx();
            this.btnHide = new MelbeNex.Controls.ButtonEx();
            this.btnDetail = new MelbeNex.Controls.ButtonEx();
            this.lvDetail = new MelbeNex.Controls.ListViewEx();
            this.btnCancelAll = new MelbeNex.Controls.ButtonEx();
            picSend = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(picSend)).BeginInit();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnClose.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // picSend
            // 
            picSend.BackColor = System.Drawing.Color.Transparent;
            picSend.Image = global::MelbeNex.Properties.Resources.ctrl_logo_mainwnd;
            picSend.Location = new System.Drawing.Point(2, 2);
            picSend.Name = "picSend";
            picSend.Size = new System.Drawing.Size(25, 25);
            picSend.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            picSend.TabIndex = 34;
            picSend.TabStop = false;
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelTitle.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.labelTitle.ForeColor = System.Drawing.Color.White;
            this.labelTitle.Location = new System.Drawing.Point(25, 7);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(124, 15);
            this.labelTitle.TabIndex = 27;
            this.labelTitle.Text = "从本地选择文件上传";
            // 
            // labelProgress
            // 
            this.labelProgress.AutoSize = true;
            this.labelProgress.BackColor = System.Drawing.Color.White;
            this.labelProgress.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.labelProgress.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelProgress.Location = new System.Drawing.Point(30, 49);
            this.labelProgress.Name = "labelProgress";
            this.labelProgress.Size = new System.Drawing.Size(162, 15);
            this.labelProgress.TabIndex = 28;
            this.labelProgress.Text = "1个任务中的1个已成功完成";
            // 
            // pbProgress
            // 
            this.pbProgress.BackColor = System.Drawing.Color.White;
            this.pbProgress.ColorTable = progressBarColorTable1;
            this.pbProgress.Location = new System.Drawing.Point(30, 73);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(314, 22);
            this.pbProgress.TabIndex = 29;
            // 
            // btnHide
            // 
            this.btnHide.BackColor = System.Drawing.Color.Transparent;
            this.btnHide.BackgroundImage = global::MelbeNex.Properties.Resources.BtnBg120_20_Normal;
            this.btnHide.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnHide.FlatAppearance.BorderSize = 0;
            this.btnHide.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnHide.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnHide.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnHide.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnHide.Location = new System.Drawing.Point(366, 48);
            this.btnHide.Name = "btnHide";
            this.btnHide.Size = new System.Drawing.Size(120, 22);
            this.btnHide.TabIndex = 30;
            this.btnHide.TabStop = false;
            this.btnHide.Text = "隐藏";
            this.btnHide.UseVisualStyleBackColor = false;
            this.btnHide.Click += new System.EventHandler(this.btnHide_Click);
            // 
            // btnDetail
            // 
            this.btnDetail.BackColor = System.Drawing.Color.Transparent;
            this.btnDetail.BackgroundImage = global::MelbeNex.Properties.Resources.BtnBg120_20_Normal;
            this.btnDetail.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnDetail.FlatAppearance.BorderSize = 0;
            this.btnDetail.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnDetail.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnDetail.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDetail.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnDetail.Location = new System.Drawing.Point(366, 73);
            this.btnDetail.Name = "btnDetail";
            this.btnDetail.Size = new System.Drawing.Size(120, 22);
            this.btnDetail.TabIndex = 31;
            this.btnDetail.TabStop = false;
            this.btnDetail.Text = "详细信息(D) >>";
            this.btnDetail.UseVisualStyleBackColor = false;
            this.btnDetail.Click += new System.EventHandler(this.btnDetail_Click);
            // 
            // lvDetail
            // 
            this.lvDetail.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(249)))), ((int)(((byte)(249)))), ((int)(((byte)(249)))));
            this.lvDetail.Location = new System.Drawing.Point(30, 115);
            this.lvDetail.Name = "lvDetail";
            this.lvDetail.PanelHeight = 0;
            this.lvDetail.Size = new System.Drawing.Size(456, 310);
            this.lvDetail.TabIndex = 32;
            this.lvDetail.VScrollValue = 0;
            // 
            // btnCancelAll
            // 
            this.btnCancelAll.BackColor = System.Drawing.Color.Transparent;
            this.btnCancelAll.BackgroundImage = global::MelbeNex.Properties.Resources.BtnBg76_27_Normal;
            this.btnCancelAll.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnCancelAll.FlatAppearance.BorderSize = 0;
            this.btnCancelAll.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnCancelAll.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnCancelAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancelAll.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnCancelAll.Location = new System.Drawing.Point(410, 436);
            this.btnCancelAll.Name = "btnCancelAll";
            this.btnCancelAll.Size = new System.Drawing.Size(76, 27);
            this.btnCancelAll.TabIndex = 33;
            this.btnCancelAll.TabStop = false;
            this.btnCancelAll.Text = "全部取消";
            this.btnCancelAll.UseVisualStyleBackColor = false;
            this.btnCancelAll.Click += new System.EventHandler(this.btnCancelAll_Click);
            // 
            // UploadProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::MelbeNex.Properties.Resources.LocalFolderProgressBg;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(FormWidth, FormHeight);
            this.Controls.Add(picSend);
            this.Controls.Add(this.btnCancelAll);
            this.Controls.Add(this.lvDetail);
            this.Controls.Add(this.btnDetail);
            this.Controls.Add(this.btnHide);
            this.Controls.Add(this.pbProgress);
            this.Controls.Add(this.labelProgress);
            this.Controls.Add(this.labelTitle);
            this.Name = "UploadProgressForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "云存储系统";
            this.Load += new System.EventHandler(this.UploadProgressForm_Load);
            ((System.ComponentModel.ISupportInitialize)(picSend)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Label labelProgress;
        private MelbeNex.Controls.ProgressBarEx pbProgress;
        private MelbeNex.Controls.ButtonEx btnHide;
        private MelbeNex.Controls.ButtonEx btnDetail;
        private MelbeNex.Controls.ListViewEx lvDetail;
        private MelbeNex.Controls.ButtonEx btnCancelAll;
    }
}
