/*
 * Drives the add-in's send path with Outlook mail items built by the tests. A mail's attachments
 * go out either as cloud links in the body or as plain attachments, and each test checks the sent
 * flag, the attachment count left and the file contents fetched back through the links. The
 * constructor logs in and sets the shared user model so that every attachment qualifies and
 * sending needs no prompt; each test then turns the prompt, a filter or the login on or off before
 * calling Send. The filter rules are also called directly on SettingWorker.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DBHelper;
using DBHelper.Model;
using MelbeNex;
using MelbeNex.Forms;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Tests
{
    /// <summary>
    /// Issue 6's send jobs through ThisAddIn's send handler, with alice logged in and cloud
    /// attachments on for every attachment, sent by the stored choice without a prompt.
    /// </summary>
    public class SendTests : AddInTest
    {
        /// <summary>
        /// The model SettingWorker.Work holds after the login; the tests set its properties before
        /// each send.
        /// </summary>
        private readonly UserModel um_;
        /// <summary>
        /// Counts the send prompts answered in this instance; xUnit makes a new instance for each
        /// test case, so every test starts at 0.
        /// </summary>
        private int prompts_;

        public SendTests(AddInFixture fixture)
            : base(fixture)
        {
            fixture.LogIn("alice", "alice123");
            um_ = SettingWorker.Work.UserModel;
            um_.AttachmentType = true;
            um_.AutoTransfer = false;
            um_.SendMailTip = false;
            // The stored choice used when no prompt is shown; the don't-ask-again test shows that
            // answering normal send stores false here.
            um_.SendMailType = true;
            um_.FileType = false;
            // A minimum of 0 and a maximum of -1 (no maximum, as the size test below shows) let
            // attachments of any size through.
            um_.MinAttchmentSize = 0;
            um_.MaxAttchmentSize = -1;
        }

        [Fact]
        public void CloudSendPutsLinksThatFetchTheFilesInPlaceOfTheAttachments()
        {
            Outlook.MailItem mail = NewMail("a.txt");
            mail.Send();
            // Ui.WaitFor polls until Sent is true, so the assertions do not run before the cloud
            // send has finished.
            Ui.WaitFor(() => mail.Sent, "the mail to be sent");

            Assert.Equal(0, mail.Attachments.Count);
            Assert.Equal("content of a.txt", FetchLinks(mail).Single());
        }

        /// <summary>
        /// Cloud send goes out with no attachment left, normal send goes out keeping its one
        /// attachment, and closing the prompt leaves the mail unsent with its attachment.
        /// </summary>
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
            // A closed prompt never sets Sent, so waiting on it would only run until the wait
            // gives up.
            if (sent)
                Ui.WaitFor(() => mail.Sent, "the mail to be sent");

            Assert.Equal(1, prompts_);
            Assert.Equal(sent, mail.Sent);
            Assert.Equal(attachmentsLeft, mail.Attachments.Count);
        }

        [Fact]
        public void DontAskAgainStoresTheChoiceThatDecidesNextTime()
        {
            um_.SendMailTip = true;
            Outlook.MailItem mail = NewMail("c.txt");
            // Normal send with the checkbox ticked should store both the prompt flag and the send
            // type as false, which the next lines read back from the database.
            Answer("btnNormalSend", true);
            mail.Send();
            try
            {
                // No wait here, unlike the cloud sends: a normal send is expected to be finished
                // when Send returns.
                Assert.True(mail.Sent);
                UserModel saved = SQLiteHelper.Instance.IsExistUser("alice");
                Assert.False(saved.SendMailTip);
                Assert.False(saved.SendMailType);

                Outlook.MailItem next = NewMail("d.txt");
                // The handler is set only to catch a prompt; prompts_ still at 1 shows none
                // appeared, and the stored normal choice kept the attachment on the mail.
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
                // Writes the restored flags back to the database, because the answer above changed
                // the stored user.
                SQLiteHelper.Instance.Updata(um_);
            }
        }

        /// <summary>
        /// Each case removes one condition of the cloud path: a matching type filter, any
        /// attachment, the cloud option or the login. In each case the mail goes out as it is and
        /// no prompt is shown.
        /// </summary>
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
                // The list uses mixed case and spaces, and ".TXT" still matches e.txt.
                um_.FileFilter = ".doc, .TXT";
            }
            if (reason == "cloud off")
                um_.AttachmentType = false;
            if (reason == "logged out")
                fixture_.LogOut();
            Answer("btnClose", false);
            mail.Send();

            Assert.Equal(0, prompts_);
            Assert.True(mail.Sent);
            // Only the mail built without files has no attachment; in every other case its one
            // attachment stays.
            Assert.Equal(reason == "no attachment" ? 0 : 1, mail.Attachments.Count);
        }

        [Fact]
        public void AutoUploadStartsOnAddAndIsNotRepeatedAtSend()
        {
            um_.AutoTransfer = true;
            // Watching for new attachments has to be started explicitly, and an added attachment
            // is then tracked by the mail's hash code together with the Outlook attachment.
            SettingWorker.Work.StartAutoUploadAttachment();
            Outlook.MailItem mail = new Outlook.MailItem(fixture_.Application);
            fixture_.Application.Inspectors.Add(mail);
            Outlook.Attachment attachment = mail.Attachments.Add(NewFile("auto.txt"));
            EvritraAttachmentItem item = EvritraAttachments.Instance.FindAttachmentItem(mail.GetHashCode(), attachment);
            Assert.NotNull(item);
            // The send waits until the automatic upload has finished, so it can use the uploaded
            // file.
            Ui.WaitFor(() => item.UploadState == UploadStates.Uploaded, "the automatic upload");

            mail.Send();
            Ui.WaitFor(() => mail.Sent, "the mail to be sent");
            Assert.Equal("content of auto.txt", FetchLinks(mail).Single());
            // Exactly one stored auto.txt under the server data folder shows the send did not
            // upload the file a second time.
            Assert.Single(Directory.GetFiles(fixture_.DataFolder, "auto.txt", SearchOption.AllDirectories));

            SettingWorker.Work.ClearAutoUploadAttachment();
            Outlook.MailItem other = new Outlook.MailItem(fixture_.Application);
            fixture_.Application.Inspectors.Add(other);
            Outlook.Attachment manual = other.Attachments.Add(NewFile("manual.txt"));
            // After ClearAutoUploadAttachment, a newly added attachment is no longer tracked.
            Assert.Null(EvritraAttachments.Instance.FindAttachmentItem(other.GetHashCode(), manual));
        }

        /// <summary>
        /// The listed extensions match regardless of case and surrounding spaces. A name without an
        /// extension passes, and a null filter with the type filter off lets everything through.
        /// </summary>
        [Theory]
        [InlineData(".DOC, .xls", "report.doc", false)]
        [InlineData(" .doc ,.xls ", "TABLE.XLS", false)]
        [InlineData(".doc,.xls", "notes.txt", true)]
        [InlineData(".doc", "README", true)]
        [InlineData(null, "report.doc", true)]
        public void TheTypeFilterRejectsListedExtensionsInAnyCaseAndSpacing(string filter, string name, bool ok)
        {
            um_.FileType = filter != null;
            um_.FileFilter = filter;
            Assert.Equal(ok, SettingWorker.Work.IsFileTypeFilterOk(name));
        }

        /// <summary>
        /// 1048575 bytes is one byte under 1 MB (1048576), so it fails a 1 MB minimum, and
        /// 1099511627776 (1024^4) passes with no maximum. 5242880 is exactly 5 × 1048576 and passes
        /// a 5 MB maximum while one byte more fails, so the maximum is inclusive.
        /// </summary>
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

        /// <summary>
        /// With no file names the mail has no attachments, which the no-attachment case relies on.
        /// </summary>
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
            // The content is "content of " plus the name, and FetchLinks results are compared with
            // that text.
            return fixture_.NewFile(name, "content of " + name);
        }

        /// <summary>
        /// Clicks the named control of the send prompt once it shows (a prompt is counted).
        /// </summary>
        private void Answer(string button, bool dontAskAgain)
        {
            dialogs_.On<SendMailTipForm>(form =>
            {
                prompts_++;
                // Ticking cbShowTip is the don't-ask-again answer, as the stored false flags in
                // the test above show.
                if (dontAskAgain)
                    Ui.Field<CheckBox>(form, "cbShowTip").Checked = true;
                Ui.Click(form, button);
            });
        }

        private static string[] FetchLinks(Outlook.MailItem mail)
        {
            using (WebClient client = new WebClient())
            {
                // Takes every link to the local server's /link/ path from the body, in body order,
                // and downloads each one as UTF-8 text; a body without such links gives an empty
                // array.
                return Regex.Matches(mail.HTMLBody, "href=\"(http://127\\.0\\.0\\.1:8093/link/[^\"]+)\"").Cast<Match>()
                    .Select(m => Encoding.UTF8.GetString(client.DownloadData(m.Groups[1].Value))).ToArray();
            }
        }
    }
}
