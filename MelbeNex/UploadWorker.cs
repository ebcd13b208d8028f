/*
 * Uploads local files into a mail's cloud attachment folder on one background thread, then writes
 * a share link for each finished file into the mail's HTML body. AddItem queues files in items_
 * and fills the progress form. Start captures the calling thread's SynchronizationContext and runs
 * Work. Each round, Work starts new items through StartItem, polls every unfinished task through
 * UpdateItem, reports overall progress and sleeps PollInterval. The UI thread and the worker share
 * items_ and touch it only under lock(items_); the worker iterates a copy. CloudPath has to be set
 * before Start, since Work creates that folder and builds every upload and share path from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web.Script.Serialization;
using CommonHelper;
using MelbeNex.Forms;
using MelbeNex.Models;
using Microsoft.Office.Interop.Outlook;
using ServerHelper.Enum;
using ServerHelper.Structs;

namespace MelbeNex
{
    /// <summary>
    /// 把本地文件上传到邮件的云附件目录，显示进度，并把每个文件的分享链接写入邮件正文
    /// </summary>
    public class UploadWorker
    {
        /// <summary>
        /// The progress, error and completion callbacks are raised through OnStartThread, so they
        /// run on the thread that called Start when that thread had a SynchronizationContext. The
        /// cancel callback is called directly from Cancel.
        /// </summary>
        public delegate void DelegateUpdateRibbonProgress(int value);
        public delegate void DelegateUploadError(UploadErrorInfo uei);
        public delegate void DelegateUploadComplete();
        public delegate void DelegateUploadCancel();

        //轮询任务状态的间隔(毫秒)
        private const int PollInterval = 500;

        /// <summary>
        /// 一个待上传的文件
        /// </summary>
        private class UploadItem
        {
            /// <summary>
            /// The full local path is the key for duplicate checks and per-file cancel; FileName,
            /// the last part of the path, names the cloud file and the form row.
            /// </summary>
            public string LocalPath;
            public string FileName;
            public long Size;
            /// <summary>
            /// Null until StartItem hands the file to the engine. Work starts every item whose
            /// TaskId is still null, and Cancel asks the engine to cancel only items that have one.
            /// </summary>
            public string TaskId;
            public long CompleteBytes;
            /// <summary>
            /// Set once the engine reports the task finished. Done items are never removed from
            /// items_ here, so they keep counting at full size in progress and in the form's done
            /// count.
            /// </summary>
            public bool Done;
        }

        private ILogger logger_ = null;
        private List<UploadItem> items_ = new List<UploadItem>();
        /// <summary>
        /// Reset by each AddItem, so GetNewItemCount reports only that call's additions.
        /// </summary>
        private int newItemCount_ = 0;
        private bool closeFormOnComplete_ = false;
        /// <summary>
        /// Written by Cancel on the UI thread and read by the worker between steps.
        /// </summary>
        private volatile bool isCancel_ = false;
        private Thread thread_ = null;

        /// <summary>
        /// The thread that started the upload (the UI thread): the ribbon's callbacks run there,
        /// since they show message boxes and set ribbon images.
        /// </summary>
        private SynchronizationContext context_ = null;
        /// <summary>
        /// Replaced by every AddItem, so share links go into the mail given most recently; a form
        /// that already exists keeps the MailItemObj it was created with.
        /// </summary>
        private MailItem mailItem_ = null;
        private UploadProgressForm progressForm_ = null;

        /// <param name="bCloseFormOnComplete">全部上传完成后是否隐藏进度窗口</param>
        public UploadWorker(bool bCloseFormOnComplete)
        {
            closeFormOnComplete_ = bCloseFormOnComplete;
            logger_ = LoggerManager.Instance.Create(TypeEnum.File, GetType().ToString());
        }

        /// <summary>
        /// 文件上传到的网盘目录
        /// </summary>
        public string CloudPath { get; set; }

        public DelegateUpdateRibbonProgress UpdateRibbonProgress { get; set; }
        public DelegateUploadError UploadError { get; set; }
        public DelegateUploadComplete UploadComplete { get; set; }
        public DelegateUploadCancel UploadCancel { get; set; }

        /// <summary>
        /// 显示或隐藏进度窗口，窗口被关闭后再显示时重新创建
        /// </summary>
        public void ShowProgressForm(bool bShow)
        {
            if (bShow)
            {
                // Goes through ProgressForm, which builds a new form when the last one was closed.
                ProgressForm.ShowForm();
            }
            else if (ExistingForm != null)
            {
                // Work calls this from the worker thread when closeFormOnComplete_ is set, so in
                // that case the hide is marshalled to the form's thread with Invoke.
                if (progressForm_.InvokeRequired)
                    progressForm_.Invoke(new System.Action(progressForm_.Hide));
                else
                    progressForm_.Hide();
            }
        }

        /// <summary>
        /// 加入要上传的文件，已在队列中的文件不再加入
        /// </summary>
        public void AddItem(string[] fileNames, MailItem mailItem)
        {
            // Set before ProgressForm is read, so a form created here gets this mail item.
            mailItem_ = mailItem;
            newItemCount_ = 0;
            UploadProgressForm form = ProgressForm;
            lock (items_)
            {
                foreach (string fileName in fileNames)
                {
                    // Skips missing files and files already waiting or uploading. Because each
                    // added item is not done, the same path given twice in one call is also
                    // caught. A file whose earlier upload finished can be queued again.
                    if (!File.Exists(fileName) || items_.Any(item => !item.Done && item.LocalPath == fileName))
                        continue;

                    UploadItem newItem = new UploadItem();
                    newItem.LocalPath = fileName;
                    newItem.FileName = Path.GetFileName(fileName);
                    // The size is read once here; UploadAuth is asked for this many bytes and
                    // progress divides by it.
                    newItem.Size = new FileInfo(fileName).Length;
                    items_.Add(newItem);
                    newItemCount_++;
                    form.AddItem(newItem.FileName, string.Empty, "0", newItem.LocalPath, Common.ToSizeString(newItem.Size));
                }
                // Totals cover the whole list, finished items included: three items of which one
                // is done give Init(3, 1).
                form.Init(items_.Count, items_.Count(item => item.Done));
            }
        }

        /// <summary>
        /// 上一次AddItem新加入的文件数
        /// </summary>
        public int GetNewItemCount()
        {
            return newItemCount_;
        }

        /// <summary>
        /// 在后台线程开始上传
        /// </summary>
        public void Start()
        {
            // While a run is alive no second run starts. The running loop still picks up files
            // added meanwhile, since it copies items_ afresh each round.
            if (IsWorking())
                return;

            isCancel_ = false;
            // This is null on a thread without a context; OnStartThread then runs callbacks inline
            // on the worker.
            context_ = SynchronizationContext.Current;
            thread_ = new Thread(Work);
            thread_.IsBackground = true;
            thread_.Start();
        }

        public bool IsWorking()
        {
            return thread_ != null && thread_.IsAlive;
        }

        /// <summary>
        /// 取消全部未完成的任务
        /// </summary>
        public void Cancel()
        {
            // Set first so the worker stops at its next check and ReportError drops errors from
            // the tasks being cancelled.
            isCancel_ = true;
            lock (items_)
            {
                // Items without a TaskId never reached the engine, so they are only removed from
                // the list.
                foreach (UploadItem item in items_.Where(item => !item.Done && item.TaskId != null))
                    ServerMgr.Mgr.CancelTask(item.TaskId);
                items_.RemoveAll(item => !item.Done);
            }
            if (ExistingForm != null)
            {
                ExistingForm.ClearItem();
                ShowProgressForm(false);
            }
            // Runs at once on the caller's thread; Cancel does not wait for the worker thread to
            // end.
            if (UploadCancel != null)
                UploadCancel();
        }

        /// <summary>
        /// 分享链接的序号按邮件（其云附件目录CloudPath）连续编号，不随UploadWorker重新开始
        /// </summary>
        public int GetShareIndex()
        {
            return MailSavePathManager.Instance.FindMailSavePathBySaveToSkyPath(CloudPath).ShareIndex;
        }

        public void ShareIndexIncrement()
        {
            MailSavePathManager.Instance.FindMailSavePathBySaveToSkyPath(CloudPath).ShareIndex++;
        }

        /// <summary>
        /// 未被关闭的进度窗口，没有时为null；后台线程只用它，不新建窗口
        /// </summary>
        private UploadProgressForm ExistingForm
        {
            // A form the user closed is disposed, so this gives null rather than a dead form.
            get { return progressForm_ != null && !progressForm_.IsDisposed ? progressForm_ : null; }
        }

        private UploadProgressForm ProgressForm
        {
            get
            {
                // A missing or closed form is rebuilt. Its cancel actions are wired back to Cancel
                // and CancelTaskByName, and it is refilled with the unfinished items and the
                // overall counts, so reopening it shows the current queue.
                if (ExistingForm == null)
                {
                    progressForm_ = new UploadProgressForm();
                    progressForm_.MailItemObj = mailItem_;
                    progressForm_.CancelTask = new UploadProgressForm.DelegateCancelTask(Cancel);
                    progressForm_.CancelTaskByNames = new UploadProgressForm.DelegateCancelTaskByNames(CancelTaskByName);
                    lock (items_)
                    {
                        foreach (UploadItem item in items_.Where(item => !item.Done))
                            progressForm_.AddItem(item.FileName, string.Empty, "0", item.LocalPath, Common.ToSizeString(item.Size));
                        progressForm_.Init(items_.Count, items_.Count(item => item.Done));
                    }
                }
                return progressForm_;
            }
        }

        /// <summary>
        /// 进度窗口中取消一个文件
        /// </summary>
        private void CancelTaskByName(string strLocalPath)
        {
            lock (items_)
            {
                UploadItem item = items_.Find(one => !one.Done && one.LocalPath == strLocalPath);
                if (item == null)
                    return;
                if (item.TaskId != null)
                    ServerMgr.Mgr.CancelTask(item.TaskId);
                // A removed item drops out of the next round's copy and out of the all-done check.
                items_.Remove(item);
            }
        }

        private void Work()
        {
            try
            {
                // The result is not checked, so a non-success answer does not stop the run; an
                // exception ends it in the catch below.
                ServerMgr.Mgr.CreateFolder(CloudPath, string.Empty, string.Empty, string.Empty, Common.CloudType, Common.nsid, Common.pid);
                while (!isCancel_)
                {
                    List<UploadItem> items;
                    lock (items_)
                    {
                        // Copied under the lock so the UI thread can change the list while the
                        // worker talks to the server. The copy holds the same UploadItem objects,
                        // so TaskId, CompleteBytes and Done written through it stay visible in
                        // items_.
                        items = items_.ToList();
                    }

                    foreach (UploadItem item in items.Where(one => one.TaskId == null))
                    {
                        // The first file refused by UploadAuth ends the whole run after
                        // ReportError; later files keep a null TaskId and UploadComplete is not
                        // raised.
                        if (!StartItem(item))
                            return;
                    }

                    ServerMgr.Mgr.GetTaskChanged();
                    foreach (UploadItem item in items.Where(one => !one.Done))
                    {
                        if (isCancel_)
                            return;
                        // A failed task also ends the run; tasks already started are not cancelled
                        // here.
                        if (!UpdateItem(item))
                            return;
                    }

                    long size = items.Sum(item => item.Size);
                    // Overall percent over this round's copy, with finished files at full size.
                    // For sizes 100 and 300, with the first done and 150 bytes of the second sent:
                    // (100 + 150) * 100 / 400 = 62. An empty list or only empty files gives 100.
                    int value = size == 0 ? 100 : (int)(items.Sum(item => item.Done ? item.Size : item.CompleteBytes) * 100 / size);
                    if (ExistingForm != null)
                        ExistingForm.UpdateMainProgressBar(value);
                    if (UpdateRibbonProgress != null)
                        OnStartThread(state => UpdateRibbonProgress(value));

                    lock (items_)
                    {
                        // Checked on the live list, not the copy, so files added during the round
                        // keep the loop going. An empty list also counts as all done, so removing
                        // every file ends the run as complete.
                        if (items_.All(item => item.Done))
                            break;
                    }
                    Thread.Sleep(PollInterval);
                }

                // A cancelled run raises no completion; Cancel has already cleared and hidden the
                // form.
                if (isCancel_)
                    return;
                if (closeFormOnComplete_)
                    ShowProgressForm(false);
                if (UploadComplete != null)
                    OnStartThread(state => UploadComplete());
            }
            catch (System.Exception ex)
            {
                logger_.Debugs("UploadWorker Work Ex...");
                logger_.Debugs(ex);
                // Any exception ends the run and reaches the UI as FAIL with an empty response,
                // unless a cancel is in progress.
                ReportError(ErrorCode.FAIL, string.Empty);
            }
        }

        /// <summary>
        /// 检查上传权限后交给传输引擎，出错时返回false
        /// </summary>
        private bool StartItem(UploadItem item)
        {
            // The cloud name is only the file name, so two local files with the same name target
            // the same cloud path.
            string strCloudPath = Common.CombineCloudPath(CloudPath, item.FileName);
            ResponseUploadAuth auth = ServerMgr.Mgr.UploadAuth(strCloudPath, item.Size);
            if (auth.Code != ErrorCode.Success)
            {
                ReportError(auth.Code, auth.Response);
                return false;
            }
            item.TaskId = ServerMgr.Mgr.Upload(strCloudPath, item.LocalPath);
            return true;
        }

        /// <summary>
        /// 按任务的最新状态更新进度，完成时写入分享链接，出错时返回false
        /// </summary>
        private bool UpdateItem(UploadItem item)
        {
            TaskInfo task = ServerMgr.Mgr.GetTaskInfo(item.TaskId);
            // A task with no info yet is treated as still running and is polled again next round.
            if (task == null)
                return true;

            if (task.State == TaskState.StateError || task.Error_Code != 0)
            {
                //引擎只给出错误消息，按服务器错误的格式交给界面
                Dictionary<string, object> error = new Dictionary<string, object>();
                error["type"] = "error";
                error["state"] = task.Error_Code;
                error["message"] = task.Error_info;
                // The engine's code is cast to ErrorCode as it is, so numbers without a member
                // still pass through. The body reads like
                // {"type":"error","state":504,"message":"..."}.
                ReportError((ErrorCode)task.Error_Code, new JavaScriptSerializer().Serialize(error));
                return false;
            }

            item.CompleteBytes = task.Complete_Bytes;
            if (task.State != TaskState.StateFinished)
            {
                // For example, 262,144 of 1,048,576 bytes gives 25. An empty file shows 0 until it
                // finishes.
                int value = item.Size == 0 ? 0 : (int)(task.Complete_Bytes * 100 / item.Size);
                // Remaining time is bytes left divided by speed: 800,000 bytes at 200,000 per
                // second gives 4 seconds. With no speed a placeholder is shown.
                string strRestTime = task.Speed > 0 ? Common.GetTimespanString(TimeSpan.FromSeconds((item.Size - task.Complete_Bytes) / task.Speed)) : "--:--:--";
                if (ExistingForm != null)
                    ExistingForm.UpdateItem(item.FileName, value, strRestTime, Common.ToSpeedString(task.Speed));
                return true;
            }

            // Marked done before the link is made, so a failed link does not make the file upload
            // or link again.
            item.Done = true;
            // The engine's own path for the stored file is used when it has one; otherwise the
            // path StartItem used is rebuilt.
            string strPath = task.Box_file != null && !string.IsNullOrEmpty(task.Box_file.Path) ? task.Box_file.Path : Common.CombineCloudPath(CloudPath, item.FileName);
            ResponseCreateLink link = ServerMgr.Mgr.CreateLink(strPath, Common.ToValidDateTime(SettingWorker.Work.UserModel.ValidTimeInt), Common.CloudType,
                task.Box_file == null ? string.Empty : task.Box_file.Neid, task.Box_file == null ? string.Empty : task.Box_file.Nsid);
            if (link.Code == ErrorCode.Success && !string.IsNullOrEmpty(link.Url))
                WriteShareLink(link.Url, item.FileName, Common.ToSizeString(item.Size));
            else
                logger_.Debugs("CreateLink failed: " + link.Response);
            if (ExistingForm != null)
                ExistingForm.RemoveItem(item.FileName);
            return true;
        }

        /// <summary>
        /// 把分享链接写入邮件正文的分享标记中，已有的链接不再写入
        /// </summary>
        private void WriteShareLink(string strUrl, string strName, string strSize)
        {
            // This lock lives in Common, so body edits and the share-index step run one at a time
            // for all code that takes it.
            lock (Common.LockUploadItem)
            {
                ShareMark.InsertMailItemShareMark(mailItem_, new ShareMark());
                ShareMark mark = ShareMark.FindShareMarkByMailItem(mailItem_);
                // A URL already in the body is not written twice, but the index is bumped on the
                // next line either way.
                if (!mailItem_.HTMLBody.Contains(strUrl))
                    mailItem_.HTMLBody = HtmlHelper.AddShareLink(mailItem_.HTMLBody, mark, strUrl, strName, true, GetShareIndex(), strSize);
                ShareIndexIncrement();
            }
        }

        private void ReportError(ErrorCode code, string strResponse)
        {
            // Errors arriving during or after a cancel are dropped.
            if (isCancel_)
                return;
            UploadErrorInfo uei = new UploadErrorInfo();
            uei.Code = code;
            uei.Response = strResponse;
            if (UploadError != null)
                OnStartThread(state => UploadError(uei));
        }

        private void OnStartThread(SendOrPostCallback callback)
        {
            if (context_ != null)
                context_.Post(callback, null);
            else
                callback(null);
        }
    }
}
