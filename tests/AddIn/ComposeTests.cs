using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using MelbeNex;
using MelbeNex.Forms;
using MelbeNex.Models;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Ribbon;
using ServerHelper;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Tests
{
    /// <summary>
    /// The add-in in the Outlook stand-in, logged in to the cloud server stand-in (started
    /// in-process with its own user).
    /// </summary>
    public class ComposeFixture : IDisposable
    {
        public const int Port = 8131;
        public CloudServer.Server Server;
        public Outlook.Application Application = new Outlook.Application("16.0.0.0");
        public ThisAddIn AddIn;

        public ComposeFixture()
        {
            string dataFolder = Path.Combine(Path.GetTempPath(), "composetests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataFolder);
            File.WriteAllText(Path.Combine(dataFolder, "users.json"), "[{\"name\":\"carol\",\"password\":\"carol123\",\"email\":\"carol@example.com\"," +
                "\"company\":\"c\",\"quota\":1073741824,\"secondFactor\":false,\"webEnabled\":true,\"uid\":1003,\"accountId\":\"1\"}]");
            Server = new CloudServer.Server(dataFolder, Port);
            Server.Start();
            AddIn = new ThisAddIn(new Factory(Application));
            AddIn.OnStartup();
            SettingWorker.Work.AdvSettingModel.ServerAddress = "http://127.0.0.1:" + Port + "/";
            ServerMgr.Mgr.UpdateServerInfo();
            SettingWorker.Work.SettingData.UserName = "carol";
            SettingWorker.Work.SettingData.UserPassword = "carol123";
            ServerMgr.Mgr.Login(false);
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    public class ComposeTests : IClassFixture<ComposeFixture>
    {
        private ComposeFixture fixture_;
        private List<string> messages_ = new List<string>();

        public ComposeTests(ComposeFixture fixture)
        {
            fixture_ = fixture;
        }

        #region jobs
        [Fact]
        public void FromCloudListsTheTreeAndLinksEachChosenFileOnce()
        {
            Outlook.MailItem upload = NewMail("云端");
            PickLocal(Compose(upload), NewFile("cloud.txt", "cloud content"));
            string folder = MailSavePathManager.Instance.FindMailSavePathByMailItemObj(upload).SaveToSkyPath;

            Outlook.MailItem mail = NewMail("选择");
            LORibbonWriteMail ribbon = Compose(mail);
            for (int i = 0; i < 2; i++)
            {
                OnOpen<CloudExplorerForm>(form =>
                {
                    TreeNode node = Field<TreeView>(form, "tvCloud").Nodes[0];
                    foreach (string name in folder.Trim('/').Split('/'))
                    {
                        node = node.Nodes.Cast<TreeNode>().Single(one => one.Text == name);
                        node.Expand();
                    }
                    node.Nodes.Cast<TreeNode>().Single(one => one.Text == "cloud.txt").Checked = true;
                    Field<Button>(form, "btnOK").PerformClick();
                });
                Button(ribbon, "从网盘选择...").PerformClick();
            }

            List<string> links = Links(mail.HTMLBody);
            Assert.NotEmpty(links);
            Assert.Equal(links.Distinct(), links);
            Assert.Equal("cloud content", new WebClient().DownloadString(links[0]));
        }

        [Fact]
        public void NewFolderIsMadeAndAnExistingNameGetsTheServersMessage()
        {
            Assert.Equal(DialogResult.OK, NewFolder("新文件夹"));
            Assert.Contains(ServerMgr.Mgr.GetTreeInfo("/", string.Empty, "self", string.Empty, string.Empty), node => node.Paths == "/新文件夹" && node.Is_dir);

            Assert.NotEqual(DialogResult.OK, NewFolder("新文件夹"));
            Assert.Contains("已有重名文件/文件夹存在", messages_);
        }

        [Fact]
        public void FromLocalUploadsEachFileWithProgressAndLinksItIntoTheBody()
        {
            Outlook.MailItem mail = NewMail("本地上传");
            LORibbonWriteMail ribbon = Compose(mail);
            UploadProgressForm form = PickLocal(ribbon, NewFile("a.txt", "alpha"), NewFile("b.txt", "beta"));

            Assert.False(Button(ribbon, "显示进度").Visible);
            Assert.Equal(0, form.GetListItemCount());
            Assert.Equal("2个任务中的2个已成功完成", Field<Label>(form, "labelProgress").Text);
            Assert.Equal(100, Field<MelbeNex.Controls.ProgressBarEx>(form, "pbProgress").Value);
            List<string> links = Links(mail.HTMLBody);
            Assert.Equal(2, links.Count);
            Assert.Equal(new[] { "alpha", "beta" }, links.Select(link => new WebClient().DownloadString(link)).OrderBy(text => text));
            Assert.Equal(1, Regex.Matches(mail.HTMLBody, "MelbeNexShareMark_").Count);
            Assert.Contains("<p>1. <a href=", mail.HTMLBody);
            Assert.Contains("<p>2. <a href=", mail.HTMLBody);
            Assert.Equal(3, Field<UploadWorker>(ribbon, "workerUpload_").GetShareIndex());
        }

        [Fact]
        public void FromLocalRefusesMoreThan30Files()
        {
            Outlook.MailItem mail = NewMail("太多");
            string[] files = Enumerable.Range(0, 31).Select(i => NewFile("f" + i + ".txt", "x")).ToArray();
            OnOpenFileDialog(files);
            OnMessageBox();
            Button(Compose(mail), "从本地选择...").PerformClick();

            Assert.Contains("单次选择附件不能超过30个！", messages_);
            Assert.Empty(Links(mail.HTMLBody));
        }

        [Fact]
        public void CancelAllStopsTheUploadAndOneRowCancelRemovesItsTask()
        {
            Outlook.MailItem mail = NewMail("取消");
            LORibbonWriteMail ribbon = Compose(mail);
            string small = NewFile("small.txt", "small");
            UploadProgressForm form = PickLocal(ribbon, false, BigFile("big1.bin"), small);
            CancelRow(form, "big1.bin");
            WaitForUpload(mail);
            Assert.Equal(new[] { "small" }, Links(mail.HTMLBody).Select(link => new WebClient().DownloadString(link)));

            form = PickLocal(ribbon, false, BigFile("big2.bin"));
            OnMessageBox();
            Field<Button>(form, "btnCancelAll").PerformClick();
            Assert.Contains("你确定要取消当前任务吗？", messages_);
            Assert.True(MailSavePathManager.Instance.FindMailSavePathByMailItemObj(mail).UploadComplete);
            Assert.False(Button(ribbon, "显示进度").Visible);
            Assert.False(form.Visible);
            Thread.Sleep(1000);
            Assert.Single(Links(mail.HTMLBody));
        }

        [Fact]
        public void ClosingTheProgressFormCancelsFailedTasks()
        {
            ServerMgr.Mgr.Upload("/missing.txt", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            PumpUntil(() => ServerMgr.Mgr.GetErrTask().Count > 0);
            Assert.NotEmpty(ServerMgr.Mgr.GetErrTask());

            UploadProgressForm form = new UploadProgressForm();
            form.Show();
            Field<Button>(form, "btnClose").PerformClick();
            Assert.Empty(ServerMgr.Mgr.GetErrTask());
        }

        [Fact]
        public void UploadErrorsShowTheirMessageStopTheAnimationAndHideTheForm()
        {
            Outlook.MailItem mail = NewMail("错误");
            LORibbonWriteMail ribbon = Compose(mail);
            string tooLarge = NewFile("large.bin", string.Empty);
            using (FileStream stream = File.OpenWrite(tooLarge))
                stream.SetLength(2L * 1024 * 1024 * 1024);
            UploadProgressForm form = PickLocal(ribbon, tooLarge);
            Assert.DoesNotContain("传输数据异常,请重试!", messages_);
            Assert.Single(messages_);
            Assert.False(form.Visible);
            Assert.False(Button(ribbon, "显示进度").Visible);

            string hostUrl = LDServerApi.Inst.HostUrl;
            LDServerApi.Inst.HostUrl = "http://127.0.0.1:1/";
            try
            {
                form = PickLocal(ribbon, NewFile("c.txt", "c"));
            }
            finally
            {
                LDServerApi.Inst.HostUrl = hostUrl;
            }
            Assert.Contains("传输数据异常,请重试!", messages_);
            Assert.False(form.Visible);
            Assert.False(Button(ribbon, "显示进度").Visible);
            Assert.Empty(Links(mail.HTMLBody));
        }

        [Fact]
        public void ShowProgressShowsTheHiddenFormAgain()
        {
            Outlook.MailItem mail = NewMail("显示");
            LORibbonWriteMail ribbon = Compose(mail);
            UploadProgressForm form = PickLocal(ribbon, false, BigFile("big3.bin"));
            Field<Button>(form, "btnHide").PerformClick();
            Assert.False(form.Visible);

            Button(ribbon, "显示进度").PerformClick();
            Assert.True(form.Visible);
            WaitForUpload(mail);
        }
        #endregion

        #region rules
        [Fact]
        public void ShareMarkIsInsertedOnceAndLinksGoInsideIt()
        {
            Outlook.MailItem mail = NewMail("标记");
            Assert.Null(ShareMark.FindShareMarkByMailItem(mail));
            Assert.Equal("<p>x</p><p>1. <a href=\"http://h/l\">http://h/l</a></p>", HtmlHelper.AddShareLink("<p>x</p>", null, "http://h/l", string.Empty, true, 1, null));

            ShareMark.InsertMailItemShareMark(mail, new ShareMark());
            ShareMark mark = ShareMark.FindShareMarkByMailItem(mail);
            ShareMark.InsertMailItemShareMark(mail, new ShareMark());
            Assert.Equal(mark.Id, ShareMark.FindShareMarkByMailItem(mail).Id);
            Assert.Equal(1, Regex.Matches(mail.HTMLBody, "MelbeNexShareMark_").Count);

            mail.HTMLBody = HtmlHelper.AddShareLink(mail.HTMLBody, mark, "http://h/1", "a<b>.txt", true, 1, "1.00 KB");
            mail.HTMLBody = HtmlHelper.AddShareLink(mail.HTMLBody, mark, "http://h/2", string.Empty, false, 2, null);
            Assert.Equal("<html><body><p>正文</p><div id=\"" + mark.MarkName + "\"><p>云附件：</p><p>1. <a href=\"http://h/1\">a&lt;b&gt;.txt</a> (1.00 KB)</p>" +
                "<p><a href=\"http://h/2\">http://h/2</a></p></div></body></html>", mail.HTMLBody);
        }

        [Theory]
        [InlineData("", "_大附件列表_")]
        [InlineData("短主题", "_短主题_")]
        [InlineData("一二三四五六七八九十十一十二", "_一二三四五六七八九十_")]
        [InlineData("a:b/c*d?e\"f<g>h|", "_a b c d e _")]
        public void MailFolderIsNamedFromTheSubjectAndKeptPerMail(string subject, string part)
        {
            Outlook.MailItem mail = NewMail(subject);
            LORibbonWriteMail ribbon = Compose(mail);
            typeof(LORibbonWriteMail).GetMethod("SaveMailPath", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ribbon, null);
            string path = MailSavePathManager.Instance.FindMailSavePathByMailItemObj(mail).SaveToSkyPath;

            Assert.Matches("^" + Regex.Escape(LDServerApi.Inst.CloudRootPath + "/") + "[^/]+" + Regex.Escape(part) + "[0-9a-f]{6}$", path);
            typeof(LORibbonWriteMail).GetMethod("SaveMailPath", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ribbon, null);
            Assert.Equal(path, Field<string>(ribbon, "cloudSavePath_"));
        }
        #endregion

        #region helpers
        private Outlook.MailItem NewMail(string subject)
        {
            Outlook.MailItem mail = new Outlook.MailItem(fixture_.Application);
            mail.Subject = subject;
            mail.HTMLBody = "<html><body><p>正文</p></body></html>";
            return mail;
        }

        private LORibbonWriteMail Compose(Outlook.MailItem mail)
        {
            Outlook.Inspector inspector = fixture_.Application.Inspectors.Add(mail);
            return fixture_.AddIn.Ribbons.LoadRibbons(inspector, "Microsoft.Outlook.Mail.Compose").OfType<LORibbonWriteMail>().Single();
        }

        private static RibbonButton Button(LORibbonWriteMail ribbon, string label)
        {
            return ribbon.Tabs[0].Groups[0].Items.OfType<RibbonButton>().Single(button => button.Label == label);
        }

        private UploadProgressForm PickLocal(LORibbonWriteMail ribbon, params string[] files)
        {
            return PickLocal(ribbon, true, files);
        }

        /// <summary>
        /// "从本地选择..." with the files chosen in the file dialog; message boxes are answered OK.
        /// </summary>
        private UploadProgressForm PickLocal(LORibbonWriteMail ribbon, bool wait, params string[] files)
        {
            Outlook.MailItem mail = (Outlook.MailItem)fixture_.Application.ActiveInspector().CurrentItem;
            OnOpenFileDialog(files);
            OnMessageBox();
            Button(ribbon, "从本地选择...").PerformClick();
            if (wait)
                WaitForUpload(mail);
            return Field<UploadProgressForm>(Field<UploadWorker>(ribbon, "workerUpload_"), "progressForm_");
        }

        private void WaitForUpload(Outlook.MailItem mail)
        {
            PumpUntil(() => MailSavePathManager.Instance.FindMailSavePathByMailItemObj(mail).UploadComplete);
        }

        private DialogResult NewFolder(string name)
        {
            NewFolderForm form = new NewFolderForm("/");
            OnOpen<NewFolderForm>(dialog =>
            {
                dialog.Name = name;
                OnMessageBox();
                Field<Button>(dialog, "btnNew").PerformClick();
                dialog.WaitForCreateFolderCompelete();
                if (dialog.DialogResult != DialogResult.OK)
                    dialog.Close();
            });
            return form.ShowDialog();
        }

        private static void CancelRow(UploadProgressForm form, string fileName)
        {
            Control row = All(form).OfType<MelbeNex.Controls.ListViewItemEx>().Single(item => item.FileName.EndsWith(fileName));
            All(row).OfType<Button>().Single(button => button.Text == "×").PerformClick();
        }

        private static string NewFile(string name, string text)
        {
            string folder = Path.Combine(Path.GetTempPath(), "composefiles_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name), text);
            return Path.Combine(folder, name);
        }

        private static string BigFile(string name)
        {
            string path = NewFile(name, string.Empty);
            File.WriteAllBytes(path, new byte[64 * 1024 * 1024]);
            return path;
        }

        private static List<string> Links(string html)
        {
            return Regex.Matches(html, "href=\"([^\"]+)\"").Cast<Match>().Select(match => match.Groups[1].Value).ToList();
        }

        private static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(name);
        }

        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                yield return control;
                foreach (Control child in All(control))
                    yield return child;
            }
        }

        private static void PumpUntil(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done() && DateTime.Now < end)
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Runs the action once on the UI thread when a visible form matching the test opens.
        /// </summary>
        private static void OnOpen(Func<Form, bool> match, Action<Form> action)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                Form form = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(one => one.Visible && match(one));
                if (form == null)
                    return;
                timer.Stop();
                timer.Dispose();
                action(form);
            };
            timer.Start();
        }

        private static void OnOpen<T>(Action<T> action) where T : Form
        {
            OnOpen(form => form is T, form => action((T)form));
        }

        private void OnMessageBox()
        {
            OnOpen(form => form.GetType().Name == "MessageBoxForm", form =>
            {
                messages_.Add(Field<string>(form, "msgbox_text"));
                form.BeginInvoke(new Action(() => form.DialogResult = DialogResult.OK));
            });
        }

        private static void OnOpenFileDialog(string[] files)
        {
            OnOpen(form => form.Text == "打开文件", form =>
            {
                All(form).OfType<ComboBox>().First(box => box.GetType() == typeof(ComboBox) && box.Text == string.Empty).Text =
                    string.Join(" ", files.Select(file => "\"" + file + "\""));
                All(form).OfType<Button>().Single(button => button.Text == "Open").PerformClick();
            });
        }
        #endregion
    }
}
