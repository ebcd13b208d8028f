using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CommonHelper;
using DBHelper.Model;
using MelbeNex;
using MelbeNex.Forms;
using Microsoft.Office.Tools.Outlook;
using ServerHelper;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Tests
{
    /// <summary>
    /// Issue 4's settings jobs through ThisAddIn's start, the settings form and ServerMgr, against
    /// the cloud server stand-in on 127.0.0.1:8093 (the address of Config.xml and VersionUrl.xml).
    /// </summary>
    public class SettingsTests : IDisposable
    {
        private readonly string data_ = Path.Combine(Path.GetTempPath(), "settingstests_" + Guid.NewGuid().ToString("N"));
        private readonly CloudServer.Server server_;
        private readonly List<string> messages_ = new List<string>();
        private SettingWorker Work { get { return SettingWorker.Work; } }

        public SettingsTests()
        {
            // VersionUrl.xml is read relative to the working folder, the add-in's folder.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(typeof(SettingsTests).Assembly.Location));
            server_ = new CloudServer.Server(data_, 8093);
            server_.Start();
        }

        public void Dispose()
        {
            server_.Stop();
        }

        private ThisAddIn Start(bool logout = true)
        {
            if (Work.SettingForm != null)
                Work.SettingForm.Hide();
            ThisAddIn addIn = new ThisAddIn(new Factory(new Outlook.Application("16.0.0.0")));
            addIn.OnStartup();
            if (logout)
                Work.IsLogin = false;
            // Without an app domain of its own the runner's folder is the app base, so Config.xml
            // may not be read: the server tab points the add-in at the stand-in.
            if (Work.AdvSettingModel.ServerAddress != "http://127.0.0.1:8093/")
            {
                Work.IsLogin = false;
                Work.SettingData.ServerAddress = "http://127.0.0.1:8093/";
                Work.ApplyServerSetting();
            }
            Work.IsNeedAuth = false;
            Work.SettingForm.Show();
            Work.SettingForm.SetSelectedTab(SettingForm.TabButtonName.User);
            return addIn;
        }

        /// <summary>
        /// Runs the action, closing each message box it shows and keeping the box's text.
        /// </summary>
        private void Run(Action action)
        {
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    messages_.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                    form.Close();
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
            }
        }

        private static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
        }

        private static void Click(object owner, string button)
        {
            ((Button)Field(owner, button)).PerformClick();
        }

        private Control ShownTab()
        {
            return ((Panel)Field(Work.SettingForm, "panelMain")).Controls[0];
        }

        private void Login(string user, string password, string timesid = "")
        {
            Work.SettingData.UserName = user;
            Work.SettingData.UserPassword = password;
            Work.SettingData.Timesid = timesid;
            Run(() => Click(ShownTab(), "btnLogin"));
        }

        [Fact]
        public void StartLogsInAgainAsTheSavedUser()
        {
            Start();
            Login("alice", "alice123");
            Assert.True(Work.IsLogin);

            Start(false);
            Assert.True(Work.IsLogin);
            Assert.Equal("alice", Work.UserModel.UserName);
            Assert.Equal("alice@example.com", Work.CurrentUserInfo.Email);
        }

        [Fact]
        public void ApplySavesAttachmentAndProxyOptionsForTheNextStart()
        {
            Start();
            Login("alice", "alice123");
            Work.SettingForm.SetSelectedTab(SettingForm.TabButtonName.Attachment);
            Work.SettingData.SizeLimitIndex = 3;
            Work.SettingData.LinkIndateIndex = 2;
            Work.SettingData.IsNoProxy = false;
            Work.SettingData.IsAutoProxy = false;
            Work.SettingData.IsManualProxy = true;
            Work.SettingData.ProxyAddress = "127.0.0.1";
            Work.SettingData.ProxyPort = "8093";
            Assert.True(Work.SettingData.IsApplyButtonEnabled);
            Run(() => Click(Work.SettingForm, "btnOK"));
            try
            {
                Start();
                Assert.Equal(3, Work.SettingData.SizeLimitIndex);
                Assert.Equal(2, Work.SettingData.LinkIndateIndex);
                Assert.True(Work.SettingData.IsManualProxy);
                Assert.Equal(new Uri("http://127.0.0.1:8093/"), ((WebProxy)LDServerApi.Inst.Proxy).Address);
                Assert.Equal(5.0, Work.UserModel.MinAttchmentSize);
            }
            finally
            {
                Work.SettingData.IsManualProxy = false;
                Work.SettingData.IsAutoProxy = true;
                Work.ApplyServerSetting();
            }
        }

        [Fact]
        public void LoginTabRefusesLogsInShowsUserInfoAndLogsOut()
        {
            Start();
            Login("", "x");
            Login("alice", "wrong");
            Login("alice", "alice123", "9");
            Assert.Equal(new[] { "用户名不能为空。", "用户名或密码错误", "登录域不存在" }, messages_);
            Assert.IsType<SubSettingFormUserLogin>(ShownTab());

            Login("alice", "alice123", "1");
            Assert.True(Work.IsLogin);
            Assert.IsType<SubSettingFormUserInfo>(ShownTab());
            Assert.Equal("alice@example.com", Work.SettingData.UserEmail);
            Assert.Equal("示例公司", Work.SettingData.BelongCompany);
            Assert.EndsWith("/100MB", Work.SettingData.Capacity.Replace(" ", "").Replace(".00", ""));

            Click(ShownTab(), "btnLogout");
            Assert.False(Work.IsLogin);
            Assert.IsType<SubSettingFormUserLogin>(ShownTab());
        }

        [Fact]
        public void SecondFactorCountsDownAndLogsInWithTheRightCode()
        {
            Start();
            Login("bob", "bob123");
            Assert.False(Work.IsLogin);
            SubFormAuth auth = Assert.IsType<SubFormAuth>(ShownTab());

            Click(auth, "btnGetCode");
            Button getCode = (Button)Field(auth, "btnGetCode");
            Assert.False(getCode.Enabled);
            Assert.Equal("60", getCode.Text);
            string code = Regex.Match(File.ReadAllText(Path.Combine(data_, "server.log")), @"verify code for bob: (\d+)").Groups[1].Value;

            Work.SettingData.UserVerifyCode = code == "000000" ? "111111" : "000000";
            Run(() => Click(auth, "btnVerify"));
            Assert.Equal(new[] { "验证码错误或已过期" }, messages_);
            Assert.False(Work.IsLogin);

            Work.SettingData.UserVerifyCode = code;
            Run(() => Click(auth, "btnVerify"));
            Assert.True(Work.IsLogin);
            Assert.IsType<SubSettingFormUserInfo>(ShownTab());
            Assert.Equal("bob@example.com", Work.SettingData.UserEmail);
        }

        [Fact]
        public void CheckForUpdatesTellsWhetherTheServerHasANewerVersion()
        {
            Start();
            Run(() => ServerMgr.Mgr.GetNewVersion());
            server_.Stop();
            File.WriteAllText(Path.Combine(data_, "settings.json"), File.ReadAllText(Path.Combine(data_, "settings.json")).Replace("\"1.0.0.0\"", "\"99.0.0.0\""));
            server_.Start();
            Run(() => ServerMgr.Mgr.GetNewVersion());
            Assert.Equal("当前已是最新版本。", messages_[0]);
            Assert.StartsWith("发现新版本 99.0.0.0", messages_[1]);
        }

        [Fact]
        public void LoginWebFollowsTheServersWebAccess()
        {
            ThisAddIn addIn = Start();
            Login("alice", "alice123");
            Assert.True(addIn.isCanOpenWeb);
            Work.LoginWeb();
            Assert.Contains("/v2/api/server/jump?type=0", File.ReadAllText(Path.Combine(data_, "server.log")));

            Click(ShownTab(), "btnLogout");
            Login("bob", "bob123");
            Run(() => Click(ShownTab(), "btnGetCode"));
            Work.SettingData.UserVerifyCode = Regex.Match(File.ReadAllText(Path.Combine(data_, "server.log")), @"verify code for bob: (\d+)").Groups[1].Value;
            Run(() => Click(ShownTab(), "btnVerify"));
            Assert.False(addIn.isCanOpenWeb);
            Run(() => Work.LoginWeb());
            Assert.Equal(new[] { "web访问已经被管理员禁止" }, messages_);
        }

        [Fact]
        public void EachPartWritesItsLinesToTheLogFile()
        {
            Start();
            Login("alice", "alice123");
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Evritra", "EvritraData", "OutlookLog");
            string log = string.Join("\n", Directory.GetFiles(folder, "log*.txt").Select(f => File.ReadAllText(f)));
            Assert.Contains("MelbeNex.ServerMgr", log);
            Assert.Contains("ServerHelper.Transfer", log);
        }

        // The rules the jobs rest on.

        [Fact]
        public void ApplyButtonFollowsTheDifferenceFromTheSavedSettings()
        {
            Start();
            SettingFormData data = Work.SettingData;
            Assert.False(data.IsApplyButtonEnabled);
            data.SizeLimitIndex = (data.SizeLimitIndex + 1) % 8;
            Assert.True(data.IsApplyButtonEnabled);
            data.SizeLimitIndex = (data.SizeLimitIndex + 7) % 8;
            Assert.False(data.IsApplyButtonEnabled);
            data.ServerAddress = "http://127.0.0.2:1/";
            Assert.True(data.IsEnableServerSettingButtonEnabled);
            Work.ResetSettingData();
            Assert.False(data.IsApplyButtonEnabled);
            Assert.False(data.IsEnableServerSettingButtonEnabled);
        }

        [Fact]
        public void SizeStepsMapBothWays()
        {
            Start();
            UserModel um = new UserModel();
            foreach (double size in new[] { 0, 0.5, 1, 5, 10, 20, 50, 100 })
            {
                um.MinAttchmentSize = size;
                Work.SettingData.UpdateFrom(um);
                UserModel back = new UserModel();
                Work.UpdateToUserModel(back);
                Assert.Equal(size, back.MinAttchmentSize);
            }
            um.MinAttchmentSize = 3;
            Work.SettingData.UpdateFrom(um);
            Assert.Equal(0, Work.SettingData.SizeLimitIndex);
        }

        [Fact]
        public void FiltersKeepListedTypesAndSmallFilesOutOfTheCloud()
        {
            Start();
            Work.UserModel = new UserModel { FileType = true, FileFilter = ".DOC, .xls", MinAttchmentSize = 5, MaxAttchmentSize = -1 };
            Assert.False(Work.IsFileTypeFilterOk("report.doc"));
            Assert.True(Work.IsFileTypeFilterOk("report.pdf"));
            Assert.True(Work.IsFileTypeFilterOk("README"));
            Assert.False(Work.IsSizeFilterOk(4 * 1024 * 1024));
            Assert.True(Work.IsSizeFilterOk(6L * 1024 * 1024 * 1024));
            Work.UserModel.MaxAttchmentSize = 10;
            Assert.False(Work.IsSizeFilterOk(11 * 1024 * 1024));
            Work.UserModel.FileType = false;
            Assert.True(Work.IsFileTypeFilterOk("report.doc"));
        }

        [Fact]
        public void LoginExpiresAfterMaxLoginTimeSinceTheLastOperation()
        {
            Start();
            Work.IsLogin = true;
            Work.LastOperationTime = DateTime.Now.AddHours(-Common.MaxLoginTime + 1);
            Assert.True(Work.IsLogin);
            Work.LastOperationTime = DateTime.Now.AddHours(-Common.MaxLoginTime);
            bool login = true;
            Run(() => login = Work.IsLogin);
            Assert.False(login);
            Assert.Equal(new[] { "帐号登陆超时,请重新登陆!" }, messages_);
        }

        [Fact]
        public void ChangedServerAddressAsksForANewLoginAndUnreachableServerFails()
        {
            Start();
            Login("alice", "alice123");
            string address = Work.SettingData.ServerAddress;
            try
            {
                Work.SettingData.ServerAddress = "http://127.0.0.1:8094/";
                Run(() => Work.ApplyServerSetting());
                Assert.False(Work.IsLogin);
                Assert.Equal("http://127.0.0.1:8094/", LDServerApi.Inst.HostUrl);
                Login("alice", "alice123");
                Assert.Equal(new[] { MsgString.Relogin, MsgString.ConnectFail }, messages_);
            }
            finally
            {
                Work.SettingData.ServerAddress = address;
                Work.ApplyServerSetting();
            }
        }
    }
}
