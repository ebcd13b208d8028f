using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MelbeNex;
using Microsoft.Office.Tools.Outlook;
using Newtonsoft.Json.Linq;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Tests
{
    [CollectionDefinition("AddIn")]
    public class AddInCollection : ICollectionFixture<AddInFixture>
    {
    }

    /// <summary>
    /// One start for all add-in tests, as the host (stubs/OutlookHost) does it: the cloud server
    /// stand-in on 127.0.0.1:8093 (the address of Config.xml and VersionUrl.xml), the Outlook
    /// stand-in and ThisAddIn with its Startup, which sets up SettingWorker, ServerMgr and
    /// LDServerApi. Each test sets the state it needs (who is logged in, settings) itself.
    /// </summary>
    public class AddInFixture : IDisposable
    {
        public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "addintests_" + Guid.NewGuid().ToString("N"));
        public readonly CloudServer.Server Server;

        public AddInFixture()
        {
            string folder = Path.GetDirectoryName(typeof(AddInFixture).Assembly.Location);
            // VersionUrl.xml is read relative to the working folder, the add-in's folder
            Directory.SetCurrentDirectory(folder);
            // mono's file dialog opens in the desktop folder and refuses to open a file while that
            // folder is missing
            Directory.CreateDirectory(FilesFolder);
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", FilesFolder);
            // the system browser that xdg-open starts only writes down the address it is given
            File.WriteAllText(Path.Combine(FilesFolder, "browser.sh"), "echo \"$1\" >> \"" + BrowserLog + "\"\n");
            Environment.SetEnvironmentVariable("BROWSER", "sh " + Path.Combine(FilesFolder, "browser.sh"));

            // the stand-in's own users and carol, with room for the compose tests' large files
            Directory.CreateDirectory(DataFolder);
            JArray users = JArray.Parse(File.ReadAllText(Path.Combine(folder, "users.json")));
            users.Add(JObject.FromObject(new { name = "carol", password = "carol123", email = "carol@example.com", company = "c", quota = 1L << 30,
                secondFactor = false, webEnabled = true, uid = 1003, accountId = "1" }));
            File.WriteAllText(Path.Combine(DataFolder, "users.json"), users.ToString());
            // the stand-in of another run on this machine would answer in place of this one
            Ui.WaitFor(() => !Answers(8093), "port 8093 to be free of another run's server", 120, false);
            Server = new CloudServer.Server(DataFolder, 8093);
            Server.Start();
            Start();
        }

        public Outlook.Application Application { get; private set; }

        public ThisAddIn AddIn { get; private set; }

        public string ServerLog
        {
            get { return File.ReadAllText(Path.Combine(DataFolder, "server.log")); }
        }

        /// <summary>
        /// The addresses that the system browser was given, one a line.
        /// </summary>
        public string BrowserLog
        {
            get { return Path.Combine(FilesFolder, "browser.txt"); }
        }

        private string FilesFolder
        {
            get { return DataFolder + "_files"; }
        }

        /// <summary>
        /// Outlook starts again: the add-in shuts down, and a new Outlook (whose ItemSend the old
        /// add-in does not handle) starts a new one from the saved settings.
        /// </summary>
        public void Restart()
        {
            SettingWorker.Work.SettingForm.Hide();
            AddIn.OnShutdown();
            Start();
        }

        /// <summary>
        /// Logs in as the login tab does (ServerMgr.Login with the user and password of the form).
        /// </summary>
        public void LogIn(string user, string password)
        {
            SettingWorker.Work.SettingData.UserName = user;
            SettingWorker.Work.SettingData.UserPassword = password;
            SettingWorker.Work.SettingData.Timesid = string.Empty;
            Assert.True(ServerMgr.Mgr.Login(false), "login as " + user);
        }

        /// <summary>
        /// Logs out as the user-info tab's logout button does, and drops a login that waits for its
        /// second factor.
        /// </summary>
        public void LogOut()
        {
            SettingWorker.Work.IsLogin = false;
            SettingWorker.Work.IsNeedAuth = false;
            SettingWorker.Work.ClearAutoUploadAttachment();
        }

        /// <summary>
        /// A local file, in a folder of its own so that names can repeat.
        /// </summary>
        public string NewFile(string name, string text)
        {
            string path = Path.Combine(FilesFolder, Guid.NewGuid().ToString("N"), name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            AddIn.OnShutdown();
            Server.Stop();
            foreach (string folder in new[] { DataFolder, FilesFolder })
            {
                try
                {
                    Directory.Delete(folder, true);
                }
                catch (IOException)
                {
                }
            }
        }

        private static bool Answers(int port)
        {
            using (TcpClient client = new TcpClient())
            {
                try
                {
                    client.Connect(IPAddress.Loopback, port);
                }
                catch (SocketException)
                {
                    return false;
                }
            }
            Thread.Sleep(500);
            return true;
        }

        private void Start()
        {
            Application = new Outlook.Application("16.0.0.0");
            AddIn = new ThisAddIn(new Factory(Application));
            AddIn.OnStartup();
        }
    }

    /// <summary>
    /// A test of the add-in: the shared start, and the dialogs answered while the test runs.
    /// </summary>
    [Collection("AddIn")]
    public abstract class AddInTest : IDisposable
    {
        protected readonly AddInFixture fixture_;
        protected readonly Dialogs dialogs_ = new Dialogs();

        protected AddInTest(AddInFixture fixture)
        {
            fixture_ = fixture;
        }

        /// <summary>
        /// Hides the windows that the test left open (progress forms, the settings form).
        /// </summary>
        public void Dispose()
        {
            foreach (Form form in Dialogs.VisibleForms().Where(one => !one.InvokeRequired))
                form.Hide();
            dialogs_.Dispose();
        }
    }

    /// <summary>
    /// Answers the dialogs that the add-in shows while a test runs, on any thread: a message box is
    /// closed with OK and its text kept in Messages; a dialog given to On is handed to its action
    /// once; a modal dialog still open after the time limit is closed and named when the test ends,
    /// so that no test waits for ever.
    /// </summary>
    public sealed class Dialogs : IDisposable
    {
        public readonly List<string> Messages = new List<string>();

        public Dialogs()
        {
            timer_.Interval = 100;
            timer_.Tick += delegate { Tick(); };
            timer_.Start();
        }

        public void On<T>(Action<T> action) where T : Form
        {
            On(form => form is T, form => action((T)form));
        }

        public void On(Func<Form, bool> match, Action<Form> action)
        {
            handlers_.Add(new KeyValuePair<Func<Form, bool>, Action<Form>>(match, action));
        }

        /// <summary>
        /// The file dialog of "从本地选择..." returns the files.
        /// </summary>
        public void OnFileDialog(params string[] files)
        {
            On(form => form.Text == "打开文件", form =>
            {
                Ui.All(form).OfType<ComboBox>().First(box => box.GetType() == typeof(ComboBox) && box.Text == string.Empty).Text =
                    string.Join(" ", files.Select(file => "\"" + file + "\""));
                Ui.All(form).OfType<Button>().Single(button => button.Text == "Open").PerformClick();
            });
        }

        public void Dispose()
        {
            timer_.Dispose();
            Assert.True(left_.Count == 0, "left open: " + string.Join("; ", left_) + "; messages: " + string.Join("; ", Messages));
        }

        private void Tick()
        {
            foreach (Form form in VisibleForms())
            {
                KeyValuePair<Func<Form, bool>, Action<Form>> handler = handlers_.FirstOrDefault(one => one.Key(form));
                if (!answered_.Contains(form) && handler.Value != null)
                {
                    handlers_.Remove(handler);
                    Post(form, () => handler.Value(form));
                }
                else if (!answered_.Contains(form) && form.GetType().Name == "MessageBoxForm")
                {
                    Messages.Add(Ui.Field<string>(form, "msgbox_text"));
                    Post(form, () => form.DialogResult = DialogResult.OK);
                }
                else if (form.Modal && !seen_.ContainsKey(form))
                    seen_[form] = DateTime.Now;
                else if (form.Modal && DateTime.Now - seen_[form] > TimeSpan.FromSeconds(20))
                {
                    seen_[form] = DateTime.MaxValue;
                    Post(form, () => { throw new TimeoutException("not answered in 20 s"); });
                }
            }
        }

        public static List<Form> VisibleForms()
        {
            try
            {
                return System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(form => form.Visible).ToList();
            }
            catch (InvalidOperationException)
            {
                // another thread opened or closed a form meanwhile
                return new List<Form>();
            }
        }

        /// <summary>
        /// Runs the answer on the form's thread, outside the timer (which does not tick again while
        /// its handler runs), so that a dialog shown by an answer is answered too.
        /// </summary>
        private void Post(Form form, Action action)
        {
            answered_.Add(form);
            form.BeginInvoke(new Action(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    left_.Add(form.GetType().Name + " \"" + form.Text + "\" (" + ex.Message + ")");
                    form.DialogResult = DialogResult.Cancel;
                }
            }));
        }

        private readonly System.Windows.Forms.Timer timer_ = new System.Windows.Forms.Timer();
        private readonly List<KeyValuePair<Func<Form, bool>, Action<Form>>> handlers_ = new List<KeyValuePair<Func<Form, bool>, Action<Form>>>();
        private readonly HashSet<Form> answered_ = new HashSet<Form>();
        private readonly Dictionary<Form, DateTime> seen_ = new Dictionary<Form, DateTime>();
        private readonly List<string> left_ = new List<string>();
    }

    public static class Ui
    {
        /// <summary>
        /// Pumps the UI thread's messages (unless told not to) until done, and fails when it takes
        /// too long.
        /// </summary>
        public static void WaitFor(Func<bool> done, string what, int seconds = 30, bool pump = true)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end)
                    Assert.Fail("waited " + seconds + " s in vain for " + what);
                if (pump)
                    System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        public static void Click(object owner, string button)
        {
            Field<Button>(owner, button).PerformClick();
        }

        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                yield return control;
                foreach (Control child in All(control))
                    yield return child;
            }
        }
    }
}
