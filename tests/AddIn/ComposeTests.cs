using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MelbeNex;
using MelbeNex.Forms;
using MelbeNex.Models;
using Microsoft.Office.Tools.Ribbon;
using ServerHelper;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Tests
{
    /// <summary>
    /// Issue 5's compose ribbon jobs, with carol logged in.
    /// </summary>
    public class ComposeTests : AddInTest
    {
        public ComposeTests(AddInFixture fixture)
            : base(fixture)
        {
            // xUnit builds a new instance for each test, so this login runs before every test.
            // LogIn writes the fixture's shared setting data and asserts that the login worked.
            fixture.LogIn("carol", "carol123");
        }

        #region jobs
        [Fact]
        public void FromCloudListsTheTreeAndLinksTheChosenFileNumberedOnInTheMail()
        {
            Outlook.MailItem mail = NewMail("云端");
            LORibbonWriteMail ribbon = Compose(mail);
            PickLocal(ribbon, fixture_.NewFile("cloud.txt", "cloud content"));
            // The mail's cloud folder is read after the first local pick has uploaded cloud.txt
            // into it. The handler below then walks the cloud tree along this path to find that
            // file.
            string folder = MailSavePathManager.Instance.FindMailSavePathByMailItemObj(mail).SaveToSkyPath;

            // Walks down from the root node one path segment at a time, expanding each node on the
            // way. For "/a/b" the trim and split give "a" and then "b". The handler then checks
            // cloud.txt and presses OK.
            dialogs_.On<CloudExplorerForm>(form =>
            {
                TreeNode node = Ui.Field<TreeView>(form, "tvCloud").Nodes[0];
                foreach (string name in folder.Trim('/').Split('/'))
                {
                    node = node.Nodes.Cast<TreeNode>().Single(one => one.Text == name);
                    node.Expand();
                }
                node.Nodes.Cast<TreeNode>().Single(one => one.Text == "cloud.txt").Checked = true;
                Ui.Click(form, "btnOK");
            });
            Button(ribbon, "从网盘选择...").PerformClick();
            PickLocal(ribbon, fixture_.NewFile("next.txt", "next"));

            List<string> links = Links(mail.HTMLBody);
            // Three links in order: the local upload, the cloud pick of that same file, and
            // next.txt. The first two must therefore download the same content.
            Assert.Equal(new[] { "cloud content", "cloud content", "next" }, links.Select(link => new WebClient().DownloadString(link)));
            // Numbering runs on across ribbon jobs, so the cloud link gets 2 and the later local
            // pick gets 3, rather than starting again at 1.
            Assert.Equal(new[] { "1", "2", "3" }, Regex.Matches(mail.HTMLBody, "<p>([0-9]+)\\. <a").Cast<Match>().Select(match => match.Groups[1].Value));
        }

        [Fact]
        public void NewFolderIsMadeAndAnExistingNameGetsTheServersMessage()
        {
            Assert.Equal(DialogResult.OK, NewFolder("新文件夹"));
            // GetTreeInfo on "/" with "self" lists the user's own root. The new name must be there
            // as a directory at "/新文件夹".
            Assert.Contains(ServerMgr.Mgr.GetTreeInfo("/", string.Empty, "self", string.Empty, string.Empty), node => node.Paths == "/新文件夹" && node.Is_dir);

            // The second try with the same name does not end in OK. The server's message comes
            // through a message box, which Dialogs closes and keeps in Messages.
            Assert.NotEqual(DialogResult.OK, NewFolder("新文件夹"));
            Assert.Equal(new[] { "已有重名文件/文件夹存在" }, dialogs_.Messages);
        }

        [Fact]
        public void FromLocalUploadsEachFileWithProgressAndLinksItIntoTheBody()
        {
            Outlook.MailItem mail = NewMail("本地上传");
            LORibbonWriteMail ribbon = Compose(mail);
            // PickLocal waits here until the uploads end, so the asserts below see the final
            // state.
            UploadProgressForm form = PickLocal(ribbon, fixture_.NewFile("a.txt", "alpha"), fixture_.NewFile("b.txt", "beta"));

            Assert.False(Button(ribbon, "显示进度").Visible);
            // The finished tasks have left the list, while the label still counts both as done.
            Assert.Equal(0, form.GetListItemCount());
            Assert.Equal("2个任务中的2个已成功完成", Ui.Field<Label>(form, "labelProgress").Text);
            Assert.Equal(100, Ui.Field<MelbeNex.Controls.ProgressBarEx>(form, "pbProgress").Value);
            List<string> links = Links(mail.HTMLBody);
            // The two uploads may finish in either order, so the contents are sorted before
            // comparing.
            Assert.Equal(new[] { "alpha", "beta" }, links.Select(link => new WebClient().DownloadString(link)).OrderBy(text => text));
            // Both links go into one share mark, so the marker appears only once in the body.
            Assert.Single(Regex.Matches(mail.HTMLBody, "MelbeNexShareMark_"));
            Assert.Contains("<p>1. <a href=", mail.HTMLBody);
            Assert.Contains("<p>2. <a href=", mail.HTMLBody);
            // The share index is the number the next link will get: links 1 and 2 leave it at 3.
            Assert.Equal(3, Ui.Field<UploadWorker>(ribbon, "workerUpload_").GetShareIndex());
        }

        [Fact]
        public void FromLocalRefusesMoreThan30Files()
        {
            Outlook.MailItem mail = NewMail("太多");
            // 31 files, one over the limit. The refusal is collected as a message, and the mail
            // gets no link.
            dialogs_.OnFileDialog(Enumerable.Range(0, 31).Select(i => fixture_.NewFile("f" + i + ".txt", "x")).ToArray());
            Button(Compose(mail), "从本地选择...").PerformClick();

            Assert.Equal(new[] { "单次选择附件不能超过30个！" }, dialogs_.Messages);
            Assert.Empty(Links(mail.HTMLBody));
        }

        [Fact]
        public void CancelAllStopsTheUploadAndOneRowCancelRemovesItsTask()
        {
            Outlook.MailItem mail = NewMail("取消");
            LORibbonWriteMail ribbon = Compose(mail);
            // With wait false the test goes on while big1.bin, a 512 MiB file, is still uploading.
            UploadProgressForm form = PickLocal(ribbon, false, BigFile("big1.bin"), fixture_.NewFile("small.txt", "small"));
            Control row = Ui.All(form).OfType<MelbeNex.Controls.ListViewItemEx>().Single(item => item.FileName.EndsWith("big1.bin"));
            // The row's "×" cancels only the big file's task, so small.txt still uploads and gives
            // the only link.
            Ui.All(row).OfType<Button>().Single(button => button.Text == "×").PerformClick();
            WaitForUpload(ribbon);
            Assert.Equal(new[] { "small" }, Links(mail.HTMLBody).Select(link => new WebClient().DownloadString(link)));

            form = PickLocal(ribbon, false, BigFile("big2.bin"));
            // a second local pick while the upload runs starts nothing
            UploadWorker running = Ui.Field<UploadWorker>(ribbon, "workerUpload_");
            PickLocal(ribbon, false, fixture_.NewFile("late.txt", "late"));
            Assert.Same(running, Ui.Field<UploadWorker>(ribbon, "workerUpload_"));
            // The confirmation box is answered with OK by Dialogs, so the cancel goes through. The
            // mail's uploads then count as complete, and both the button and the form are hidden.
            Ui.Click(form, "btnCancelAll");
            Assert.Equal(new[] { "你确定要取消当前任务吗？" }, dialogs_.Messages);
            Assert.True(MailSavePathManager.Instance.FindMailSavePathByMailItemObj(mail).UploadComplete);
            Assert.False(Button(ribbon, "显示进度").Visible);
            Assert.False(form.Visible);
            WaitForUpload(ribbon);
            // The single link is still small.txt's from the first round: neither big2.bin nor
            // late.txt added one.
            Assert.Single(Links(mail.HTMLBody));
        }

        [Fact]
        public void ClosingTheProgressFormCancelsFailedTasks()
        {
            // The local path is a fresh GUID in the temp folder that does not exist, so the upload
            // fails and leaves an error task.
            ServerMgr.Mgr.Upload("/missing.txt", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            Ui.WaitFor(() => ServerMgr.Mgr.GetErrTask().Count > 0, "the upload of a missing file to fail");

            UploadProgressForm form = new UploadProgressForm();
            form.Show();
            // Closing through btnClose empties the list of failed tasks.
            Ui.Click(form, "btnClose");
            Assert.Empty(ServerMgr.Mgr.GetErrTask());
        }

        [Fact]
        public void UploadErrorsShowTheirMessageStopTheAnimationAndHideTheForm()
        {
            Outlook.MailItem mail = NewMail("错误");
            LORibbonWriteMail ribbon = Compose(mail);
            string tooLarge = fixture_.NewFile("large.bin", string.Empty);
            using (FileStream stream = File.OpenWrite(tooLarge))
                stream.SetLength(2L << 30);
            UploadProgressForm form = PickLocal(ribbon, false, tooLarge);
            // The error is reported from the upload, so the test first waits for its message, then
            // for the upload to end.
            Ui.WaitFor(() => dialogs_.Messages.Count == 1, "the error message");
            WaitForUpload(ribbon);
            Assert.Equal(new[] { "空间不足：文件大小超出剩余空间" }, dialogs_.Messages);
            Assert.False(form.Visible);
            Assert.False(Button(ribbon, "显示进度").Visible);

            // a folder of the file's name in the mail's folder: the server refuses the upload
            string folder = MailSavePathManager.Instance.FindMailSavePathByMailItemObj(mail).SaveToSkyPath;
            ServerMgr.Mgr.CreateFolder(folder + "/c.txt", string.Empty, string.Empty, string.Empty, "self", string.Empty, string.Empty);
            form = PickLocal(ribbon, false, fixture_.NewFile("c.txt", "c"));
            Ui.WaitFor(() => dialogs_.Messages.Count == 2, "the error message");
            WaitForUpload(ribbon);
            // This refusal gives a transfer message unlike the space message. It is checked with
            // Last because Messages now holds two.
            Assert.Equal("传输数据异常,请重试!", dialogs_.Messages.Last());
            Assert.False(form.Visible);
            Assert.False(Button(ribbon, "显示进度").Visible);
            // Neither failed upload left a link in the body.
            Assert.Empty(Links(mail.HTMLBody));
        }

        [Fact]
        public void ShowProgressShowsTheHiddenFormAgain()
        {
            Outlook.MailItem mail = NewMail("显示");
            LORibbonWriteMail ribbon = Compose(mail);
            UploadProgressForm form = PickLocal(ribbon, false, fixture_.NewFile("show.txt", "show"));
            // btnHide only hides the form. The upload goes on, and the ribbon's "显示进度" button
            // shows the same form again.
            Ui.Click(form, "btnHide");
            Assert.False(form.Visible);

            Button(ribbon, "显示进度").PerformClick();
            Assert.True(form.Visible);
            WaitForUpload(ribbon);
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
            // A second insert keeps the first mark: the Id is the same and the body has one
            // marker.
            ShareMark.InsertMailItemShareMark(mail, new ShareMark());
            Assert.Equal(mark.Id, ShareMark.FindShareMarkByMailItem(mail).Id);
            Assert.Single(Regex.Matches(mail.HTMLBody, "MelbeNexShareMark_"));

            // The name is HTML-escaped and followed by the size. With numbered false the second
            // link has no "2." prefix. Both links go inside the div whose id is MarkName, after
            // the "云附件：" heading.
            mail.HTMLBody = HtmlHelper.AddShareLink(mail.HTMLBody, mark, "http://h/1", "a<b>.txt", true, 1, "1.00 KB");
            mail.HTMLBody = HtmlHelper.AddShareLink(mail.HTMLBody, mark, "http://h/2", string.Empty, false, 2, null);
            Assert.Equal("<html><body><p>正文</p><div id=\"" + mark.MarkName + "\"><p>云附件：</p><p>1. <a href=\"http://h/1\">a&lt;b&gt;.txt</a> (1.00 KB)</p>" +
                "<p><a href=\"http://h/2\">http://h/2</a></p></div></body></html>", mail.HTMLBody);
        }

        /// <summary>
        /// The expected parts say that an empty subject gives "_大附件列表_". Each character not allowed
        /// in file names becomes a space, and only the first ten characters of the cleaned subject,
        /// "a b c d e ", are kept.
        /// </summary>
        [Theory]
        [InlineData("", "_大附件列表_")]
        [InlineData("短主题", "_短主题_")]
        [InlineData("a:b/c*d?e\"f<g>h|", "_a b c d e _")]
        public void MailFolderIsNamedFromTheSubjectAndKeptPerMail(string subject, string part)
        {
            Outlook.MailItem mail = NewMail(subject);
            LORibbonWriteMail ribbon = Compose(mail);
            // SaveMailPath is private and takes no arguments, so it is invoked by reflection.
            MethodInfo saveMailPath = typeof(LORibbonWriteMail).GetMethod("SaveMailPath", BindingFlags.NonPublic | BindingFlags.Instance);
            saveMailPath.Invoke(ribbon, null);
            string path = MailSavePathManager.Instance.FindMailSavePathByMailItemObj(mail).SaveToSkyPath;

            // Expected: the cloud root, a slash, a prefix with no slash, the subject part, and
            // then six lowercase hex characters.
            Assert.Matches("^" + Regex.Escape(LDServerApi.Inst.CloudRootPath + "/") + "[^/]+" + Regex.Escape(part) + "[0-9a-f]{6}$", path);
            // A second call must keep the path already made for this mail, so the same value stays
            // in cloudSavePath_.
            saveMailPath.Invoke(ribbon, null);
            Assert.Equal(path, Ui.Field<string>(ribbon, "cloudSavePath_"));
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

        /// <summary>
        /// Opens a compose window (the active one from now on) and loads its ribbon.
        /// </summary>
        private LORibbonWriteMail Compose(Outlook.MailItem mail)
        {
            Outlook.Inspector inspector = fixture_.Application.Inspectors.Add(mail);
            // Exactly one LORibbonWriteMail must load for the compose ribbon id, or Single throws.
            return fixture_.AddIn.Ribbons.LoadRibbons(inspector, "Microsoft.Outlook.Mail.Compose").OfType<LORibbonWriteMail>().Single();
        }

        private static RibbonButton Button(LORibbonWriteMail ribbon, string label)
        {
            // Buttons are found by label in the first group of the first tab. Single fails when a
            // label is missing or repeated.
            return ribbon.Tabs[0].Groups[0].Items.OfType<RibbonButton>().Single(button => button.Label == label);
        }

        private UploadProgressForm PickLocal(LORibbonWriteMail ribbon, params string[] files)
        {
            return PickLocal(ribbon, true, files);
        }

        /// <summary>
        /// "从本地选择..." in the active compose window with the files chosen in the file dialog.
        /// </summary>
        private UploadProgressForm PickLocal(LORibbonWriteMail ribbon, bool wait, params string[] files)
        {
            // The answer is registered before the click, because the click is what opens the file
            // dialog.
            dialogs_.OnFileDialog(files);
            Button(ribbon, "从本地选择...").PerformClick();
            if (wait)
                WaitForUpload(ribbon);
            // The form is read from the ribbon's current worker. After a pick that started
            // nothing, this is still the running worker's form.
            return Ui.Field<UploadProgressForm>(Ui.Field<UploadWorker>(ribbon, "workerUpload_"), "progressForm_");
        }

        /// <summary>
        /// Waits until the uploads of the ribbon's mail end and its worker thread is gone: the
        /// worker's last step loads the ribbon's image, which must not overlap the painting of the
        /// test's next window (libgdiplus under mono).
        /// </summary>
        private void WaitForUpload(LORibbonWriteMail ribbon)
        {
            UploadWorker worker = Ui.Field<UploadWorker>(ribbon, "workerUpload_");
            Outlook.MailItem mail = Ui.Field<Outlook.MailItem>(ribbon, "curMailItem_");
            // Both conditions are needed: the mail's uploads marked complete, and the worker's
            // thread gone.
            Ui.WaitFor(() => MailSavePathManager.Instance.FindMailSavePathByMailItemObj(mail).UploadComplete && !worker.IsWorking(),
                "the uploads of \"" + mail.Subject + "\"");
        }

        /// <summary>
        /// "新建文件夹" in the cloud explorer at its root: the name box opens empty, with 新建 disabled.
        /// </summary>
        private DialogResult NewFolder(string name)
        {
            // Stays None if the new-folder dialog is never answered.
            DialogResult result = DialogResult.None;
            dialogs_.On<CloudExplorerForm>(explorer =>
            {
                // Registered inside the explorer's handler, because NewFolderForm opens only from
                // the explorer's btnNewFolder.
                dialogs_.On<NewFolderForm>(dialog =>
                {
                    Assert.Equal(string.Empty, dialog.Name);
                    Assert.False(Ui.Field<Button>(dialog, "btnNew").Enabled);
                    dialog.Name = name;
                    Ui.Click(dialog, "btnNew");
                    dialog.WaitForCreateFolderCompelete();
                    result = dialog.DialogResult;
                    // On failure the dialog is closed here, so that btnCancel can then close the
                    // explorer.
                    if (dialog.DialogResult != DialogResult.OK)
                        dialog.Close();
                });
                Ui.Click(explorer, "btnNewFolder");
                Ui.Click(explorer, "btnCancel");
            });
            // ShowDialog blocks until the handler's btnCancel closes the explorer, and only then
            // is result returned.
            new CloudExplorerForm(true).ShowDialog();
            return result;
        }

        /// <summary>
        /// A sparse file, large enough to be still uploading when the test cancels it.
        /// </summary>
        private string BigFile(string name)
        {
            string path = fixture_.NewFile(name, string.Empty);
            using (FileStream stream = File.OpenWrite(path))
                stream.SetLength(512L << 20);
            return path;
        }

        private static List<string> Links(string html)
        {
            // Collects every double-quoted href value, in body order.
            return Regex.Matches(html, "href=\"([^\"]+)\"").Cast<Match>().Select(match => match.Groups[1].Value).ToList();
        }
        #endregion
    }
}
