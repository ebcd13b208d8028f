using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using DBHelper;
using DBHelper.Model;
using MelbeNex;
using MelbeNex.Forms;
using Microsoft.Office.Tools.Outlook;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Tests
{
    /// <summary>
    /// The add-in started in the host stand-in, with alice logged in on the server stand-in.
    /// </summary>
    public class SendFixture : IDisposable
    {
        public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "sendtests_" + Guid.NewGuid().ToString("N"));
        public readonly CloudServer.Server Server;
        public readonly Outlook.Application Application = new Outlook.Application("16.0.0.0");
        public readonly ThisAddIn AddIn;

        public SendFixture()
        {
            Server = new CloudServer.Server(DataFolder, 8093);
            Server.Start();
            AddIn = new ThisAddIn(new Factory(Application));
            AddIn.OnStartup();
            SettingWorker.Work.SettingData.UserName = "alice";
            SettingWorker.Work.SettingData.UserPassword = "alice123";
            ServerMgr.Mgr.Login(false);
        }

        public void Dispose()
        {
            AddIn.OnShutdown();
            Server.Stop();
        }
    }

    public class SendTests : IClassFixture<SendFixture>, IDisposable
    {
        private readonly SendFixture fixture_;
        private readonly UserModel um_;
        private System.Windows.Forms.Timer timer_ = new System.Windows.Forms.Timer();
        private int prompts_;
        private string button_;
        private bool dontAskAgain_;

        public SendTests(SendFixture fixture)
        {
            fixture_ = fixture;
            Assert.True(SettingWorker.Work.IsLogin);
            um_ = SettingWorker.Work.UserModel;
            um_.AttachmentType = true;
            um_.AutoTransfer = false;
            um_.SendMailTip = false;
            um_.SendMailType = true;
            um_.FileType = false;
            um_.MinAttchmentSize = 0;
            um_.MaxAttchmentSize = -1;
            timer_.Interval = 200;
            timer_.Tick += Timer_Tick;
        }

        public void Dispose()
        {
            timer_.Dispose();
        }

        [Fact]
        public void CloudSendPutsLinksThatFetchTheFilesInPlaceOfTheAttachments()
        {
            Outlook.MailItem mail = NewMail("a.txt");
            mail.Send();
            WaitFor(() => mail.Sent);

            Assert.Equal(0, mail.Attachments.Count);
            Assert.Equal("content of a.txt", FetchLinks(mail).Single());
        }

        [Theory]
        [InlineData("btnCloudSend", true, 0)]
        [InlineData("btnNormalSend", true, 1)]
        [InlineData("btnClose", false, 1)]
        public void TheSendPromptDecides(string button, bool sent, int attachmentsLeft)
        {
            um_.SendMailTip = true;
            Outlook.MailItem mail = NewMail("b.txt");
            Answer(button, false);
            mail.Send();
            if (sent)
                WaitFor(() => mail.Sent);

            Assert.Equal(1, prompts_);
            Assert.Equal(sent, mail.Sent);
            Assert.Equal(attachmentsLeft, mail.Attachments.Count);
        }

        [Fact]
        public void DontAskAgainStoresTheChoiceThatDecidesNextTime()
        {
            um_.SendMailTip = true;
            Outlook.MailItem mail = NewMail("c.txt");
            Answer("btnNormalSend", true);
            mail.Send();
            try
            {
                Assert.True(mail.Sent);
                UserModel saved = SQLiteHelper.Instance.IsExistUser("alice");
                Assert.False(saved.SendMailTip);
                Assert.False(saved.SendMailType);

                Outlook.MailItem next = NewMail("d.txt");
                Answer("btnClose", false);
                next.Send();
                Assert.Equal(1, prompts_);
                Assert.True(next.Sent);
                Assert.Equal(1, next.Attachments.Count);
            }
            finally
            {
                // the other tests of this run start from the stored defaults
                um_.SendMailTip = um_.SendMailType = true;
                SQLiteHelper.Instance.Updata(um_);
            }
        }

        [Theory]
        [InlineData("filtered")]
        [InlineData("no attachment")]
        [InlineData("cloud off")]
        [InlineData("logged out")]
        public void OtherMailsGoAsTheyAreWithoutPrompt(string reason)
        {
            um_.SendMailTip = true;
            Outlook.MailItem mail = reason == "no attachment" ? NewMail() : NewMail("e.txt");
            if (reason == "filtered")
            {
                um_.FileType = true;
                um_.FileFilter = ".doc, .TXT";
            }
            if (reason == "cloud off")
                um_.AttachmentType = false;
            if (reason == "logged out")
                SettingWorker.Work.IsLogin = false;
            try
            {
                Answer("btnClose", false);
                mail.Send();
            }
            finally
            {
                SettingWorker.Work.IsLogin = true;
            }

            Assert.Equal(0, prompts_);
            Assert.True(mail.Sent);
            Assert.Equal(reason == "no attachment" ? 0 : 1, mail.Attachments.Count);
        }

        [Fact]
        public void AutoUploadStartsOnAddAndIsNotRepeatedAtSend()
        {
            um_.AutoTransfer = true;
            SettingWorker.Work.StartAutoUploadAttachment();
            Outlook.MailItem mail = new Outlook.MailItem(fixture_.Application);
            fixture_.Application.Inspectors.Add(mail);
            Outlook.Attachment attachment = mail.Attachments.Add(NewFile("auto.txt"));
            EvritraAttachmentItem item = EvritraAttachments.Instance.FindAttachmentItem(mail.GetHashCode(), attachment);
            Assert.NotNull(item);
            WaitFor(() => item.UploadState == UploadStates.Uploaded);

            mail.Send();
            WaitFor(() => mail.Sent);
            Assert.Equal("content of auto.txt", FetchLinks(mail).Single());
            Assert.Single(Directory.GetFiles(fixture_.DataFolder, "auto.txt", SearchOption.AllDirectories));

            SettingWorker.Work.ClearAutoUploadAttachment();
            Outlook.MailItem other = new Outlook.MailItem(fixture_.Application);
            fixture_.Application.Inspectors.Add(other);
            Outlook.Attachment manual = other.Attachments.Add(NewFile("manual.txt"));
            Assert.Null(EvritraAttachments.Instance.FindAttachmentItem(other.GetHashCode(), manual));
        }

        [Theory]
        [InlineData(".DOC, .xls", "report.doc", false)]
        [InlineData(" .doc ,.xls ", "TABLE.XLS", false)]
        [InlineData(".doc,.xls", "notes.txt", true)]
        [InlineData(".doc", "README", true)]
        public void TheTypeFilterRejectsListedExtensionsInAnyCaseAndSpacing(string filter, string name, bool ok)
        {
            um_.FileType = true;
            um_.FileFilter = filter;
            Assert.Equal(ok, SettingWorker.Work.IsFileTypeFilterOk(name));
        }

        [Theory]
        [InlineData(1, -1, 1048575, false)]
        [InlineData(1, -1, 1099511627776, true)]
        [InlineData(0, 5, 5242880, true)]
        [InlineData(0, 5, 5242881, false)]
        public void TheSizeLimitsAreInMegabytesWithMinusOneAsNoMaximum(double min, double max, double bytes, bool ok)
        {
            um_.MinAttchmentSize = min;
            um_.MaxAttchmentSize = max;
            Assert.Equal(ok, SettingWorker.Work.IsSizeFilterOk(bytes));
        }

        private Outlook.MailItem NewMail(params string[] files)
        {
            Outlook.MailItem mail = new Outlook.MailItem(fixture_.Application);
            mail.Subject = "send test";
            mail.HTMLBody = "<html><body><p>hi</p></body></html>";
            foreach (string file in files)
                mail.Attachments.Add(NewFile(file));
            return mail;
        }

        private string NewFile(string name)
        {
            string folder = Path.Combine(fixture_.DataFolder + "_files", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, "content of " + name);
            return path;
        }

        /// <summary>
        /// Clicks the named control of the send prompt once it shows (a prompt is counted).
        /// </summary>
        private void Answer(string button, bool dontAskAgain)
        {
            button_ = button;
            dontAskAgain_ = dontAskAgain;
            timer_.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            SendMailTipForm form = System.Windows.Forms.Application.OpenForms.OfType<SendMailTipForm>().FirstOrDefault();
            if (form == null || !form.Visible)
                return;
            timer_.Stop();
            prompts_++;
            if (dontAskAgain_)
                ((CheckBox)form.Controls.Find("cbShowTip", true)[0]).Checked = true;
            ((Button)form.Controls.Find(button_, true)[0]).PerformClick();
        }

        private static void WaitFor(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!done() && DateTime.Now < end)
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.True(done());
        }

        private static string[] FetchLinks(Outlook.MailItem mail)
        {
            using (WebClient client = new WebClient())
            {
                return Regex.Matches(mail.HTMLBody, "href=\"(http://127\\.0\\.0\\.1:8093/link/[^\"]+)\"").Cast<Match>()
                    .Select(m => Encoding.UTF8.GetString(client.DownloadData(m.Groups[1].Value))).ToArray();
            }
        }
    }
}
