using System.Drawing;
namespace MelbeNex.Forms
{
    partial class NewFolderForm
    {
        private System.Windows.Forms.Label labelTitle;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelTitle = new System.Windows.Forms.Label();
            this.tbName = new MelbeNex.Controls.TextBoxEx();
            this.btnCancel = new MelbeNex.Controls.ButtonEx();
            this.btnNew = new MelbeNex.Controls.ButtonEx();
            System.Windows.Forms.Label labelName;
            System.Windows.Forms.PictureBox picSend;
            labelName = new System.Windows.Forms.Label();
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
            // labelName
            // 
            labelName.AutoSize = true;
            labelName.BackColor = System.Drawing.Color.Transparent;
            labelName.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            labelName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            labelName.Location = new System.Drawing.Point(27, 57);
            labelName.Name = "labelName";
            labelName.Size = new System.Drawing.Size(75, 15);
            labelName.TabIndex = 27;
            labelName.Text = "文件夹名称:";
            // 
            // picSend
            // 
            picSend.BackColor = System.Drawing.Color.Transparent;
            picSend.Image = global::MelbeNex.Properties.Resources.ctrl_logo_mainwnd;
            picSend.Location = new System.Drawing.Point(2, 2);
            picSend.Name = "picSend";
            picSend.Size = new System.Drawing.Size(25, 25);
            picSend.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            picSend.TabIndex = 28;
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
            this.labelTitle.TabIndex = 26;
            this.labelTitle.Text = "新建文件夹";
            // 
            // tbName
            // 
            this.tbName.BackColor = System.Drawing.Color.Transparent;
            this.tbName.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.tbName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.tbName.IsPassWord = false;
            this.tbName.Location = new System.Drawing.Point(102, 53);
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(210, 24);
            this.tbName.TabIndex = 0;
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
            this.btnCancel.Location = new System.Drawing.Point(331, 99);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(76, 27);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.TabStop = false;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnNew
            // 
            this.btnNew.BackgroundImage = global::MelbeNex.Properties.Resources.BtnBg76_27_Normal;
            this.btnNew.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnNew.FlatAppearance.BorderSize = 0;
            this.btnNew.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnNew.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnNew.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnNew.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnNew.Location = new System.Drawing.Point(247, 99);
            this.btnNew.Name = "btnNew";
            this.btnNew.Size = new System.Drawing.Size(76, 27);
            this.btnNew.TabIndex = 1;
            this.btnNew.TabStop = false;
            this.btnNew.Text = "新建";
            this.btnNew.UseVisualStyleBackColor = true;
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // NewFolderForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::MelbeNex.Properties.Resources.newFolderBg;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(450, 140);
            this.Controls.Add(picSend);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnNew);
            this.Controls.Add(this.tbName);
            this.Controls.Add(labelName);
            this.Controls.Add(this.labelTitle);
            this.Name = "NewFolderForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "新建文件夹";
            this.Load += new System.EventHandler(this.NewFolderForm_Load);
            ((System.ComponentModel.ISupportInitialize)(picSend)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Controls.TextBoxEx tbName;
        private Controls.ButtonEx btnCancel;
        private Controls.ButtonEx btnNew;
    }
}
