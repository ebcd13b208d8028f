/*
 * Shows a dialog that asks whether the mail's attachments go out as cloud links or as normal
 * attachments, and reports the answer through DialogResult: OK for cloud, Cancel for normal and
 * Abort for close. If "下次不再提示" is ticked, the send choice is written to
 * SettingWorker.Work.UserModel.SendMailType. Both send buttons then call SaveSettingToDatabase,
 * which stores the inverse of the checkbox as the tip flag and writes the user model to SQLite.
 * The "设置" label opens the settings form and turns red while it is pressed.
 */
using System; 
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommonHelper;
using MelbeNex.Controls;
using MelbeNex.Properties;

namespace MelbeNex.Forms
{
    public class SendMailTipForm : BaseForm
    {
        /// <summary>
        /// 复选框:提示本页下次不再显示
        /// </summary>
        private CheckBoxEx cbShowTip;

        /// <summary>
        /// 按钮:正常发送
        /// </summary>
        private ButtonEx btnNormalSend;

        /// <summary>
        /// 按钮:云附件发送
        /// </summary>
        private ButtonEx btnCloudSend;

        private System.Windows.Forms.Label labelSetting;
        /// <summary>
        /// Created in the constructor, so it can be used only after InitializeComponent and the
        /// constructor have run.
        /// </summary>
        private ILogger logger_ = null;

        private System.ComponentModel.IContainer components = null;
 

        public SendMailTipForm()
        {
            InitializeComponent();

            logger_ = LoggerManager.Instance.Create(TypeEnum.File, GetType().ToString());

            // Both send buttons get the same four background images, passed in normal, hover,
            // press and disabled order.
            btnCloudSend.SetStateImage(Resources.BtnBg80_24_Normal,
                        Resources.BtnBg80_24_Hover,
                        Resources.BtnBg80_24_Press,
                        Resources.BtnBg80_24_NoEnabled);

            btnNormalSend.SetStateImage(Resources.BtnBg80_24_Normal,
                         Resources.BtnBg80_24_Hover,
                         Resources.BtnBg80_24_Press,
                         Resources.BtnBg80_24_NoEnabled);


            // Replaces the designer title "云存储系统" with the configured software name.
            this.Text = Common.Cfg.SoftwareName;
        }

        private void btnCloudSend_Click(object sender, EventArgs e)
        {
            // The choice is kept only when the user asks not to be prompted again; otherwise
            // SendMailType keeps its earlier value.
            if (cbShowTip.Checked)
            {
                SettingWorker.Work.UserModel.SendMailType = true;
            }

            // Runs whether or not the box is ticked, so the stored tip flag always matches the
            // checkbox when the dialog closes.
            SaveSettingToDatabase();

            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnNormalSend_Click(object sender, EventArgs e)
        {
            if (cbShowTip.Checked)
            {
                SettingWorker.Work.UserModel.SendMailType = false;
            }

            SaveSettingToDatabase();

            // Cancel here means "send normally", not "aborted"; the close button uses Abort for
            // that.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Abort;
            Close();
        }

        private void labelSetting_Click(object sender, EventArgs e)
        {
            try
            {
                SettingWorker.Work.ShowSettingForm(true);
                // mono leaves this dialog disabled when the settings dialog ends by Hide()
                this.Enabled = true;
            }
            catch (System.Exception ex)
            {
                logger_.Debugs("btnCloudSend_Click Ex...");
                logger_.Debugs(ex);
            }
        }

        private void labelSetting_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {

                // The label stays red from mouse down until labelSetting_MouseUp sets it back to
                // the designer colour (75, 172, 198).
                labelSetting.ForeColor = System.Drawing.Color.Red;
            }
            catch (System.Exception ex)
            {
                logger_.Debugs("btnCloudSend_Click Ex...");
                logger_.Debugs(ex);
            }
        }

        private void labelSetting_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {

                labelSetting.ForeColor = System.Drawing.Color.FromArgb(75,172,198);
            }
            catch (System.Exception ex)
            {
                logger_.Debugs("btnCloudSend_Click Ex...");
                logger_.Debugs(ex);
            }
        }

        /// <summary>
        /// 保存数据到数据库
        /// </summary>
        private void SaveSettingToDatabase()
        {
            try
            {
                if (SettingWorker.Work.UserModel != null)
                {
                    // Chained assignment, so both flags get the same value: a ticked box gives
                    // false for each, meaning the prompt is not shown again.
                    SettingWorker.Work.SettingData.IsSendQuery = SettingWorker.Work.UserModel.SendMailTip = !cbShowTip.Checked;
                    // Writes the whole user model, including any SendMailType just set by the
                    // button handler.
                    DBHelper.SQLiteHelper.Instance.Updata(SettingWorker.Work.UserModel);
                }
            }
            catch (System.Exception ex)
            {
                logger_.Debugs("SaveSettingToDatabase Ex...");
                logger_.Debugs(ex);
            }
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
            this.cbShowTip = new MelbeNex.Controls.CheckBoxEx();
            this.btnNormalSend = new MelbeNex.Controls.ButtonEx();
            this.btnCloudSend = new MelbeNex.Controls.ButtonEx();
            this.labelSetting = new System.Windows.Forms.Label();
            System.Windows.Forms.PictureBox picSend = new System.Windows.Forms.PictureBox();
            System.Windows.Forms.Label labQuery = new System.Windows.Forms.Label();
            System.Windows.Forms.Label labelPrompt1 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label labelPrompt2 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label labelPrompt3 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label labelTitle = new System.Windows.Forms.Label();
            System.Windows.Forms.PictureBox pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(picSend)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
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
            picSend.Image = global::MelbeNex.Properties.Resources.SendTip;
            picSend.Location = new System.Drawing.Point(12, 70);
            picSend.Name = "picSend";
            picSend.Size = new System.Drawing.Size(101, 68);
            picSend.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            picSend.TabIndex = 26;
            picSend.TabStop = false;
            // 
            // labQuery
            // 
            labQuery.AutoSize = true;
            labQuery.BackColor = System.Drawing.Color.Transparent;
            labQuery.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            labQuery.ForeColor = System.Drawing.Color.FromArgb(25, 152, 209);
            labQuery.Location = new System.Drawing.Point(121, 61);
            labQuery.Name = "labQuery";
            labQuery.Size = new System.Drawing.Size(168, 15);
            labQuery.TabIndex = 27;
            labQuery.Text = "请选择是否使用云附件发送?";
            // 
            // labelPrompt1
            // 
            labelPrompt1.AutoSize = true;
            labelPrompt1.BackColor = System.Drawing.Color.Transparent;
            labelPrompt1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            labelPrompt1.ForeColor = System.Drawing.Color.FromArgb(25, 152, 209);
            labelPrompt1.Location = new System.Drawing.Point(121, 86);
            labelPrompt1.Name = "labelPrompt1";
            labelPrompt1.Size = new System.Drawing.Size(354, 15);
            labelPrompt1.TabIndex = 28;
            labelPrompt1.Text = "如采用,附件将被存储在网盘中,并以链接的方式发送给收件人.";
            // 
            // labelPrompt2
            // 
            labelPrompt2.AutoSize = true;
            labelPrompt2.BackColor = System.Drawing.Color.Transparent;
            labelPrompt2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            labelPrompt2.ForeColor = System.Drawing.Color.FromArgb(133, 133, 133);
            labelPrompt2.Location = new System.Drawing.Point(121, 123);
            labelPrompt2.Name = "labelPrompt2";
            labelPrompt2.Size = new System.Drawing.Size(189, 15);
            labelPrompt2.TabIndex = 29;
            labelPrompt2.Text = "了解或修改云附件设置，请进入";
            // 
            // labelPrompt3
            // 
            labelPrompt3.AutoSize = true;
            labelPrompt3.BackColor = System.Drawing.Color.Transparent;
            labelPrompt3.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            labelPrompt3.ForeColor = System.Drawing.Color.FromArgb(133, 133, 133);
            labelPrompt3.Location = new System.Drawing.Point(334, 124);
            labelPrompt3.Name = "labelPrompt3";
            labelPrompt3.Size = new System.Drawing.Size(46, 15);
            labelPrompt3.TabIndex = 30;
            labelPrompt3.Text = "页面。";
            // 
            // labelTitle
            // 
            labelTitle.AutoSize = true;
            labelTitle.BackColor = System.Drawing.Color.Transparent;
            labelTitle.Font = new System.Drawing.Font("Segoe UI", 9F);
            labelTitle.ForeColor = System.Drawing.Color.White;
            labelTitle.Location = new System.Drawing.Point(25, 8);
            labelTitle.Name = "labelTitle";
            labelTitle.Size = new System.Drawing.Size(72, 15);
            labelTitle.TabIndex = 31;
            labelTitle.Text = "云存储系统";
            // 
            // pictureBox1
            // 
            pictureBox1.BackColor = System.Drawing.Color.Transparent;
            pictureBox1.Image = global::MelbeNex.Properties.Resources.ctrl_logo_mainwnd;
            pictureBox1.Location = new System.Drawing.Point(2, 2);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(25, 25);
            pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            pictureBox1.TabIndex = 32;
            pictureBox1.TabStop = false;
            // 
            // cbShowTip
            // 
            this.cbShowTip.AutoSize = true;
            this.cbShowTip.BackColor = System.Drawing.Color.Transparent;
            this.cbShowTip.BaseColor = System.Drawing.Color.FromArgb(62, 159, 11);
            this.cbShowTip.BorderBaseColor = System.Drawing.Color.FromArgb(133, 133, 133);
            this.cbShowTip.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cbShowTip.ForeColor = System.Drawing.Color.FromArgb(133, 133, 133);
            this.cbShowTip.Location = new System.Drawing.Point(124, 155);
            this.cbShowTip.Name = "cbShowTip";
            this.cbShowTip.Size = new System.Drawing.Size(104, 19);
            this.cbShowTip.TabIndex = 1;
            this.cbShowTip.Text = "下次不再提示";
            this.cbShowTip.UseVisualStyleBackColor = false;
            // 
            // btnNormalSend
            // 
            this.btnNormalSend.BackColor = System.Drawing.Color.Transparent;
            this.btnNormalSend.BackgroundImage = global::MelbeNex.Properties.Resources.BtnBg80_24_Normal;
            this.btnNormalSend.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnNormalSend.FlatAppearance.BorderSize = 0;
            this.btnNormalSend.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnNormalSend.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnNormalSend.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnNormalSend.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnNormalSend.Location = new System.Drawing.Point(392, 181);
            this.btnNormalSend.Name = "btnNormalSend";
            this.btnNormalSend.Size = new System.Drawing.Size(80, 24);
            this.btnNormalSend.TabIndex = 3;
            this.btnNormalSend.TabStop = false;
            this.btnNormalSend.Text = "正常发送";
            this.btnNormalSend.UseVisualStyleBackColor = false;
            this.btnNormalSend.Click += new System.EventHandler(this.btnNormalSend_Click);
            // 
            // btnCloudSend
            // 
            this.btnCloudSend.BackColor = System.Drawing.Color.Transparent;
            this.btnCloudSend.BackgroundImage = global::MelbeNex.Properties.Resources.BtnBg80_24_Normal;
            this.btnCloudSend.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnCloudSend.FlatAppearance.BorderSize = 0;
            this.btnCloudSend.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnCloudSend.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnCloudSend.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCloudSend.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnCloudSend.Location = new System.Drawing.Point(290, 181);
            this.btnCloudSend.Name = "btnCloudSend";
            this.btnCloudSend.Size = new System.Drawing.Size(80, 24);
            this.btnCloudSend.TabIndex = 2;
            this.btnCloudSend.TabStop = false;
            this.btnCloudSend.Text = "云附件发送";
            this.btnCloudSend.UseVisualStyleBackColor = false;
            this.btnCloudSend.Click += new System.EventHandler(this.btnCloudSend_Click);
            // 
            // labelSetting
            // 
            this.labelSetting.AutoSize = true;
            this.labelSetting.BackColor = System.Drawing.Color.Transparent;
            this.labelSetting.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelSetting.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.labelSetting.ForeColor = System.Drawing.Color.FromArgb(75, 172, 198);
            this.labelSetting.Location = new System.Drawing.Point(305, 124);
            this.labelSetting.Name = "labelSetting";
            this.labelSetting.Size = new System.Drawing.Size(33, 15);
            this.labelSetting.TabIndex = 0;
            this.labelSetting.Text = "设置";
            this.labelSetting.Click += new System.EventHandler(this.labelSetting_Click);
            this.labelSetting.MouseDown += new System.Windows.Forms.MouseEventHandler(this.labelSetting_MouseDown);
            this.labelSetting.MouseUp += new System.Windows.Forms.MouseEventHandler(this.labelSetting_MouseUp);
            // 
            // SendMailTipForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::MelbeNex.Properties.Resources.sendtipBackground;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(516, 220);
            this.Controls.Add(pictureBox1);
            this.Controls.Add(labelTitle);
            this.Controls.Add(this.labelSetting);
            this.Controls.Add(this.btnNormalSend);
            this.Controls.Add(this.btnCloudSend);
            this.Controls.Add(this.cbShowTip);
            this.Controls.Add(labelPrompt3);
            this.Controls.Add(labelPrompt2);
            this.Controls.Add(labelPrompt1);
            this.Controls.Add(labQuery);
            this.Controls.Add(picSend);
            this.Name = "SendMailTipForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "云存储系统";
            ((System.ComponentModel.ISupportInitialize)(picSend)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
