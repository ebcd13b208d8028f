/*
 * Checks that restarting after a login brings back the saved user as logged in, together with the
 * Outlook version, the user's details and the one server domain. It also checks that the ribbon
 * loader gives the explorer window the explorer ribbon and a compose inspector the mail-writing
 * ribbon, each labelled with the configured software name, and that no message box appears.
 */
using System.Linq;
using CommonHelper;
using MelbeNex;
using Microsoft.Office.Tools.Ribbon;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Tests
{
    public class HostTests : AddInTest
    {
        public HostTests(AddInFixture fixture)
            : base(fixture)
        {
        }

        [Fact]
        public void StartLogsTheSavedUserInAgainAndEachWindowGetsItsRibbon()
        {
            fixture_.LogIn("alice", "alice123");
            // The assertions below read the state after the add-in has started again, so they
            // cover what the login left behind.
            fixture_.Restart();

            Assert.Equal("16.0.0.0", Common.OutLookVersion);
            Assert.Equal(OutlookEnum.VERSION_2016, fixture_.AddIn.OutlookVersion);
            Assert.True(SettingWorker.Work.IsLogin);
            Assert.Equal("alice", SettingWorker.Work.UserModel.UserName);
            Assert.Equal("alice@example.com", SettingWorker.Work.CurrentUserInfo.Email);
            Assert.Equal("127.0.0.1", ServerMgr.Mgr.Domains.Single().Host);

            Outlook.Application application = fixture_.Application;
            // LoadRibbons is asked for one ribbon id, and Single fails the test if that id yields
            // no ribbon or more than one.
            RibbonBase explorer = fixture_.AddIn.Ribbons.LoadRibbons(application.ActiveExplorer(), "Microsoft.Outlook.Explorer").Single();
            Assert.IsType<LORibbonExplorer>(explorer);
            Assert.Equal(Common.Cfg.SoftwareName, explorer.Tabs[0].Groups[0].Label);
            Outlook.Inspector inspector = application.Inspectors.Add(new Outlook.MailItem(application));
            RibbonBase compose = fixture_.AddIn.Ribbons.LoadRibbons(inspector, "Microsoft.Outlook.Mail.Compose").Single();
            Assert.IsType<LORibbonWriteMail>(compose);
            Assert.Equal(Common.Cfg.SoftwareName, compose.Tabs[0].Groups[0].Label);
            Assert.Empty(dialogs_.Messages);
        }
    }
}
