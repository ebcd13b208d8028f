using System;
using System.IO;
using System.Linq;
using CommonHelper;
using MelbeNex;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Ribbon;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Tests
{
    public class HostTests
    {
        [Fact]
        public void StartupInitsTheSettingsAndEachWindowGetsItsRibbon()
        {
            CloudServer.Server server = new CloudServer.Server(Path.Combine(Path.GetTempPath(), "hosttests_" + Guid.NewGuid().ToString("N")), 8093);
            server.Start();
            try
            {
                Outlook.Application application = new Outlook.Application("15.0.4420.1017");
                ThisAddIn addIn = new ThisAddIn(new Factory(application));
                addIn.OnStartup();

                Assert.Equal("15.0.4420.1017", Common.OutLookVersion);
                Assert.Equal(OutlookEnum.VERSION_2013, addIn.OutlookVersion);
                Assert.NotNull(SettingWorker.Work.UserModel);
                Assert.NotNull(SettingWorker.Work.SettingForm);

                RibbonBase explorer = addIn.Ribbons.LoadRibbons(application.ActiveExplorer(), "Microsoft.Outlook.Explorer").Single();
                Assert.IsType<LORibbonExplorer>(explorer);
                Assert.Equal(Common.Cfg.SoftwareName, explorer.Tabs[0].Groups[0].Label);

                Outlook.Inspector inspector = application.Inspectors.Add(new Outlook.MailItem(application));
                RibbonBase compose = addIn.Ribbons.LoadRibbons(inspector, "Microsoft.Outlook.Mail.Compose").Single();
                Assert.IsType<LORibbonWriteMail>(compose);
                Assert.Equal(Common.Cfg.SoftwareName, compose.Tabs[0].Groups[0].Label);
                addIn.OnShutdown();
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
