/*
 * Shows a small dialog where the user types a folder name, then asks the server on a
 * BackgroundWorker to create that folder under a root path and parent node. Clicking New joins the
 * root path with the typed name and starts a fresh worker. The worker's completion handler either
 * closes the dialog with DialogResult.OK or shows the server's error text and leaves the dialog
 * open. A data binding keeps the New button enabled only while the name box holds non-whitespace
 * text, and WaitForCreateFolderCompelete lets other code block until a running request ends.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using MelbeNex.Controls;
using ServerHelper;
using ServerHelper.JsonModel;
using DBHelper;
using DBHelper.Model;
using System.Threading;
using CommonHelper;
using System.Security.Cryptography;
using System.IO;

namespace MelbeNex.Forms
{
    public partial class NewFolderForm : BaseForm
    {
        /// <summary>
        /// Chains to the private constructor so the controls, logger and binding exist first.
        /// ParentNodeInfo starts as an empty TreeNodeJson, and its Prefix_neid, Neid and From are
        /// what the create request sends, so a specific parent has to be assigned before New is
        /// clicked.
        /// </summary>
        public NewFolderForm(string strRootPath) : this()
        {
            strRootPath_ = strRootPath;
            ParentNodeInfo = new TreeNodeJson();
        }

        /// <summary>
        /// 日志记录器
        /// </summary>
        ILogger logger_ = null;
        /// <summary>
        /// Root cloud path the new folder is created under; it is set once, in the public
        /// constructor.
        /// </summary>
        string strRootPath_ = string.Empty;

        #region BackgroundWorker
        /// <summary>
        /// Holds the most recent create worker and stays null until the first click; btnNew_Click
        /// and WaitForCreateFolderCompelete both test it.
        /// </summary>
        private BackgroundWorker workCreateNewFolder_ = null;
        private BackgroundWorker workDeleteFolder_ = null;
        #endregion

        private NewFolderForm()
        {
            InitializeComponent();
            logger_ = LoggerManager.Instance.Create(TypeEnum.LOG4NET, this.GetType().ToString());

            btnNew.SetStateImage(Properties.Resources.BtnBg76_27_Normal, Properties.Resources.BtnBg76_27_Hover, Properties.Resources.BtnBg76_27_Press, Properties.Resources.BtnBg76_27_NoEnabled);
            btnCancel.SetStateImage(Properties.Resources.BtnBg76_27_Normal, Properties.Resources.BtnBg76_27_Hover, Properties.Resources.BtnBg76_27_Press, Properties.Resources.BtnBg76_27_NoEnabled);

            // Binds btnNew.Enabled to tbName.Text through bdNewButton_Format, so for example "abc"
            // enables the button while "" or "   " disables it.
            Binding bd = new Binding("Enabled", tbName, "Text");
            bd.Format += bdNewButton_Format;
            btnNew.DataBindings.Add(bd);

        }

        /// <summary>
        /// 文件夹名称
        /// </summary>
        public string Name
        {
            get
            {
                return tbName.Text;
            }
            set
            {
                tbName.Text = value;
            }
        }

        TreeNodeJson parentNodeInfo_;
        public TreeNodeJson ParentNodeInfo
        {
            get
            {
                return parentNodeInfo_;
            }
            set
            {
                parentNodeInfo_ = value;
            }
        }

        /// <summary>
        /// 等待文件夹创建完成
        /// </summary>
        public void WaitForCreateFolderCompelete()
        {
            try
            {
                if (workCreateNewFolder_ != null)
                {
                    // IsBusy clears only when the worker's completion callback runs on the UI
                    // thread, so Application.DoEvents is needed for the loop to end; each pass
                    // sleeps 200 ms between pumps.
                    while (workCreateNewFolder_.IsBusy)
                    {
                        Application.DoEvents();
                        Thread.Sleep(200);
                    }
                }
            }
            catch (Exception ex)
            {
                logger_.Debugs("WaitForCreateFolderCompelete Ex...");
                logger_.Debugs(ex.ToString());
            }
        }
        /// <summary>
        /// 等待文件夹删除完成
        /// </summary>
        public void WaitForDeleteFolderCompelete()
        {
            try
            {
                // When no delete worker has been created, this returns at once.
                if (workDeleteFolder_ != null)
                {
                    while (workDeleteFolder_.IsBusy)
                    {
                        Application.DoEvents();
                        Thread.Sleep(200);
                    }
                }
            }
            catch (Exception ex)
            {
                logger_.Debugs("WaitForDeleteFolderCompelete Ex...");
                logger_.Debugs(ex.ToString());
            }
        }
        #region Event
        private void NewFolderForm_Load(object sender, EventArgs e)
        {
            tbName.Focus();
        }

        private void btnNew_Click(object sender, EventArgs e)
        {
            // A request still running is not sent again.
            if (workCreateNewFolder_ != null && workCreateNewFolder_.IsBusy)
                return;
            // The root path and the untrimmed typed name are joined by Common.CombineCloudPath,
            // and the result becomes the worker's argument.
            string strFullPath = Common.CombineCloudPath(strRootPath_, Name);
            CreateNewFolder(strFullPath);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The bound text arrives in e.Value and is replaced by a bool, so Enabled receives true or
        /// false rather than a string.
        /// </summary>
        private void bdNewButton_Format(object sender, ConvertEventArgs e)
        {
            e.Value = !string.IsNullOrWhiteSpace(e.Value as string);
        }
        #endregion

        #region 创建新文件夹
        /// <summary>
        /// Each request gets a new worker that replaces the field; strPath reaches DoWork as
        /// e.Argument.
        /// </summary>
        private void CreateNewFolder(string strPath)
        {
            workCreateNewFolder_ = new BackgroundWorker();
            workCreateNewFolder_.DoWork += new DoWorkEventHandler(workCreateNewFolder__DoWork);
            workCreateNewFolder_.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workCreateNewFolder__RunWorkerCompleted);
            workCreateNewFolder_.RunWorkerAsync(strPath);
        }

        private void workCreateNewFolder__DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                string strFullPath = e.Argument as string;
                // Runs off the UI thread. It sends the full path, the parent node's Prefix_neid,
                // Neid and From, and Common's cloud type, nsid and pid, then hands the response to
                // the completion handler through e.Result.
                ServerHelper.Structs.ResponseCreateFolder response = ServerMgr.Mgr.CreateFolder(strFullPath, ParentNodeInfo.Prefix_neid, ParentNodeInfo.Neid, ParentNodeInfo.From, Common.CloudType, Common.nsid, Common.pid);
                e.Result = response;
            }
            catch (Exception ex)
            {
                // When the call throws, only a log entry is written and e.Result stays unset, so
                // the completion handler receives a null response and its own outer catch logs
                // that.
                logger_.Debugs("workCreateNewFolder__DoWork Ex...");
                logger_.Debugs(ex.ToString());
            }
        }

        private void workCreateNewFolder__RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                ServerHelper.Structs.ResponseCreateFolder response = e.Result as ServerHelper.Structs.ResponseCreateFolder;
                // Branch order matters. Success closes the dialog, and the two timeout codes get a
                // fixed network message. Forbid_Oper with a body shows the server's message even
                // when it is empty. Any other code with a body shows the message only when it is
                // non-blank, and a failing code with a blank body shows nothing.
                if (response.Code == ServerHelper.Enum.ErrorCode.ErrorCode_OK)
                {
                    DialogResult = DialogResult.OK;
                    // The result is set here and again inside dClose, which runs through Invoke on
                    // the form's thread before Close.
                    DelegateClose d = new DelegateClose(dClose);
                    this.Invoke(d, new object[] { this.DialogResult });
                }
                else
                if (response.Code == ServerHelper.Enum.ErrorCode.ErrorCode_Http_Timeout
                    || response.Code == ServerHelper.Enum.ErrorCode.ErrorCode_Server_Timeout)
                {
                    System.Windows.Forms.MessageBox.Show("网络超时，请检查网络连接后重试。", "提示");
                }
                else if (response.Code == ServerHelper.Enum.ErrorCode.ErrorCode_Forbid_Oper
                    && !string.IsNullOrWhiteSpace(response.Response))
                {
                    // The body is parsed as JSON into ErrorInfo; a parse failure is logged and no
                    // message box appears.
                    System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    try
                    {
                        ServerHelper.Structs.ErrorInfo eoj = jsonSerializer.Deserialize<ServerHelper.Structs.ErrorInfo>(response.Response);
                        System.Windows.Forms.MessageBox.Show(eoj.Message, "提示");
                    }
                    catch (SystemException ex)
                    {
                        logger_.Debugs("JavaScriptSerializer Deserialize Exception in workCreateNewFolder__RunWorkerCompleted Method...");
                        logger_.Debugs(ex.ToString());
                    }
                }
                else if (!string.IsNullOrWhiteSpace(response.Response))
                {
                    System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                    try
                    {
                        ServerHelper.Structs.ErrorInfo eoj = jsonSerializer.Deserialize<ServerHelper.Structs.ErrorInfo>(response.Response);
                        // For other codes, the server's message is shown, and the dialog stays
                        // open for another try.
                        if (!string.IsNullOrWhiteSpace(eoj.Message))
                            System.Windows.Forms.MessageBox.Show(eoj.Message, "提示");
                    }
                    catch (SystemException ex)
                    {
                        logger_.Debugs("JavaScriptSerializer Deserialize Exception in workCreateNewFolder__RunWorkerCompleted Method...");
                        logger_.Debugs(ex.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                logger_.Debugs("workCreateNewFolder__RunWorkerCompleted Ex...");
                logger_.Debugs(ex.ToString());
            }
        }
        #endregion

        private delegate void DelegateClose(DialogResult dr);
        /// <summary>
        /// Target of DelegateClose: it applies the given result, closes the form and logs any
        /// exception.
        /// </summary>
        private void dClose(System.Windows.Forms.DialogResult dr)
        {
            try
            {
                DialogResult = dr;
                Close();
            }
            catch (Exception ex)
            {
                logger_.Debugs("dClose Ex...");
                logger_.Debugs(ex);
            }
        }
    }
}
