/*
 * Shows progress for a batch of file transfers: a summary label of the form "N tasks, M
 * completed", an overall progress bar, and a detail list with one row per file. Each public method
 * can be called from any thread. It checks whether the window handle exists and then either
 * marshals the call through Invoke to its private d-prefixed counterpart or runs that counterpart
 * directly. count_ holds the total set by Init, and the completed figure is always derived as
 * count_ minus the rows still in lvDetail. Cancel requests are forwarded to the owner through the
 * CancelTask and CancelTaskByNames delegates. Closing cancels the tasks that ServerMgr reports as
 * errored, then closes and disposes the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MelbeNex.Controls;
using MelbeNex.Properties;
using CommonHelper;
using ServerHelper;
using ServerHelper.Structs;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace MelbeNex.Forms
{
    public partial class UploadProgressForm : BaseForm
    {
        /// <summary>
        /// Design-time client size, also used by the designer's ClientSize. The constructor and
        /// btnDetail_Click scale these values for DPI, and the collapsed view keeps the width but
        /// uses a height of 110.
        /// </summary>
        private const int FormWidth = 516;
        private const int FormHeight = 480;
        //传输进度
        private const string ProgressFormat = "{0}个任务中的{1}个已成功完成";
        //等比例缩放用到
        private float scalew;
        /// <summary>
        /// Ratios of the form's actual size after InitializeComponent to the design size, computed
        /// once in the constructor. Both the expanded and collapsed layouts reuse them, so they
        /// stay consistent; for example, a width of 645 gives scalew = 645 / 516 = 1.25.
        /// </summary>
        private float scaleh;

        //取消传输任务的委托
        public DelegateCancelTask CancelTask;
        /// <summary>
        /// Both delegates stay null until the owner assigns them, and every call site checks for
        /// null first. CancelTaskByNames receives the string stored in a row's Tag when the user
        /// cancels that single row.
        /// </summary>
        public DelegateCancelTaskByNames CancelTaskByNames;

        //设置Outlook等提示信息
        public delegate void DelegateSetProgressText(string text);
        /// <summary>
        /// Private delegate types whose signatures match the d-prefixed workers, so that Invoke can
        /// run them on the UI thread. DelegateCloseForm has no parameters, so it is also reused to
        /// invoke dShowForm.
        /// </summary>
        private delegate void DelegateAddItem(string attachmentname, string resttime, string value, object attachmentObj = null, string filesize = "");
        private delegate void DelegateRemoveItem(string attachmentname);
        private delegate void DelegateUpdateItem(string attachmentname, int value, string resttime, string speed = "");
        private delegate void DelegateUpdateMainProgressBar(int value);
        private delegate void DelegateCloseForm();
        private delegate void DelegateClearItem();
        public delegate void DelegateCancelTask();
        public delegate void DelegateCancelTaskByNames(string strFilePathName);
        private ILogger logger_ = null;
        /// <summary>
        /// Total number of tasks from the last Init call. The completed count is count_ minus the
        /// rows left in the list; for example, count_ = 5 with 2 rows remaining shows 3 of 5
        /// completed.
        /// </summary>
        private int count_ = 0;
        private object mailItemObj_;
        public object MailItemObj
        {
            get { return mailItemObj_; }
            set { mailItemObj_ = value; }
        }
        public UploadProgressForm()
        {
            InitializeComponent();
            // Creates a daily-file logger named after the runtime type; every method below logs
            // its exceptions through it and then swallows them.
            logger_ = LoggerManager.Instance.Create(TypeEnum.DailyFile, this.GetType().ToString());
            btnCancelAll.SetStateImage(Resources.BtnBg76_27_Normal, Resources.BtnBg76_27_Hover, Resources.BtnBg76_27_Press, Resources.BtnBg76_27_NoEnabled);
            btnHide.SetStateImage(Resources.BtnBg120_20_Normal, Resources.BtnBg120_22_Hover, Resources.BtnBg120_20_Press, Resources.BtnBg120_20_NoEnabled);
            btnDetail.SetStateImage(Resources.BtnBg120_20_Normal, Resources.BtnBg120_22_Hover, Resources.BtnBg120_20_Press, Resources.BtnBg120_20_NoEnabled);
            // Must run after InitializeComponent, because the ratio compares the size the designer
            // code produced with the design constants before the form is resized to the
            // DPI-adjusted size.
            scalew = (float)(Size.Width / (double)FormWidth);
            scaleh = (float)(Size.Height / (double)FormHeight);
            // 调整自身大小
            Size = new System.Drawing.Size(CommonHelper.Common.GetToDpi(FormWidth, scalew), CommonHelper.Common.GetToDpi(FormHeight, scaleh));
            // The window caption comes from configuration, replacing the designer's fixed text.
            this.Text = CommonHelper.Common.Cfg.SoftwareName;
        }
        /// <summary>
        /// Reads and writes the caption label drawn inside the form, not the window's Text.
        /// </summary>
        public string Title
        {
            get { return labelTitle.Text; }
            set { labelTitle.Text = value; }
        }

        #region 供外部调用的接口

        /// <summary>
        /// 初始化传输窗口
        /// </summary>
        public void Init(int nCount, int nComplete = 0)
        {
            try
            {
                // count_ is stored before the label is formatted, so later derived counts use the
                // new total; nComplete only affects this one label text.
                count_ = nCount;
                DelegateSetProgressText d = new DelegateSetProgressText(dSetProgressText);
                // Before the handle exists, Invoke cannot be used, so the label is set directly on
                // the calling thread. This lets the owner call Init before the form is shown.
                if (this.Created && IsHandleCreated)
                    Invoke(d, string.Format(ProgressFormat, nCount, nComplete));
                else
                    dSetProgressText(string.Format(ProgressFormat, nCount, nComplete));
            }
            catch (Exception e)
            {
                logger_.Debugs("InitEvritraAwaitForm Ex...");
                logger_.Debugs(e);
            }
        }

        /// <summary>
        /// 上传附件，添加进度记录
        /// </summary>
        /// <param name="strAttachmentName">附件名称</param>
        /// <param name="strRemainTime">剩余时间</param>
        /// <param name="strValue">进度条百分比</param>
        /// <param name="objMailItem">邮件实例</param>
        /// <param name="strFileSize">文件大小</param>
        public void AddItem(string strAttachmentName, string strRemainTime, string strValue, object objMailItem = null, string strFileSize = "")
        {
            try
            {
                logger_.Debugs("AddItem begin");
                // Same marshalling pattern as Init. Invoke is synchronous, so the caller waits
                // until the row has been added on the UI thread.
                if (this.Created && IsHandleCreated)
                {
                    DelegateAddItem d = new DelegateAddItem(dAddItem);
                    this.Invoke(d, new object[] { strAttachmentName, strRemainTime, strValue, objMailItem, strFileSize });
                }
                else
                {
                    dAddItem(strAttachmentName, strRemainTime, strValue, objMailItem, strFileSize);
                }
            }
            catch (Exception e)
            {
                logger_.Debugs("AddItem Ex...");
                logger_.Debugs(e);
            }
        }

        /// <summary>
        /// 根据附件名称移除该条附件
        /// </summary>
        /// <param name="strAttachmentName">附件名称</param>
        public void RemoveItem(string strAttachmentName)
        {
            try
            {
                logger_.Debugs("RemoveItem begin");
                if (this.Created && IsHandleCreated)
                {
                    DelegateRemoveItem d = new DelegateRemoveItem(dRemoveItem);
                    this.Invoke(d, new object[] { strAttachmentName });
                }
                else
                {
                    dRemoveItem(strAttachmentName);
                }
            }
            catch (Exception e)
            {
                logger_.Debugs("RemoveItem Ex...");
                logger_.Debugs(e);
            }
        }

        /// <summary>
        /// 上传附件时，用于更新进度条的进度
        /// </summary>
        /// <param name="strAttachmentName"></param>
        /// <param name="nValue"></param>
        /// <param name="strRemainTime"></param>
        /// <param name="strSpeed"></param>
        public void UpdateItem(string strAttachmentName, int nValue, string strRemainTime, string strSpeed = "")
        {
            try
            {
                logger_.Debugs("UpdateItem begin");
                // Logs the remaining-time text on every progress update.
                logger_.Debugs("=====================:" + strRemainTime);
                if (this.Created && IsHandleCreated)
                {
                    DelegateUpdateItem d = new DelegateUpdateItem(dUpdateItem);
                    this.Invoke(d, new object[] { strAttachmentName, nValue, strRemainTime, strSpeed });
                }
                else
                {
                    dUpdateItem(strAttachmentName, nValue, strRemainTime, strSpeed);
                }
            }
            catch (Exception e)
            {
                logger_.Debugs("UpdateItem Ex...");
                logger_.Debugs(e);
            }
        }

        /// <summary>
        /// 窗口恢复为原始初始化状态
        /// </summary>
        public void ClearItem()
        {
            try
            {
                logger_.Debugs("ClearDataRow begin");
                if (this.Created && IsHandleCreated)
                {
                    DelegateClearItem d = new DelegateClearItem(dClearItem);
                    this.Invoke(d);
                }
                else
                {
                    dClearItem();
                }
            }
            catch (Exception e)
            {
                logger_.Debugs("ClearDataRow Ex...");
                logger_.Debugs(e);
            }
        }

        /// <summary>
        /// 进度条任务进度值
        /// </summary>
        /// <param name="value">传输百分比</param>
        public void UpdateMainProgressBar(int value)
        {
            try
            {
                logger_.Debugs("UpdateMainProgressBar begin");
                // Clamps to the 0 to 100 range before marshalling, so 130 becomes 100 and -5
                // becomes 0. dUpdateMainProgressBar then also ignores any value lower than the
                // current one.
                if (value < 0)
                    value = 0;
                else if (value > 100)
                    value = 100;
                if (this.Created && IsHandleCreated)
                {
                    DelegateUpdateMainProgressBar d = new DelegateUpdateMainProgressBar(dUpdateMainProgressBar);
                    this.Invoke(d, value);
                }
                else
                {
                    dUpdateMainProgressBar(value);
                }
            }
            catch (Exception e)
            {
                logger_.Debugs("UpdateMainProgressBar Ex...");
                logger_.Debugs(e);
            }
        }

        /// <summary>
        /// 展示传输窗口
        /// </summary>
        public void ShowForm()
        {
            try
            {
                logger_.Debugs("ShowForm begin");
                if (this.Created && IsHandleCreated)
                {
                    // Uses the parameterless DelegateCloseForm type, but the target is dShowForm.
                    DelegateCloseForm d = new DelegateCloseForm(dShowForm);
                    this.Invoke(d);
                }
                else
                {
                    dShowForm();
                }
            }
            catch (Exception e)
            {
                logger_.Debugs("ShowForm (UploadProgressForm) Ex...");
                logger_.Debugs(e);
            }
        }

        /// <summary>
        /// 关闭传输窗口
        /// </summary>
        public void CloseForm()
        {
            try
            {
                logger_.Debugs("CloseForm begin");
                // Once this completes, the form has been disposed, so the owner needs a new
                // instance for the next batch.
                if (this.Created && IsHandleCreated)
                {
                    DelegateCloseForm d = new DelegateCloseForm(dCloseForm);
                    this.Invoke(d);
                }
                else
                {
                    dCloseForm();
                }
            }
            catch (Exception e)
            {
                logger_.Debugs("CloseForm Ex...");
                logger_.Debugs(e);
            }
        }

        /// <summary>
        /// 获取当前传输任务条数
        /// </summary>
        public int GetListItemCount()
        {
            return lvDetail.GetItemCount();
        }
        #endregion

        #region 供内部调用的方法
        /// <summary>
        /// （传输窗口加载的时候所有提示框的提示）
        /// </summary>
        private void UploadProgressForm_Load(object sender, EventArgs e)
        {
            // Recomputes the summary when the form loads, because rows may have been added or
            // removed before the handle existed; with count_ = 4 and one row left, it shows 3 of 4
            // completed.
            labelProgress.Text = string.Format(ProgressFormat, count_, count_ - lvDetail.GetItemCount());
            logger_.Debugs(string.Format(ProgressFormat, count_, count_ - lvDetail.GetItemCount()));
        }

        /// <summary>
        /// 隐藏界面
        /// </summary>
        private void btnHide_Click(object sender, EventArgs e)
        {
            // Only hides the window. Rows, the progress bar and the running tasks are untouched,
            // and ShowForm brings the window back.
            this.Hide();
        }

        /// <summary>
        /// 此方法的含义：伸缩界面
        /// </summary>
        private void btnDetail_Click(object sender, EventArgs e)
        {
            try
            {
                // The expanded or collapsed state is held only in the button caption, so this
                // comparison must match the exact strings set here and in the designer, or the
                // toggle stops switching.
                if (btnDetail.Text == "详细信息(D) >>")
                {
                    btnDetail.Text = "<< 详细信息(D)";
                    // Collapses to a scaled height of 110, which hides the detail list below it,
                    // and swaps in the background image sized for that height.
                    Size = new System.Drawing.Size(CommonHelper.Common.GetToDpi(FormWidth, scalew), CommonHelper.Common.GetToDpi(110, scaleh));
                    BackgroundImage = Resources.LocalFolderProgressBg_110;
                }
                else
                {
                    btnDetail.Text = "详细信息(D) >>";
                    // Restores the full scaled design height and the matching background image.
                    Size = new System.Drawing.Size(CommonHelper.Common.GetToDpi(FormWidth, scalew), CommonHelper.Common.GetToDpi(FormHeight, scaleh));
                    BackgroundImage = Resources.LocalFolderProgressBg;
                }
            }
            catch (Exception ex)
            {
                logger_.Debugs("btnDetail_Click Ex...");
                logger_.Debugs(ex);
            }
        }

        /// <summary>
        /// 取消全部传输任务（对于下载是取消任务，对于上传是取消任务，但是下一次上传还可以继续上传）
        /// </summary>
        private void btnCancelAll_Click(object sender, EventArgs e)
        {
            try
            {
                // The form only asks for confirmation and calls the owner. It removes no rows
                // itself, so the list changes only when the owner later calls RemoveItem,
                // ClearItem or CloseForm.
                DialogResult result = MessageBox.Show("你确定要取消当前任务吗？", "提示", MessageBoxButtons.OKCancel);
                if (result == DialogResult.OK)
                {
                    // 发消息给host取消任务
                    // 取消任务成功后发消息关闭task
                    if (CancelTask != null)
                        CancelTask();
                }
            }
            catch (Exception ex)
            {
                logger_.Debugs("btnCancelAll_Click Ex...");
                logger_.Debugs(ex);
            }
        }

        /// <summary>
        /// 关闭传输界面
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            // Already on the UI thread because this is a click handler, so the worker is called
            // directly rather than through CloseForm.
            dCloseForm();
        }

        /// <summary>
        /// 初始化传输界面（传输窗口加载的时候所有提示框的提示）
        /// </summary>
        /// <param name="text"></param>
        private void dSetProgressText(string text)
        {
            try
            {
                // Runs on the UI thread, either through Invoke or because no handle exists yet.
                labelProgress.Text = text;
            }
            catch (Exception e)
            {
                logger_.Debugs("SetText Ex...");
                logger_.Debugs(e);
            }
        }

        /// <summary>
        /// 初始化传输界面（传输窗口加载的时候所有提示框的提示）
        /// </summary>
        private void dAddItem(string attachmentname, string resttime, string value, object attachmentObj = null, string filesize = "")
        {
            try
            {
                logger_.Debugs("dAddItem Begin");
                // A new row starts at progress 0. The remaining-time argument is shown in the
                // row's Speed field, and filesize defaults to an empty string.
                ListViewItemEx lvItem = new ListViewItemEx();
                lvItem.FileName = attachmentname;
                lvItem.ImagePath = attachmentname;
                lvItem.FileSize = filesize;
                lvItem.ProgressValue = 0;
                lvItem.Speed = resttime;
                // The Tag keeps the caller's object. CancleOneTaskButton_Click later reads it as a
                // string path, so a non-string object disables per-row cancel forwarding for that
                // row.
                lvItem.Tag = attachmentObj;
                // Wires the row's own cancel button to this form. The row is keyed in the list by
                // its hash code, but removal by callers goes by name.
                lvItem.CancleOneTask += new ListViewItemEx.CancleOneTaskDelegate(CancleOneTaskButton_Click);
                lvDetail.AddItem(lvItem.GetHashCode(), lvItem);
                logger_.Debugs("dAddItem success");
            }
            catch (Exception e)
            {
                logger_.Debugs("dAddItem Ex...");
                logger_.Debugs(e);
            }
        }

        /// <summary>
        /// 根据附件名称，移除该条附件任务的传输
        /// </summary>
        /// <param name="attachmentname"></param>
        private void dRemoveItem(string attachmentname)
        {
            try
            {
                // Removes the row whose name matches, then recomputes the summary, because a
                // removed row counts as a completed task.
                lvDetail.RemoveItemAtName(attachmentname);
                labelProgress.Text = string.Format(ProgressFormat, count_, count_ - lvDetail.GetItemCount());
                // True only when no rows remain, since count_ equals count_ minus n exactly when n
                // is 0.
                if (count_ == count_ - lvDetail.GetItemCount())
                {
                    // If every task has finished but the bar still shows under 10, it jumps to 100
                    // so the finished batch does not look empty. Values from 10 to 99 are left as
                    // they are.
                    if (pbProgress.Value < 10)
                    {
                        pbProgress.Value = 100;
                    }
                }
            }
            catch (Exception e)
            {
                logger_.Debugs("dRemoveItem Ex...");
                logger_.Debugs(e);
            }
        }

        /// <summary>
        /// 根据附件名称进行更新附件的进度
        /// </summary>
        /// <param name="attachmentname"></param>
        /// <param name="value"></param>
        /// <param name="resttime"></param>
        private void dUpdateItem(string attachmentname, int value, string resttime, string speed = "")
        {
            try
            {
                // Forwards the name, percentage, remaining time and speed to the list control,
                // which finds the matching row; on failure, only the exception message is logged.
                lvDetail.UpdataItem(attachmentname, value, resttime, speed);
            }
            catch (Exception ex)
            {
                logger_.Debugs("dUpdateItem ex: " + ex.Message);
            }
        }

        /// <summary>
        /// 清理所有传输任务
        /// </summary>
        private void dClearItem()
        {
            try
            {
                // Empties the detail list only; count_, the summary label and the main bar keep
                // their values.
                lvDetail.ClearItem();
            }
            catch (Exception ex)
            {
                logger_.Debugs("dClearItem ex: " + ex.Message);
            }
        }

        /// <summary>
        /// 更新总进度条，进度只增不减
        /// </summary>
        private void dUpdateMainProgressBar(int value)
        {
            logger_.Debugs("dUpdateMainProgressBar begin");
            // The bar only moves forward: with the bar at 60, a value of 40 is ignored and 75 is
            // applied. Only dRemoveItem's completion jump sets it directly.
            if (value > pbProgress.Value)
                pbProgress.Value = value;
        }

        /// <summary>
        /// 主动触发取消任务并取消和关闭传输弹窗
        /// </summary>
        private void dCloseForm()
        {
            try
            {
                // The window is hidden and the rows are cleared before the server calls, so the
                // user sees it disappear even if cancelling takes time.
                Hide(); //隐藏
                lvDetail.ClearItem();   //清理传输任务
                // Cancels each task id that ServerMgr returns from GetErrTask, one by one, before
                // the form goes away.
                List<TaskInfo> taskList = ServerMgr.Mgr.GetErrTask();
                foreach (TaskInfo task in taskList)
                {
                    ServerMgr.Mgr.CancelTask(task.Task_Id);
                }
                // After Close and Dispose, this instance cannot be shown again, so a new form is
                // needed for the next batch.
                Close();
                Dispose();
                logger_.Debugs("dCloseForm Dispose()");
            }
            catch (Exception ex)
            {
                logger_.Debugs("dCloseForm ex: " + ex.Message);
            }
        }

        private void dShowForm()
        {
            Show();
        }

        private void CancleOneTaskButton_Click(string strFileName, object sender)
        {
            try
            {
                // The list raises this event with the row itself as sender, and the row's Tag
                // holds the object given to AddItem.
                ListViewItemEx lvExItem = sender as ListViewItemEx;
                string fileInQueuePathName = lvExItem.Tag as string;
                lvDetail.RemoveItem(lvExItem);
                // Resets count_ to the number of rows left, which drops already finished tasks
                // from the total. For example, with count_ = 5, three rows left and one cancelled,
                // the label becomes 0 of 2 completed.
                Init(lvDetail.GetItemCount());
                labelProgress.Text = string.Format(ProgressFormat, count_, count_ - lvDetail.GetItemCount());
                // Forwards the path to the owner only when the Tag was a non-blank string; the row
                // has already been removed either way.
                if (CancelTaskByNames != null && !string.IsNullOrWhiteSpace(fileInQueuePathName))
                    CancelTaskByNames(fileInQueuePathName);
            }
            catch (Exception ex)
            {
                logger_.Debugs("CancleOneTaskButton_Click Ex...");
                logger_.Debugs(ex);
            }
        }
        #endregion
    }
}
