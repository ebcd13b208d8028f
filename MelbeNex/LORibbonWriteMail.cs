/*
 * Adds a cloud-storage group to Outlook's built-in new-mail tab, letting the user attach files
 * either picked from the cloud drive or uploaded from disk. Load hides the progress button and
 * calls Reset, which creates the UploadWorker that the click handlers use. For a local pick, the
 * handler replaces the worker, computes or reuses the mail's cloud folder through SaveMailPath,
 * and wires the worker's callbacks. It then queues the chosen files and starts both the upload and
 * the progress animation. The worker reports back through UpdateProgressValue, UploadComplete,
 * UploadError and UploadCancel; each of the last three ends in StopStoryboard. A cloud pick
 * instead inserts share links into the mail's HTML body.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using CommonHelper;
using MelbeNex.Forms;
using MelbeNex.Models;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Ribbon;
using ServerHelper;
using ServerHelper.Enum;
using ServerHelper.JsonModel;

namespace MelbeNex
{
    public partial class LORibbonWriteMail : RibbonBase
    {
        internal RibbonTab tabWriteMail;
        internal RibbonGroup groupWriteMail;
        internal RibbonButton btnShowProgress;
        internal RibbonButton btnFromCloud;
        internal RibbonButton btnFromLocal;
        internal RibbonButton btnSetting;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 是否播放动画
        /// </summary>
        private bool isAnimation = false;
        /// <summary>
        /// Filled on the first read of CurMailItem and reused from then on.
        /// </summary>
        private MailItem curMailItem_ = null;
        private ILogger logger_ = null;

        /// <summary>
        /// Replaced by Reset; its callbacks and CloudPath are assigned again by each click handler
        /// before use.
        /// </summary>
        private UploadWorker workerUpload_ = null;

        //记录进度值
        private int progressValue_ = 0;

        //保存云附件的路径
        string cloudSavePath_ = null;

        public LORibbonWriteMail()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The tab uses an Office ControlId of TabNewMailMessage, so the group is added to
        /// Outlook's existing compose tab instead of a new tab.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabWriteMail = this.Factory.CreateRibbonTab();
            this.groupWriteMail = this.Factory.CreateRibbonGroup();
            this.btnShowProgress = this.Factory.CreateRibbonButton();
            this.btnFromCloud = this.Factory.CreateRibbonButton();
            this.btnFromLocal = this.Factory.CreateRibbonButton();
            this.btnSetting = this.Factory.CreateRibbonButton();
            this.tabWriteMail.SuspendLayout();
            this.groupWriteMail.SuspendLayout();
            // 
            // tabWriteMail
            // 
            this.tabWriteMail.ControlId.ControlIdType = RibbonControlIdType.Office;
            this.tabWriteMail.ControlId.OfficeId = "TabNewMailMessage";
            this.tabWriteMail.Groups.Add(this.groupWriteMail);
            this.tabWriteMail.Label = "TabNewMailMessage";
            this.tabWriteMail.Name = "tabWriteMail";
            // 
            // groupWriteMail
            // 
            this.groupWriteMail.Items.Add(this.btnShowProgress);
            this.groupWriteMail.Items.Add(this.btnFromCloud);
            this.groupWriteMail.Items.Add(this.btnFromLocal);
            this.groupWriteMail.Items.Add(this.btnSetting);
            this.groupWriteMail.Label = "云存储系统";
            this.groupWriteMail.Name = "groupWriteMail";
            // 
            // btnShowProgress
            // 
            this.btnShowProgress.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnShowProgress.Label = "显示进度";
            this.btnShowProgress.Name = "btnShowProgress";
            this.btnShowProgress.ShowImage = true;
            this.btnShowProgress.Click += new RibbonControlEventHandler(this.btnShowProgress_Click);
            // 
            // btnFromCloud
            // 
            this.btnFromCloud.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnFromCloud.Image = global::MelbeNex.Properties.Resources.NetSelect;
            this.btnFromCloud.Label = "从网盘选择...";
            this.btnFromCloud.Name = "btnFromCloud";
            this.btnFromCloud.ShowImage = true;
            this.btnFromCloud.Click += new RibbonControlEventHandler(this.btnFromCloud_Click);
            // 
            // btnFromLocal
            // 
            this.btnFromLocal.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnFromLocal.Image = global::MelbeNex.Properties.Resources.LocalSelect;
            this.btnFromLocal.Label = "从本地选择...";
            this.btnFromLocal.Name = "btnFromLocal";
            this.btnFromLocal.ShowImage = true;
            this.btnFromLocal.Click += new RibbonControlEventHandler(this.btnFromLocal_Click);
            // 
            // btnSetting
            // 
            this.btnSetting.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnSetting.Image = global::MelbeNex.Properties.Resources.SettingSelect;
            this.btnSetting.Label = "设置";
            this.btnSetting.Name = "btnSetting";
            this.btnSetting.ShowImage = true;
            this.btnSetting.Click += new RibbonControlEventHandler(this.btnSetting_Click);
            // 
            // LORibbonWriteMail
            // 
            this.Name = "LORibbonWriteMail";
            this.RibbonType = "Microsoft.Outlook.Mail.Compose";
            this.Tabs.Add(this.tabWriteMail);
            this.Load += new RibbonUIEventHandler(this.LORibbonWriteMail_Load);
            this.tabWriteMail.ResumeLayout(false);
            this.tabWriteMail.PerformLayout();
            this.groupWriteMail.ResumeLayout(false);
            this.groupWriteMail.PerformLayout();
        }

        /// <summary>
        /// Hides the local-upload button when the user's Use_local_quota is 0. Reset runs last so
        /// workerUpload_ exists before any button can be clicked.
        /// </summary>
        private void LORibbonWriteMail_Load(object sender, RibbonUIEventArgs e)
        {
            btnShowProgress.Visible = false;

            groupWriteMail.Label = Common.Cfg.SoftwareName;

            Common.CloudType = "self";//默认为本地上传

            if (SettingWorker.Work.CurrentUserInfo.Use_local_quota == 0)
            {
                btnFromLocal.Visible = false;
            }

            Reset();
        }

        private ILogger Logger
        {
            get
            {
                if (logger_ == null)
                    logger_ = LoggerManager.Instance.Create(TypeEnum.File, GetType().ToString());

                return logger_;
            }
        }

        /// <summary>
        /// 当前写信的邮件
        /// </summary>
        private MailItem CurMailItem
        {
            get
            {
                // The cast yields null when the active inspector's item is not a MailItem; a null
                // is not cached, so the next read tries again.
                if (curMailItem_ == null)
                    curMailItem_ = Globals.ThisAddIn.Application.ActiveInspector().CurrentItem as MailItem;

                return curMailItem_;
            }
        }

        private void btnShowProgress_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                workerUpload_.ShowProgressForm(true);
            }
            catch (System.Exception ex)
            {
                Logger.Debugs("btnShowProgress_Click Ex...");
                Logger.Debugs(ex);
            }
        }

        private void btnFromCloud_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                if (!SettingWorker.Work.CheckLogin())
                    return;

                CloudExplorerForm form = new CloudExplorerForm(true);
                form.Title = Common.Cfg.SelectCloudFileWindowTitle;
                form.FileType = string.Empty;
                if (form.ShowDialog() == DialogResult.OK)
                {
                    // Wires the worker the same way as a local pick, so the mail's save path and
                    // callbacks are set even though no upload starts here.
                    SaveMailPath();
                    workerUpload_.CloudPath = cloudSavePath_;

                    workerUpload_.UpdateRibbonProgress = new UploadWorker.DelegateUpdateRibbonProgress(UpdateProgressValue);
                    workerUpload_.UploadError = new UploadWorker.DelegateUploadError(UploadError);
                    workerUpload_.UploadComplete = new UploadWorker.DelegateUploadComplete(UploadComplete);
                    //设置取消回调接口
                    workerUpload_.UploadCancel = new UploadWorker.DelegateUploadCancel(UploadCancel);


                    // ShareLinkList is read only after the form reports that share info is ready.
                    form.WaitForGetShareInfoCompelete();
                    foreach (var item in form.ShareLinkList)
                    {
                        // A new mark is inserted for every link, and the mark then read back from
                        // the mail is the one passed to AddShareLink.
                        ShareMark mark = new ShareMark();
                        ShareMark.InsertMailItemShareMark(CurMailItem, mark);
                        ShareMark tagMark = ShareMark.FindShareMarkByMailItem(CurMailItem);

                        // A link already in the body is not added twice, but the share index below
                        // still advances for it.
                        if (!CurMailItem.HTMLBody.Contains(item))
                            CurMailItem.HTMLBody = HtmlHelper.AddShareLink(CurMailItem.HTMLBody, tagMark, item,
                                string.Empty, true, workerUpload_.GetShareIndex(), null);

                        workerUpload_.ShareIndexIncrement();
                    }
                }
                form.Dispose();
            }
            catch (System.Exception ex)
            {
                Logger.Debugs("btnFromCloud_Click Ex...");
                Logger.Debugs(ex);
            }
        }

        //点击本地选择附件
        private void btnFromLocal_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                Common.CloudType = "self";
                // Returns before Reset so a running upload keeps its worker and callbacks.
                if (workerUpload_.IsWorking())

                    return;

                // Every new local pick gets a fresh worker; SaveMailPath below still reuses the
                // folder already recorded for this mail.
                Reset();

                if (!SettingWorker.Work.CheckLogin())
                    return;


                SaveMailPath();
                workerUpload_.CloudPath = cloudSavePath_;


                workerUpload_.UpdateRibbonProgress = new UploadWorker.DelegateUpdateRibbonProgress(UpdateProgressValue);
                workerUpload_.UploadError = new UploadWorker.DelegateUploadError(UploadError);
                workerUpload_.UploadComplete = new UploadWorker.DelegateUploadComplete(UploadComplete);
                //设置取消回调接口
                workerUpload_.UploadCancel = new UploadWorker.DelegateUploadCancel(UploadCancel);

                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Multiselect = true;
                fileDialog.Title = "打开文件";
                fileDialog.Filter = @"所有文件|*.*";
                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    // A pick of more than 30 files is rejected as a whole and nothing is queued.
                    if (fileDialog.FileNames.Count() > 30)
                    {
                        System.Windows.Forms.MessageBox.Show("单次选择附件不能超过30个！"
                        , "提示", MessageBoxButtons.OK);
                        return;
                    }


                    workerUpload_.ShowProgressForm(true);
                    workerUpload_.AddItem(fileDialog.FileNames, CurMailItem);

                    // The animation and the upload start only when AddItem left new items to send.
                    if (workerUpload_.GetNewItemCount() > 0)
                    {
                        StartStoryboard();
                        workerUpload_.Start();
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.Debugs("btnFromLocal_Click Ex...");
                Logger.Debugs(ex);
            }
        }

        private void btnSetting_Click(object sender, RibbonControlEventArgs e)
        {
            SettingWorker.Work.ShowSettingForm(true);
        }

        /// <summary>
        /// Only the progress button is affected; the other buttons keep their state.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            btnShowProgress.Enabled = enabled;
        }

        /// <summary>
        /// 保存云附件将要保存的路径
        /// </summary>
        private void SaveMailPath()
        {
            try
            {
                string mailSubject = CurMailItem.Subject;
                // One MailSavePath per mail item, so every upload from the same mail goes to the
                // same cloud folder.
                MailSavePath mailSavePath = MailSavePathManager.Instance.FindMailSavePathByMailItemObj(CurMailItem);

                if (mailSavePath == null)
                {
                    string path = string.Empty;
                    if (string.IsNullOrWhiteSpace(mailSubject))
                    {
                        // Folder name is root + "/" + the current time in the culture's "F"
                        // pattern with ':' turned into '-', then a fixed label, then the first 6
                        // characters of a new GUID.
                        path = LDServerApi.Inst.CloudRootPath + "/" + string.Format("{0:F}", DateTime.Now).Replace(":", "-") + "_大附件列表_" +
                            System.Guid.NewGuid().ToString().Remove(6);
                    }
                    else
                    {
                        // Subjects longer than 10 characters are cut to their first 10, e.g. an
                        // 18-character subject keeps characters 0 to 9 before ExChar is applied.
                        int num = 10;
                        if (mailSubject.ToCharArray().Count() <= num)
                            path =
                               LDServerApi.Inst.CloudRootPath + "/" +
                                string.Format("{0:F}", DateTime.Now).Replace(":", "-") + "_" + Common.ExChar(mailSubject) + "_" + System.Guid.NewGuid().ToString().Remove(6);
                        else
                            path =
                                LDServerApi.Inst.CloudRootPath + "/" + string.Format("{0:F}", DateTime.Now).Replace(":", "-") + "_" + Common.ExChar(mailSubject.Remove(num, mailSubject.ToCharArray().Count() - num)) +
                                    "_" + System.Guid.NewGuid().ToString().Remove(6);
                    }

                    mailSavePath = new MailSavePath();
                    mailSavePath.MailItemObj = CurMailItem;
                    mailSavePath.SaveToSkyPath = path;

                    // The cancel action reads workerUpload_ when it runs, so it reaches the worker
                    // that Reset made last.
                    mailSavePath.CancleTask = new System.Action(() => workerUpload_.Cancel());

                    MailSavePathManager.Instance.AddMailSavePath(mailSavePath);

                    cloudSavePath_ = path;
                }
                else
                {
                    cloudSavePath_ = mailSavePath.SaveToSkyPath;

                    // An existing entry without a cancel action gets one, so cancelling from the
                    // manager reaches the current worker.
                    if (mailSavePath.CancleTask == null)
                        mailSavePath.CancleTask = new System.Action(() => workerUpload_.Cancel());
                }
            }
            catch (System.Exception ex)
            {
                Logger.Debugs("SaveMailPath Ex...");
                Logger.Debugs(ex);
            }
        }

        /// <summary>
        /// 设置ribbon的图片
        /// </summary>
        /// <param name="path"></param>
        private void SetImageMap(string path)
        {
            try
            {
                Bitmap bmp = new Bitmap(path);
                Image old = this.btnShowProgress.Image;
                this.btnShowProgress.Image = bmp;
                // The frame before keeps its file open until it is disposed.
                if (old != null)
                    old.Dispose();
            }
            catch (System.Exception ex)
            {
                Logger.Debugs("SetImageMap Ex...");
                Logger.Debugs(ex.ToString());
            }
        }

        /// <summary>
        /// Does not cancel the previous worker; it only replaces the reference.
        /// </summary>
        private void Reset()
        {
            try
            {
                workerUpload_ = new UploadWorker(false);
            }
            catch (System.Exception ex)
            {
                Logger.Debugs("Reset Ex...");
                Logger.Debugs(ex);
            }
        }

        #region Upload
        //取消上传的回调
        private void UploadCancel()
        {
            try
            {
                StopStoryboard();
            }
            catch (System.Exception ex)
            {
                Logger.Debugs("UploadCancel Ex...");
                Logger.Debugs(ex.ToString());
            }
        }

        private void UploadError(UploadErrorInfo uei)
        {
            try
            {
                // A FileTooLarge error with an empty response shows no message; any other code
                // shows the generic retry text.
                if (uei.Code == ErrorCode.FileTooLarge)
                {
                    if (!string.IsNullOrWhiteSpace(uei.Response))
                    {
                        JavaScriptSerializer sz = new JavaScriptSerializer();
                        // The response is parsed as JSON, and its Message field is shown to the
                        // user.
                        ServerHelper.Structs.ErrorInfo base_resp = sz.Deserialize<ServerHelper.Structs.ErrorInfo>(uei.Response);
                        System.Windows.Forms.MessageBox.Show(
                            base_resp.Message,
                            "提示");
                    }
                }

                else
                    System.Windows.Forms.MessageBox.Show("传输数据异常,请重试!", "提示");

                // After any error, the progress form is hidden, the worker is cancelled and the
                // animation is stopped, in that order.
                workerUpload_.ShowProgressForm(false);
                workerUpload_.Cancel();
                StopStoryboard();
            }
            catch (System.Exception ex)
            {

                Logger.Debugs("UploadError Ex...");
                Logger.Debugs(ex.ToString());
            }
        }

        private void UploadComplete()
        {
            StopStoryboard();
        }

        private void UpdateProgressValue(int value)
        {
            try
            {
                // Progress only moves forward: after 37 is accepted, a later 30 is ignored.
                // progressValue_ is reset to 0 only by StartStoryboard.
                if (value < progressValue_)
                    return;

                if (value < 0)
                    value = 0;

                else if (value > 100)
                    value = 100;

                progressValue_ = value;

                // Each value maps to a frame file, e.g. 37 loads <base>\Assets\loading\37.png; a
                // missing file is logged by SetImageMap and the previous frame stays.
                string path = Path.Combine(
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets"), "loading");
                path = Path.Combine(path, value.ToString() + ".png");
                SetImageMap(path);
            }
            catch (System.Exception ex)
            {
                Logger.Debugs("UpdateProgressValue ex:" + ex.Message);
            }
        }
        #endregion

        #region Storyboard
        public void StartStoryboard()
        {
            try
            {
                // A second start while an animation is running is ignored, so progress is not
                // reset mid-upload.
                if (isAnimation)
                    return;

                btnShowProgress.Visible = true;

                isAnimation = true;
                progressValue_ = 0;

                MailSavePath mailSavePath = MailSavePathManager.Instance.FindMailSavePathByMailItemObj(CurMailItem);

                // Marks the mail's upload as unfinished until StopStoryboard sets it back to true.
                if (mailSavePath != null)
                    mailSavePath.UploadComplete = false;

                string path = Path.Combine(
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets"), "loading");
                path = Path.Combine(path, "0.png");
                SetImageMap(path);
            }
            catch (System.Exception ex)
            {
                Logger.Debugs("StartStoryboard ex:" + ex.Message);
            }
        }

        /// <summary>
        /// Called from completion, error and cancel alike, so the mail's UploadComplete flag
        /// becomes true in all three cases.
        /// </summary>
        public void StopStoryboard()
        {
            try
            {
                isAnimation = false;

                if (CurMailItem != null)
                {
                    MailSavePath mailSavePath = MailSavePathManager.Instance.FindMailSavePathByMailItemObj(CurMailItem);

                    if (mailSavePath != null)
                        mailSavePath.UploadComplete = true;
                }
                // The button is hidden before the final 100.png frame is loaded, so that frame is
                // what shows when the button next appears.
                btnShowProgress.Visible = false;

                string path = Path.Combine(
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets"), "loading");
                path = Path.Combine(path, "100.png");
                SetImageMap(path);
            }
            catch (System.Exception ex)
            {
                Logger.Debugs("StartStoryboard ex:" + ex.Message);
            }
        }
        #endregion
    }
}
