/*
 * Drives the settings window as a user would. SettingData properties are set as the form's
 * controls would set them, buttons are pressed with Ui.Click, and results are read from
 * SettingWorker, the shown sub-tab, the message list and files on disk. Each test starts logged
 * out, with reset setting data and the account tab showing, so Login presses the button of the
 * login sub-tab. Tests that change the proxy, the server address or the server's settings file
 * restore them in finally blocks so later tests see the earlier values. The last group checks the
 * underlying rules: apply-button state, size-step mapping and login expiry.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CommonHelper;
using DBHelper.Model;
using MelbeNex;
using MelbeNex.Forms;
using ServerHelper;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Issue 4's settings jobs through the settings form and ServerMgr, logged out at the start,
    /// with the settings form shown on the account tab.
    /// </summary>
    public class SettingsTests : AddInTest
    {
        public SettingsTests(AddInFixture fixture)
            : base(fixture)
        {
            fixture.LogOut();
            // Makes SettingData match the saved settings, which is why the apply button starts
            // disabled in the rules test below.
            Work.ResetSettingData();
            Work.SettingForm.Show();
            Work.SettingForm.SetSelectedTab(SettingForm.TabButtonName.User);
        }

        private SettingWorker Work
        {
            get { return SettingWorker.Work; }
        }

        private Control ShownTab()
        {
            // The visible sub-tab is the first control of panelMain, and tests check its type to
            // see which tab the form switched to.
            return Ui.Field<Panel>(Work.SettingForm, "panelMain").Controls[0];
        }

        private void Login(string user, string password, string timesid = "")
        {
            Work.SettingData.UserName = user;
            Work.SettingData.UserPassword = password;
            // The domain chosen for the login: in the tests below the empty default and "1"
            // succeed, while "9" is refused as an unknown domain.
            Work.SettingData.Timesid = timesid;
            Ui.Click(ShownTab(), "btnLogin");
        }

        private string VerifyCode(string user)
        {
            // Takes the last logged code for the user, so the code from the latest request is
            // used.
            return Regex.Matches(fixture_.ServerLog, @"verify code for " + user + @": (\d+)").Cast<Match>().Last().Groups[1].Value;
        }

        [Fact]
        public void ApplySavesAttachmentAndProxyOptionsForTheNextStart()
        {
            Login("alice", "alice123");
            Work.SettingForm.SetSelectedTab(SettingForm.TabButtonName.Attachment);
            // Step index 3 is 5 MB in the size steps (0, 0.5, 1, 5, ...), which is why
            // MinAttchmentSize reads 5.0 after the restart.
            Work.SettingData.SizeLimitIndex = 3;
            Work.SettingData.LinkIndateIndex = 2;
            Work.SettingData.IsNoProxy = false;
            Work.SettingData.IsAutoProxy = false;
            Work.SettingData.IsManualProxy = true;
            Work.SettingData.ProxyAddress = "127.0.0.1";
            Work.SettingData.ProxyPort = "8093";
            // These values differ from the saved ones, so the apply button is enabled before OK is
            // pressed.
            Assert.True(Work.SettingData.IsApplyButtonEnabled);
            Ui.Click(Work.SettingForm, "btnOK");
            try
            {
                // After the restart the values come from storage, so they show OK saved them; the
                // manual proxy comes back as a WebProxy on the given address and port.
                fixture_.Restart();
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
                // Switches back to the automatic proxy and applies it, so later server calls do
                // not go through the manual proxy.
                Work.ApplyServerSetting();
            }
        }

        [Fact]
        public void ATypeFilterClearedBackToItsHintNoLongerApplies()
        {
            Login("alice", "alice123");
            Work.SettingData.FileTypeFilter = ".doc";
            Ui.Click(Work.SettingForm, "btnOK");
            Assert.False(Work.IsFileTypeFilterOk("report.doc"));

            // the emptied box shows its hint text again
            Work.SettingForm.Show();
            // An emptied box holds its hint text, so saving that text has to clear the filter and
            // not store it as an extension.
            Work.SettingData.FileTypeFilter = "用逗号分开(例如:.doc,.xls)";
            Ui.Click(Work.SettingForm, "btnOK");
            Assert.True(Work.IsFileTypeFilterOk("report.doc"));
        }

        [Fact]
        public void LoginTabRefusesLogsInShowsUserInfoAndLogsOut()
        {
            // Three refused logins in order, caused by an empty user name, a wrong password and an
            // unknown domain. Each adds one message, and the login tab stays shown.
            Login("", "x");
            Login("alice", "wrong");
            Login("alice", "alice123", "9");
            Assert.Equal(new[] { "用户名不能为空。", "用户名或密码错误", "登录域不存在" }, dialogs_.Messages);
            Assert.IsType<SubSettingFormUserLogin>(ShownTab());

            Login("alice", "alice123", "1");
            Assert.True(Work.IsLogin);
            Assert.IsType<SubSettingFormUserInfo>(ShownTab());
            Assert.Equal("alice@example.com", Work.SettingData.UserEmail);
            Assert.Equal("示例公司", Work.SettingData.BelongCompany);
            // Spaces and ".00" are removed so the total matches whether it is written "100.00 MB"
            // or "100MB".
            Assert.EndsWith("/100MB", Work.SettingData.Capacity.Replace(" ", "").Replace(".00", ""));

            Ui.Click(ShownTab(), "btnLogout");
            Assert.False(Work.IsLogin);
            Assert.IsType<SubSettingFormUserLogin>(ShownTab());
        }

        [Fact]
        public void SecondFactorCountsDownAndLogsInWithTheRightCodeToAUserWithoutWeb()
        {
            Login("bob", "bob123");
            Assert.False(Work.IsLogin);
            SubFormAuth auth = Assert.IsType<SubFormAuth>(ShownTab());

            // Asking for a code disables the button and starts a countdown shown on the button
            // from 60.
            Ui.Click(auth, "btnGetCode");
            Button getCode = Ui.Field<Button>(auth, "btnGetCode");
            Assert.False(getCode.Enabled);
            Assert.Equal("60", getCode.Text);
            string code = VerifyCode("bob");

            // Chooses a code that cannot be the real one: 111111 if the logged code is 000000,
            // otherwise 000000.
            Work.SettingData.UserVerifyCode = code == "000000" ? "111111" : "000000";
            Ui.Click(auth, "btnVerify");
            Assert.False(Work.IsLogin);
            Work.SettingData.UserVerifyCode = code;
            Ui.Click(auth, "btnVerify");
            Assert.True(Work.IsLogin);
            Assert.IsType<SubSettingFormUserInfo>(ShownTab());
            Assert.Equal("bob@example.com", Work.SettingData.UserEmail);

            // bob's web access is off on the server
            Assert.False(fixture_.AddIn.isCanOpenWeb);
            Work.LoginWeb();
            // The first message comes from the refused code above, the second from LoginWeb.
            Assert.Equal(new[] { "验证码错误或已过期", "web访问已经被管理员禁止" }, dialogs_.Messages);
        }

        [Fact]
        public void LoginWebOpensTheJumpUrl()
        {
            Login("alice", "alice123");
            Assert.True(fixture_.AddIn.isCanOpenWeb);
            // Deleting the log first means only a new browser start can satisfy the wait, and the
            // trailing newline shows the line has been fully written.
            File.Delete(fixture_.BrowserLog);
            Work.LoginWeb();
            Ui.WaitFor(() => File.Exists(fixture_.BrowserLog) && File.ReadAllText(fixture_.BrowserLog).EndsWith("\n"), "xdg-open to start the browser (test.sh preloads build/liburlopen.so for it)", 10);
            Assert.StartsWith("http://127.0.0.1:8093/v2/api/server/jump?type=1&", File.ReadAllText(fixture_.BrowserLog));
        }

        [Fact]
        public void CheckForUpdatesTellsWhetherTheServerHasANewerVersion()
        {
            // The first check runs against the unchanged server. The settings file is then edited
            // while the server is stopped, so the restarted server reports version 99.0.0.0.
            ServerMgr.Mgr.GetNewVersion();
            string settings = Path.Combine(fixture_.DataFolder, "settings.json");
            string saved = File.ReadAllText(settings);
            fixture_.Server.Stop();
            File.WriteAllText(settings, saved.Replace("\"1.0.0.0\"", "\"99.0.0.0\""));
            fixture_.Server.Start();
            try
            {
                ServerMgr.Mgr.GetNewVersion();
            }
            finally
            {
                fixture_.Server.Stop();
                // The original file is written back with the server stopped, so the restart brings
                // back the old version for other tests.
                File.WriteAllText(settings, saved);
                fixture_.Server.Start();
            }
            // The messages come in call order: up to date for the first check, a new version for
            // the second.
            Assert.Equal("当前已是最新版本。", dialogs_.Messages[0]);
            Assert.StartsWith("发现新版本 99.0.0.0", dialogs_.Messages[1]);
        }

        [Fact]
        public void EachPartWritesItsLinesToTheLogFile()
        {
            Login("alice", "wrong");
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Evritra", "EvritraData", "OutlookLog");
            // All log*.txt files are read together, so lines from both classes are found whichever
            // file they were written to.
            string log = string.Join("\n", Directory.GetFiles(folder, "log*.txt").Select(File.ReadAllText));
            Assert.Contains("MelbeNex.ServerMgr", log);
            Assert.Contains("ServerHelper.Transfer", log);
        }

        [Fact]
        public void ChangedServerAddressAsksForANewLoginAndUnreachableServerFails()
        {
            Login("alice", "alice123");
            string address = Work.SettingData.ServerAddress;
            try
            {
                // Port 8094 has no server. Applying the new address logs the user out, and the
                // next login cannot connect.
                Work.SettingData.ServerAddress = "http://127.0.0.1:8094/";
                Work.ApplyServerSetting();
                Assert.False(Work.IsLogin);
                Assert.Equal("http://127.0.0.1:8094/", LDServerApi.Inst.HostUrl);
                Login("alice", "alice123");
                // The first message comes from applying the address and the second from the failed
                // login.
                Assert.Equal(new[] { MsgString.Relogin, MsgString.ConnectFail }, dialogs_.Messages);
            }
            finally
            {
                Work.SettingData.ServerAddress = address;
                Work.ApplyServerSetting();
            }
        }

        // The rules the jobs rest on.

        [Fact]
        public void ApplyButtonFollowsTheDifferenceFromTheSavedSettings()
        {
            SettingFormData data = Work.SettingData;
            Assert.False(data.IsApplyButtonEnabled);
            // Adding 1 and then 7 modulo 8 returns to the start (for example 7 → 0 → 7), which
            // shows the button follows a difference from the saved value and not whether anything
            // was touched.
            data.SizeLimitIndex = (data.SizeLimitIndex + 1) % 8;
            Assert.True(data.IsApplyButtonEnabled);
            data.SizeLimitIndex = (data.SizeLimitIndex + 7) % 8;
            Assert.False(data.IsApplyButtonEnabled);
            data.ServerAddress = "http://127.0.0.2:1/";
            // A changed server address enables the separate server-setting button, and
            // ResetSettingData turns both buttons off.
            Assert.True(data.IsEnableServerSettingButtonEnabled);
            Work.ResetSettingData();
            Assert.False(data.IsApplyButtonEnabled);
            Assert.False(data.IsEnableServerSettingButtonEnabled);
        }

        [Fact]
        public void SizeStepsMapBothWays()
        {
            UserModel um = new UserModel();
            // Each of the eight step values in MB survives the trip to the index and back; 3 is
            // not a step and maps to index 0.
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
        public void LoginExpiresAfterMaxLoginTimeSinceTheLastOperation()
        {
            // set first: the settings form reads IsLogin when it changes
            Work.LastOperationTime = DateTime.Now.AddHours(-Common.MaxLoginTime + 1);
            Work.IsLogin = true;
            Assert.True(Work.IsLogin);
            // At exactly MaxLoginTime hours since the last operation the login has expired, while
            // one hour less keeps it. The expiry shows one timeout message.
            Work.LastOperationTime = DateTime.Now.AddHours(-Common.MaxLoginTime);
            Assert.False(Work.IsLogin);
            Assert.Equal(new[] { "帐号登陆超时,请重新登陆!" }, dialogs_.Messages);
        }
    }
}
