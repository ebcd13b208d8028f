/*
 * Runs the add-in's attachment handling inside Outlook. At startup it hooks ItemSend; once a login
 * calls StartAutoUploadAttachment, each inspector holding a mail gets an AttachmentAdd handler
 * that uploads matching attachments at once. At send, matching attachments are either left to
 * Outlook or, for a cloud send, the send is cancelled, missing uploads are started and the mail is
 * held in pendingSends_. Each upload's completion calls SendAfterUpload, which removes the
 * attachments and their temp copies and sends only when all of the mail's items are Uploaded. A
 * failure or cancel drops the hold and leaves the mail unsent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using CommonHelper;
using DBHelper.Model;
using MelbeNex.Forms;
using MelbeNex.Models;
using ServerHelper;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace MelbeNex
{
    public partial class ThisAddIn
    {
        /// <summary>
        /// 是否允许登录官网, set by ServerMgr.CheckCanOpenWeb
        /// </summary>
        public bool isCanOpenWeb = false;

        private ILogger logger_ = null;

        /// <summary>
        /// 是否自动上传附件
        /// </summary>
        private bool isAutoUpload_ = false;

        /// <summary>
        /// Keeps each mail's delegate, because the handler is an anonymous delegate and only that
        /// same instance can be unhooked; it also stops a mail from being hooked twice.
        /// </summary>
        private Dictionary<Outlook.MailItem, Outlook.ItemEvents_10_AttachmentAddEventHandler> attachmentAddHandlers_ =
            new Dictionary<Outlook.MailItem, Outlook.ItemEvents_10_AttachmentAddEventHandler>();

        /// <summary>
        /// Workers started by automatic upload, kept so StopAutoUploadAttachment can cancel those
        /// still running.
        /// </summary>
        private List<UploadWorker> autoWorkers_ = new List<UploadWorker>();

        /// <summary>
        /// Mails held back at send until the uploads of their cloud attachments end.
        /// </summary>
        private Dictionary<Outlook.MailItem, List<EvritraAttachmentItem>> pendingSends_ =
            new Dictionary<Outlook.MailItem, List<EvritraAttachmentItem>>();

        /// <summary>
        /// Outlook的版本, from the major number of Application.Version
        /// </summary>
        public OutlookEnum OutlookVersion
        {
            get
            {
                int major = 0;
                // Takes the number before the first dot, e.g. 16 from a version starting "16."; a
                // non-numeric part leaves 0.
                int.TryParse(Application.Version.Split('.')[0], out major);
                return (OutlookEnum)major;
            }
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            logger_ = LoggerManager.Instance.Create(TypeEnum.Plugins, GetType().ToString());
            logger_.Debugs("ThisAddIn_Startup, Outlook " + Application.Version);

            Common.OutLookVersion = Application.Version;
            // ItemSend is hooked for the whole session, whereas attachment hooks wait for
            // StartAutoUploadAttachment.
            Application.ItemSend += new Outlook.ApplicationEvents_11_ItemSendEventHandler(Application_ItemSend);

            SettingWorker.Work.Init();
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            StopAutoUploadAttachment();
        }

        private void InternalStartup()
        {
            this.Startup += new EventHandler(ThisAddIn_Startup);
            this.Shutdown += new EventHandler(ThisAddIn_Shutdown);
        }

        #region 自动上传附件

        public void StartAutoUploadAttachment()
        {
            // Repeated calls do nothing while already started, so handlers are not added twice.
            if (isAutoUpload_)
                return;

            isAutoUpload_ = true;
            // Later inspectors come through the event, and the loop hooks mails that were already
            // open before this call.
            Application.Inspectors.NewInspector += new Outlook.InspectorsEvents_NewInspectorEventHandler(Inspectors_NewInspector);
            foreach (Outlook.Inspector inspector in Application.Inspectors)
                Inspectors_NewInspector(inspector);
        }

        public void StopAutoUploadAttachment()
        {
            if (!isAutoUpload_)
                return;

            isAutoUpload_ = false;
            // A new delegate for the same method and target compares equal, so this removes the
            // one added in StartAutoUploadAttachment.
            Application.Inspectors.NewInspector -= new Outlook.InspectorsEvents_NewInspectorEventHandler(Inspectors_NewInspector);
            foreach (KeyValuePair<Outlook.MailItem, Outlook.ItemEvents_10_AttachmentAddEventHandler> pair in attachmentAddHandlers_)
                pair.Key.AttachmentAdd -= pair.Value;
            attachmentAddHandlers_.Clear();

            // Uploads still running stop; their attachments go up again at send.
            foreach (UploadWorker worker in autoWorkers_)
            {
                if (worker.IsWorking())
                    worker.Cancel();
            }
            autoWorkers_.Clear();
        }

        private void Inspectors_NewInspector(Outlook.Inspector inspector)
        {
            Outlook.MailItem mailItem = inspector.CurrentItem as Outlook.MailItem;
            // Non-mail items are ignored, and a mail object already in the map is not hooked
            // again.
            if (mailItem == null || attachmentAddHandlers_.ContainsKey(mailItem))
                return;

            // AttachmentAdd passes only the attachment, so the closure captures mailItem to know
            // which mail it belongs to.
            Outlook.ItemEvents_10_AttachmentAddEventHandler handler = delegate(Outlook.Attachment attachment)
            {
                MailItem_AttachmentAdd(mailItem, attachment);
            };
            mailItem.AttachmentAdd += handler;
            attachmentAddHandlers_.Add(mailItem, handler);
        }

        private void MailItem_AttachmentAdd(Outlook.MailItem mailItem, Outlook.Attachment attachment)
        {
            try
            {
                UserModel um = SettingWorker.Work.UserModel;
                // Nothing happens unless the cloud-attachment option and automatic transfer are
                // both on, the attachment passes the type and size filters, and a user is logged
                // in.
                if (!um.AttachmentType || !um.AutoTransfer || !IsCloudAttachment(attachment) || !SettingWorker.Work.IsLogin)
                    return;

                // Each added attachment gets its own one-item upload without a progress form; the
                // worker is kept so it can be cancelled on stop.
                List<EvritraAttachmentItem> items = new List<EvritraAttachmentItem>();
                items.Add(AddAttachmentItem(mailItem, attachment));
                autoWorkers_.Add(StartUpload(mailItem, items, false));
            }
            catch (Exception ex)
            {
                logger_.Debugs("MailItem_AttachmentAdd Ex...");
                logger_.Debugs(ex);
            }
        }

        #endregion

        #region 发送邮件

        private void Application_ItemSend(object Item, ref bool Cancel)
        {
            try
            {
                Outlook.MailItem mailItem = Item as Outlook.MailItem;
                if (mailItem == null)
                    return;

                // A mail already waiting for its uploads is sent when they end.
                lock (pendingSends_)
                {
                    if (pendingSends_.ContainsKey(mailItem))
                    {
                        Cancel = true;
                        return;
                    }
                }

                UserModel um = SettingWorker.Work.UserModel;
                // Without a user model, with cloud attachments off, or with no attachments,
                // Outlook sends normally.
                if (um == null || !um.AttachmentType || mailItem.Attachments.Count == 0)
                    return;

                List<Outlook.Attachment> attachments = new List<Outlook.Attachment>();
                foreach (Outlook.Attachment attachment in mailItem.Attachments)
                {
                    if (IsCloudAttachment(attachment))
                        attachments.Add(attachment);
                }
                // The mail also goes normally if no attachment passes the filters or nobody is
                // logged in.
                if (attachments.Count == 0 || !SettingWorker.Work.IsLogin)
                    return;

                // With the prompt off, the stored choice decides.
                bool bCloudSend = um.SendMailType;
                // With the prompt on, the dialog's answer replaces the stored choice for this send
                // only.
                if (um.SendMailTip)
                {
                    DialogResult result;
                    using (SendMailTipForm form = new SendMailTipForm())
                        result = form.ShowDialog();

                    // OK: 云附件发送, Cancel: 正常发送, Abort: the dialog was closed.
                    if (result == DialogResult.Abort)
                    {
                        Cancel = true;
                        return;
                    }
                    bCloudSend = result == DialogResult.OK;
                }
                if (!bCloudSend)
                    return;

                // Outlook's send is stopped; SendByCloud holds the mail and sends it itself once
                // its uploads end.
                Cancel = true;
                SendByCloud(mailItem, attachments);
            }
            catch (Exception ex)
            {
                logger_.Debugs("Application_ItemSend Ex...");
                logger_.Debugs(ex);
            }
        }

        private bool IsCloudAttachment(Outlook.Attachment attachment)
        {
            // Both filters come from the user's settings in SettingWorker: one checks the display
            // name, the other the size.
            return SettingWorker.Work.IsFileTypeFilterOk(attachment.DisplayName) &&
                SettingWorker.Work.IsSizeFilterOk(attachment.Size);
        }

        /// <summary>
        /// Uploads the attachments not uploaded yet; the mail goes once all of them are up.
        /// </summary>
        private void SendByCloud(Outlook.MailItem mailItem, List<Outlook.Attachment> attachments)
        {
            List<EvritraAttachmentItem> items = new List<EvritraAttachmentItem>();
            List<EvritraAttachmentItem> newItems = new List<EvritraAttachmentItem>();
            foreach (Outlook.Attachment attachment in attachments)
            {
                // An attachment uploaded (or uploading) since it was added keeps its link.
                EvritraAttachmentItem item = EvritraAttachments.Instance.FindAttachmentItem(mailItem.GetHashCode(), attachment);
                if (item != null && item.UploadState == UploadStates.Failed)
                {
                    EvritraAttachments.Instance.RemoveEvritraAttachmentItem(item);
                    item = null;
                }
                if (item == null)
                {
                    item = AddAttachmentItem(mailItem, attachment);
                    newItems.Add(item);
                }
                items.Add(item);
            }

            // The hold is registered before any upload starts, so every completion callback finds
            // it, including those of automatic uploads still running; SendAfterUpload sends only
            // when the last item is Uploaded.
            lock (pendingSends_)
                pendingSends_[mailItem] = items;

            if (newItems.Count > 0)
                StartUpload(mailItem, newItems, true);
            else
                SendAfterUpload(mailItem);
        }

        /// <summary>
        /// Saves the attachment to a temp folder for upload and lists it in EvritraAttachments.
        /// </summary>
        private EvritraAttachmentItem AddAttachmentItem(Outlook.MailItem mailItem, Outlook.Attachment attachment)
        {
            // A fresh GUID folder per attachment keeps the original file name, and two attachments
            // with the same name do not overwrite each other.
            string folder = Path.Combine(Path.Combine(Path.GetTempPath(), "MelbeNex"), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, attachment.FileName);
            attachment.SaveAsFile(path);

            EvritraAttachmentItem item = new EvritraAttachmentItem();
            // MailId is the mail object's hash code, the same key SendByCloud and SendAfterUpload
            // use to find and clear these items.
            item.MailId = mailItem.GetHashCode();
            item.MailItem = mailItem;
            item.OutlookAttachment = attachment;
            item.AttachmentDisplayName = attachment.DisplayName;
            item.AttachmentLength = attachment.Size;
            item.AttachmentPosition = attachment.Index;
            item.AttachmentCacheSafePath = path;
            // The link's valid time is derived from the user's ValidTimeInt setting.
            item.ValidDateTime = Common.ToValidDateTime(SettingWorker.Work.UserModel.ValidTimeInt);
            EvritraAttachments.Instance.AddEvritraAttachmentItem(item);
            return item;
        }

        private UploadWorker StartUpload(Outlook.MailItem mailItem, List<EvritraAttachmentItem> items, bool bShowProgress)
        {
            UploadWorker worker = new UploadWorker(true);
            worker.CloudPath = GetCloudPath(mailItem);
            // On completion all items of this worker are marked Uploaded together, then the mail
            // is sent if it is held and nothing else is pending.
            worker.UploadComplete = delegate
            {
                SetUploadState(items, UploadStates.Uploaded);
                SendAfterUpload(mailItem);
            };
            worker.UploadCancel = delegate
            {
                UploadFailed(mailItem, items);
            };
            // An error marks the items failed and drops the hold, then hides the progress form,
            // stops the worker and tells the user.
            worker.UploadError = delegate(UploadErrorInfo uei)
            {
                logger_.Debugs("upload error: " + uei.Code + " " + uei.Response);
                UploadFailed(mailItem, items);
                worker.ShowProgressForm(false);
                worker.Cancel();
                MessageBox.Show(MsgString.DataTransferException, MsgString.Title);
            };

            List<string> files = new List<string>();
            foreach (EvritraAttachmentItem item in items)
                files.Add(item.AttachmentCacheSafePath);

            if (bShowProgress)
                worker.ShowProgressForm(true);
            worker.AddItem(files.ToArray(), mailItem);
            // States are set before Start so they are in place before any callback of the worker
            // can run.
            SetUploadState(items, UploadStates.Uploading);
            worker.Start();
            return worker;
        }

        private void SetUploadState(List<EvritraAttachmentItem> items, UploadStates state)
        {
            foreach (EvritraAttachmentItem item in items)
                item.UploadState = state;
        }

        /// <summary>
        /// The mail stays unsent; its attachments go up again at the next send.
        /// </summary>
        private void UploadFailed(Outlook.MailItem mailItem, List<EvritraAttachmentItem> items)
        {
            // Dropping the hold leaves the mail unsent; at the next send SendByCloud discards the
            // Failed items and uploads them anew.
            SetUploadState(items, UploadStates.Failed);
            lock (pendingSends_)
                pendingSends_.Remove(mailItem);
        }

        /// <summary>
        /// Once every cloud attachment of a held mail is up (its link in the body), the
        /// attachments are removed and the mail is sent.
        /// </summary>
        private void SendAfterUpload(Outlook.MailItem mailItem)
        {
            try
            {
                List<EvritraAttachmentItem> items;
                lock (pendingSends_)
                {
                    // Returns without sending if the mail is not held or any item is not yet
                    // Uploaded; the last worker to complete finds them all done.
                    if (!pendingSends_.TryGetValue(mailItem, out items))
                        return;
                    foreach (EvritraAttachmentItem item in items)
                    {
                        if (item.UploadState != UploadStates.Uploaded)
                            return;
                    }
                    // The entry goes before Send, since Send raises ItemSend again and a held mail
                    // would be cancelled there.
                    pendingSends_.Remove(mailItem);
                }

                // The cloud attachments leave the mail and their temp copies are deleted before
                // sending, so only the remaining attachments go with it.
                foreach (EvritraAttachmentItem item in items)
                {
                    ((Outlook.Attachment)item.OutlookAttachment).Delete();
                    File.Delete(item.AttachmentCacheSafePath);
                }
                EvritraAttachments.Instance.ClearEvritraAttachmentItem(mailItem.GetHashCode());

                mailItem.Send();
            }
            catch (Exception ex)
            {
                logger_.Debugs("SendAfterUpload Ex...");
                logger_.Debugs(ex);
            }
        }

        /// <summary>
        /// 云附件在网盘上的保存路径, one folder per mail (shared with the compose ribbon)
        /// </summary>
        private string GetCloudPath(Outlook.MailItem mailItem)
        {
            // One folder per mail object, created on the first upload and reused by every later
            // upload of the same mail.
            MailSavePath mailSavePath = MailSavePathManager.Instance.FindMailSavePathByMailItemObj(mailItem);
            if (mailSavePath == null)
            {
                mailSavePath = new MailSavePath();
                mailSavePath.MailItemObj = mailItem;
                // The name is the current culture's full date and time with colons turned into
                // hyphens, then a fixed label, then the first six characters of a new GUID, so two
                // mails in the same second still get different folders.
                mailSavePath.SaveToSkyPath = LDServerApi.Inst.CloudRootPath + "/" + string.Format("{0:F}", DateTime.Now).Replace(":", "-") +
                    "_大附件列表_" + Guid.NewGuid().ToString().Remove(6);
                MailSavePathManager.Instance.AddMailSavePath(mailSavePath);
            }
            return mailSavePath.SaveToSkyPath;
        }

        #endregion
    }
}
