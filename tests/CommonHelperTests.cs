/*
 * These xUnit tests check the helpers in CommonHelper and LDConfigure: numeric version comparison,
 * cloud path joining, byte-size formatting, logging when the log cannot be written, and config XML
 * loading. Two tests change state shared beyond the test, the log file on disk and the
 * LDDefaultConfig.Inst singleton. Both save what they touch first and put it back in a finally
 * block, so a failed assertion still leaves later runs unaffected.
 */
using System;
using System.IO;
using CommonHelper;
using LDConfigure;
using Xunit;

namespace Tests
{
    public class CommonHelperTests
    {
        /// <summary>
        /// The server version counts as new only when it is strictly greater, compared part by part
        /// as numbers. That is why 1.10 beats 1.2 even though "10" sorts before "2" as text, and
        /// why an equal, three-part or non-numeric server version gives false.
        /// </summary>
        [Theory]
        [InlineData("1.0.0.1", "1.0.0.2", true)]
        [InlineData("1.2.0.0", "1.10.0.0", true)]
        [InlineData("2.0.0.0", "1.9.9.9", false)]
        [InlineData("1.0.0.1", "1.0.0.1", false)]
        [InlineData("1.0.0.1", "1.0.1", false)]
        [InlineData("1.0.0.1", "1.0.0.x", false)]
        public void IsNewVersionComparesFourNumericParts(string current, string server, bool expected)
        {
            Assert.Equal(expected, Common.IsNewVersion(current, server));
        }

        /// <summary>
        /// A trailing slash on the parent and a leading slash on the child collapse into one
        /// separator. So "/a/" plus "/b" gives "/a/b", not "/a//b".
        /// </summary>
        [Theory]
        [InlineData("/outlook_CloudAttachments", "a.txt", "/outlook_CloudAttachments/a.txt")]
        [InlineData("/a/", "/b", "/a/b")]
        [InlineData("/", "b", "/b")]
        public void CombineCloudPathJoinsWithOneSlash(string parent, string child, string expected)
        {
            Assert.Equal(expected, Common.CombineCloudPath(parent, child));
        }

        /// <summary>
        /// The value is divided into the largest unit it fills at least once, with two decimals.
        /// For example, 1536 / 1024 = 1.5 gives "1.50 KB", while 1023 stays below 1024 and remains
        /// in bytes.
        /// </summary>
        [Theory]
        [InlineData(0L, "0.00 B")]
        [InlineData(1023L, "1023.00 B")]
        [InlineData(1536L, "1.50 KB")]
        [InlineData(1572864L, "1.50 MB")]
        [InlineData(1610612736L, "1.50 GB")]
        [InlineData(1649267441664L, "1.50 TB")]
        public void ToSizeStringPicksTheLargestWholeUnit(long size, string expected)
        {
            Assert.Equal(expected, Common.ToSizeString(size));
        }

        [Fact]
        public void ALogThatCannotBeWrittenIsPassedOver()
        {
            // a folder in the main log's place makes every write to it fail
            string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Evritra", "EvritraData", "OutlookLog", "log" + typeof(Logger).Assembly.GetName().Version + ".txt");
            // An existing log is moved aside so a directory can be created at that exact path, and
            // it is restored afterwards.
            if (File.Exists(log))
                File.Move(log, log + ".kept");
            Directory.CreateDirectory(log);
            try
            {
                // No assertion follows, so the test passes as long as writing the line throws
                // nothing.
                LoggerManager.Instance.Create(TypeEnum.LogFile, "test").Debugs("a line");
            }
            finally
            {
                // The directory must be removed before the kept file is moved back, because a move
                // onto a path that is still a directory would fail.
                Directory.Delete(log);
                if (File.Exists(log + ".kept"))
                    File.Move(log + ".kept", log);
            }
        }

        [Fact]
        public void ConfigXmlOverridesOnlyTheElementsItHolds()
        {
            LDDefaultConfig cfg = LDDefaultConfig.Inst;
            // These values are read before any LoadConfig call because every load changes the
            // shared singleton.
            string server = cfg.ServerAddressNoEndSlash, name = cfg.SoftwareName, title = cfg.SelectCloudFileWindowTitle;
            try
            {
                cfg.LoadConfig("<Config><ServerAddress>http://127.0.0.1:8093/</ServerAddress><OutlookType>private</OutlookType><EnableADLogin>yes</EnableADLogin><PluginSoftwareName>测试云</PluginSoftwareName></Config>");
                // The trailing slash is stripped for one property and kept for the other, so both
                // forms come from a single element.
                Assert.Equal("http://127.0.0.1:8093", cfg.ServerAddressNoEndSlash);
                Assert.Equal("http://127.0.0.1:8093/", cfg.ServerAddressWithEndSlash);
                Assert.Equal(OutlookType.PrivateCloud, cfg.CurrentType);
                Assert.False(cfg.EnableAdLogin);
                Assert.Equal("测试云", cfg.SoftwareName);
                // The window title had no element in the XML, so it keeps its earlier value.
                Assert.Equal(title, cfg.SelectCloudFileWindowTitle);

                // an unknown cloud type falls back to public; XML without a Config root changes nothing
                cfg.LoadConfig("<Config><OutlookType>other</OutlookType></Config>");
                // This root is not Config, so the address from the first load survives, as
                // asserted below.
                cfg.LoadConfig("<Settings><ServerAddress>http://elsewhere/</ServerAddress></Settings>");
                Assert.Equal(OutlookType.PublicCloud, cfg.CurrentType);
                Assert.Equal("http://127.0.0.1:8093", cfg.ServerAddressNoEndSlash);
            }
            finally
            {
                // Only the server, name and type are written back, because the title is never
                // overwritten by these loads.
                cfg.LoadConfig("<Config><ServerAddress>" + server + "</ServerAddress><PluginSoftwareName>" + name + "</PluginSoftwareName><OutlookType>public</OutlookType></Config>");
            }
        }
    }
}
