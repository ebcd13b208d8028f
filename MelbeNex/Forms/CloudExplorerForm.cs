using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CommonHelper;
using MelbeNex.Controls;
using ServerHelper.Enum;
using ServerHelper.JsonModel;
using ServerHelper.Structs;

namespace MelbeNex.Forms
{
    /// <summary>
    /// 浏览网盘目录，选择文件并生成分享链接
    /// </summary>
    public partial class CloudExplorerForm : BaseForm
    {
        //未展开的文件夹下的占位节点
        private const string DummyNodeText = "...";

        private ILogger logger_ = null;
        private bool showFile_ = true;
        private BackgroundWorker workGetShareInfo_ = null;

        /// <param name="bShowFile">是否列出文件，false时只列出文件夹</param>
        public CloudExplorerForm(bool bShowFile)
        {
            InitializeComponent();
            logger_ = LoggerManager.Instance.Create(TypeEnum.LOG4NET, this.GetType().ToString());
            showFile_ = bShowFile;
            FileType = string.Empty;
            ShareLinkList = new List<string>();

            btnOK.SetStateImage(Properties.Resources.BtnBg76_27_Normal, Properties.Resources.BtnBg76_27_Hover, Properties.Resources.BtnBg76_27_Press, Properties.Resources.BtnBg76_27_NoEnabled);
            btnCancel.SetStateImage(Properties.Resources.BtnBg76_27_Normal, Properties.Resources.BtnBg76_27_Hover, Properties.Resources.BtnBg76_27_Press, Properties.Resources.BtnBg76_27_NoEnabled);
            btnNewFolder.SetStateImage(Properties.Resources.BtnBg76_27_Normal, Properties.Resources.BtnBg76_27_Hover, Properties.Resources.BtnBg76_27_Press, Properties.Resources.BtnBg76_27_NoEnabled);
        }

        public string Title
        {
            get { return labelTitle.Text; }
            set { labelTitle.Text = value; Text = value; }
        }

        /// <summary>
        /// 列出的文件类型，为空时列出全部
        /// </summary>
        public string FileType { get; set; }

        /// <summary>
        /// 所选文件的分享链接
        /// </summary>
        public List<string> ShareLinkList { get; private set; }

        /// <summary>
        /// 等待分享链接生成完成
        /// </summary>
        public void WaitForGetShareInfoCompelete()
        {
            // Pumps the message loop while polling every 200 ms, so the caller's UI keeps
            // painting. It returns at once if OK was never pressed, because the worker is only
            // created there. Read ShareLinkList only after this returns.
            try
            {
                if (workGetShareInfo_ != null)
                {
                    while (workGetShareInfo_.IsBusy)
                    {
                        Application.DoEvents();
                        Thread.Sleep(200);
                    }
                }
            }
            catch (Exception ex)
            {
                logger_.Debugs("WaitForGetShareInfoCompelete Ex...");
                logger_.Debugs(ex.ToString());
            }
        }

        #region Event
        private void CloudExplorerForm_Load(object sender, EventArgs e)
        {
            TreeNodeJson rootInfo = new TreeNodeJson();
            rootInfo.Paths = "/";
            rootInfo.Is_dir = true;
            rootInfo.Path_type = Common.CloudType;
            rootInfo.Nsid = Common.nsid;
            TreeNode root = new TreeNode(Common.Cfg.SelectCloudFileRootNodeName);
            root.Tag = rootInfo;
            tvCloud.Nodes.Add(root);
            LoadChildren(root);
            root.Expand();
            tvCloud.SelectedNode = root;
        }

        private void tvCloud_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // A folder not yet loaded holds only the dummy node, whose Tag is null. Loaded
            // children carry a Tag, so each folder is fetched once. An empty folder ends up with
            // no children and is not fetched again.
            if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Tag == null)
                LoadChildren(e.Node);
        }

        private void btnNewFolder_Click(object sender, EventArgs e)
        {
            try
            {
                // With nothing selected, the new folder goes under the root. A selected file is
                // swapped for its parent folder.
                TreeNode node = tvCloud.SelectedNode ?? tvCloud.Nodes[0];
                if (!((TreeNodeJson)node.Tag).Is_dir)
                    node = node.Parent;

                NewFolderForm form = new NewFolderForm(((TreeNodeJson)node.Tag).Paths);
                form.ParentNodeInfo = (TreeNodeJson)node.Tag;
                form.Name = string.Empty;
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    LoadChildren(node);
                    node.Expand();
                }
            }
            catch (Exception ex)
            {
                logger_.Debugs("btnNewFolder_Click Ex...");
                logger_.Debugs(ex.ToString());
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            List<TreeNodeJson> files = new List<TreeNodeJson>();
            // Folders that were never expanded hold only the untagged dummy, so files inside them
            // are not collected. Checking a folder adds none of its files.
            CollectCheckedFiles(tvCloud.Nodes, files);

            workGetShareInfo_ = new BackgroundWorker();
            workGetShareInfo_.DoWork += new DoWorkEventHandler(workGetShareInfo__DoWork);
            workGetShareInfo_.RunWorkerAsync(files);
            // The dialog closes while the links are still being created on the worker thread.
            DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
        #endregion

        /// <summary>
        /// 从服务器读取文件夹的子节点
        /// </summary>
        private void LoadChildren(TreeNode node)
        {
            try
            {
                TreeNodeJson info = (TreeNodeJson)node.Tag;
                List<TreeNodeJson> children = ServerMgr.Mgr.GetTreeInfo(info.Paths, FileType, info.Path_type ?? Common.CloudType, info.Neid, info.Nsid);
                // The children are cleared only after the fetch succeeds. If the fetch throws, the
                // old children, including the dummy, stay in place and a later expand tries again.
                node.Nodes.Clear();
                // false sorts before true, so folders come first. OrderBy is stable, so the
                // server's order holds within each group.
                foreach (TreeNodeJson child in children.OrderBy(one => !one.Is_dir))
                {
                    if (!child.Is_dir && !showFile_)
                        continue;

                    // Shows the last path segment, so "/docs/a.txt" gives "a.txt". A path with no
                    // '/' is shown whole, because -1 + 1 is 0.
                    TreeNode childNode = new TreeNode(child.Paths.Substring(child.Paths.LastIndexOf('/') + 1));
                    childNode.Tag = child;
                    if (child.Is_dir)
                        childNode.Nodes.Add(DummyNodeText);
                    node.Nodes.Add(childNode);
                }
            }
            catch (Exception ex)
            {
                logger_.Debugs("LoadChildren Ex...");
                logger_.Debugs(ex.ToString());
            }
        }

        private void CollectCheckedFiles(TreeNodeCollection nodes, List<TreeNodeJson> files)
        {
            foreach (TreeNode node in nodes)
            {
                TreeNodeJson info = node.Tag as TreeNodeJson;
                if (info != null && node.Checked && !info.Is_dir)
                    files.Add(info);
                CollectCheckedFiles(node.Nodes, files);
            }
        }

        private void workGetShareInfo__DoWork(object sender, DoWorkEventArgs e)
        {
            // One expiry date, worked out once, applies to every link.
            DateTime dtValid = Common.ToValidDateTime(SettingWorker.Work.UserModel.ValidTimeInt);
            foreach (TreeNodeJson file in (List<TreeNodeJson>)e.Argument)
            {
                // Each file is tried on its own, so one failure does not stop the rest. Failed
                // files add nothing, so the list can be shorter than the selection and does not
                // line up with it by index.
                try
                {
                    ResponseCreateLink link = ServerMgr.Mgr.CreateLink(file.Paths, dtValid, file.Path_type ?? Common.CloudType, file.Neid, file.Nsid);
                    if (link.Code == ErrorCode.Success && !string.IsNullOrEmpty(link.Url))
                        ShareLinkList.Add(link.Url);
                    else
                        logger_.Debugs("CreateLink failed: " + link.Response);
                }
                catch (Exception ex)
                {
                    logger_.Debugs("workGetShareInfo__DoWork Ex...");
                    logger_.Debugs(ex.ToString());
                }
            }
        }
    }
}
