/*
 * Calls the shared LDServerApi.Inst directly against a local cloud server started by the class
 * fixture. It covers password and second-factor login, creating and listing folders, uploading
 * with task polling, share links and the quota check. The fixture sets host, cache and proxy once,
 * and every test logs in first, which sets the session and UserID used by later calls. Results
 * come back as a TransferResult: its Code holds success, named errors or numeric statuses such as
 * 401, 404 and 409, and its Response holds JSON that the tests deserialize.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using ServerHelper;
using ServerHelper.Enum;
using ServerHelper.JsonModel;
using ServerHelper.Structs;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The server calls of the jobs, through LDServerApi -> LDTransfer -> Transfer (and the transfer
    /// engine for uploads), against the cloud server stand-in started on a free local port.
    /// </summary>
    public class CloudServerTests : IClassFixture<CloudServerTests.Fixture>
    {
        public class Fixture : IDisposable
        {
            public Fixture()
            {
                DataFolder = Path.Combine(Path.GetTempPath(), "cloud" + Guid.NewGuid().ToString("N"));
                // Port 0 makes the system pick a free port, and the listener is stopped right away
                // so the server can bind that port.
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                server_ = new CloudServer.Server(DataFolder, port);
                server_.Start();
                LDServerApi.Inst.HostUrl = "http://127.0.0.1:" + port + "/";
                LDServerApi.Inst.CachePath = Path.Combine(DataFolder, "cache");
                // A null proxy makes calls go straight to the loopback server.
                LDServerApi.Inst.Proxy = null;
            }

            public string DataFolder { get; private set; }

            public void Dispose()
            {
                server_.Stop();
                // Removes the whole data folder, including the server log, the cache and uploaded
                // files.
                Directory.Delete(DataFolder, true);
            }

            private CloudServer.Server server_;
        }

        public CloudServerTests(Fixture fixture)
        {
            fixture_ = fixture;
        }

        [Fact]
        public void LoginChecksThePasswordAndOpensASession()
        {
            TransferResult wrong = Login("alice", "wrong");
            // A wrong password gives 401, with the server's message in ErrInfo.
            Assert.Equal((ErrorCode)401, wrong.Code);
            Assert.Equal("用户名或密码错误", wrong.ErrInfo.Message);

            TransferResult right = Login("alice", "alice123");
            Assert.Equal(ErrorCode.Success, right.Code);
            // A successful login returns a ParamS beginning with "S=" and sets UserID to the
            // account's id.
            Assert.StartsWith("S=", right.ParamS);
            Assert.Equal("1001", LDServerApi.Inst.UserID);
            Assert.Contains("示例公司", LDServerApi.Inst.GetAccountInfo().Response);
            // After a login, TLS 1.2 is among the enabled protocols.
            Assert.True(ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Tls12));

            // a certificate server that answers with a web page fails the login, and throws nothing
            LDServerApi.Inst.HostCertificate = LDServerApi.Inst.HostUrl + "language/set/";
            // Turns certificate use on against a page that returns HTML rather than JSON; the
            // finally block turns it off again so other logins go through normally.
            LDServerApi.Inst.IsUsedCertificate = true;
            try
            {
                Assert.Equal(ErrorCode.CertificationErrorJsonFail, Login("alice", "alice123").Code);
            }
            finally
            {
                LDServerApi.Inst.IsUsedCertificate = false;
            }
        }

        [Fact]
        public void SecondFactorLoginNeedsTheCodeFromTheServerLog()
        {
            TransferResult first = Login("bob", "bob123");
            Assert.Equal(ErrorCode.Success, first.Code);
            // For a second-factor account the first step succeeds with a token, and the user's
            // session comes only after the code check.
            Assert.NotEmpty(JsonConvert.DeserializeObject<ResponseLogin>(first.Response).evritra_token);
            Assert.Equal(ErrorCode.Success, LDServerApi.Inst.LoginGetVerifyCode("bob", string.Empty).Code);
            // The code is read from the server's log, taking the last match for the latest
            // request.
            string code = Regex.Matches(File.ReadAllText(Path.Combine(fixture_.DataFolder, "server.log")), @"verify code for bob: (\d{6})").Cast<Match>().Last().Groups[1].Value;

            // A code that cannot be the real one (000001 if the real one is 000000, otherwise
            // 000000) is refused with 401.
            Assert.Equal((ErrorCode)401, LDServerApi.Inst.LoginWithVerifyCode("bob", code == "000000" ? "000001" : "000000").Code);
            Assert.Equal(ErrorCode.Success, LDServerApi.Inst.LoginWithVerifyCode("bob", code).Code);
            Assert.Equal("1002", LDServerApi.Inst.UserID);

            // a later login without a second factor opens its own session again
            Assert.Equal(ErrorCode.Success, Login("alice", "alice123").Code);
            Assert.Equal("1001", LDServerApi.Inst.UserID);
        }

        [Fact]
        public void FoldersAreListedAndASameNameIsRefused()
        {
            Login("alice", "alice123");
            // The GUID suffix keeps the name unique, so the first create succeeds and the second
            // hits the name clash (409).
            string path = "/文件夹" + Guid.NewGuid().ToString("N");
            Assert.Equal(ErrorCode.Success, LDServerApi.Inst.CreateFolder(path, "", "", "", "self", "", "").Code);
            TransferResult again = LDServerApi.Inst.CreateFolder(path, "", "", "", "self", "", "");
            Assert.Equal((ErrorCode)409, again.Code);
            Assert.Equal("已有重名文件/文件夹存在", again.ErrInfo.Message);

            TransferResult tree = LDServerApi.Inst.GetTreeInfo("/", "", "self", "", "");
            Assert.Equal(ErrorCode.Success, tree.Code);
            var content = JsonConvert.DeserializeObject<ListingJson>(tree.Response).Content;
            Assert.True(content.Single(n => n.Paths == path).Is_dir);
            // A path under the new folder that was never created gives 404.
            Assert.Equal((ErrorCode)404, LDServerApi.Inst.GetTreeInfo(path + "/missing", "", "self", "", "").Code);
        }

        [Fact]
        public void AnUploadedFileIsFetchedByItsShareLinkUntilItExpires()
        {
            Login("alice", "alice123");
            byte[] bytes = Encoding.UTF8.GetBytes("cloud attachment " + Guid.NewGuid());
            string local = Path.Combine(fixture_.DataFolder, "local.txt");
            File.WriteAllBytes(local, bytes);
            string cloudPath = "/outlook_CloudAttachments/报告 " + Guid.NewGuid().ToString("N") + ".txt";
            // Used space before the upload, so the exact growth can be checked afterwards.
            long used = JsonConvert.DeserializeObject<ResponseUserInfo>(LDServerApi.Inst.GetUserInfo().Response).Used;

            Assert.Equal(ErrorCode.Success, LDServerApi.Inst.UploadAuth(cloudPath, bytes.Length, "").Code);
            string taskId = LDServerApi.Inst.Upload(cloudPath, local);
            TaskInfo task = null;
            // Polls up to 100 times at 100 ms, about 10 seconds, until the task reaches at least
            // StateFinished. A poll without news of this task keeps the state last seen.
            for (int i = 0; i < 100 && (task == null || task.State < TaskState.StateFinished); i++)
            {
                Thread.Sleep(100);
                task = LDServerApi.Inst.GetTaskChanged().LastOrDefault(t => t.Task_Id == taskId) ?? task;
            }
            Assert.Equal(TaskState.StateFinished, task.State);
            Assert.Equal(cloudPath, task.Box_file.Path);
            // Used space grows by exactly the file's byte count.
            Assert.Equal(used + bytes.Length, JsonConvert.DeserializeObject<ResponseUserInfo>(LDServerApi.Inst.GetUserInfo().Response).Used);

            // With DateTime.MaxValue as expiry the link returns the same bytes that were uploaded.
            ShareLinkJson link = JsonConvert.DeserializeObject<ShareLinkJson>(LDServerApi.Inst.CreateLink(cloudPath, DateTime.MaxValue, "self", task.Box_file.Neid, "").Response);
            WebClient web = new WebClient { Proxy = null };
            Assert.Equal(bytes, web.DownloadData(link.url));

            ShareLinkJson expired = JsonConvert.DeserializeObject<ShareLinkJson>(LDServerApi.Inst.CreateLink(cloudPath, DateTime.Today.AddDays(-1), "self", task.Box_file.Neid, "").Response);
            // A link that expired yesterday returns a body with state 410 instead of the file.
            Assert.Contains("\"state\":410", Encoding.UTF8.GetString(web.DownloadData(expired.url)));
        }

        [Fact]
        public void UploadAuthIsRefusedOverTheFreeQuota()
        {
            Login("alice", "alice123");
            long quota = JsonConvert.DeserializeObject<ResponseUserInfo>(LDServerApi.Inst.GetUserInfo().Response).Quota;
            // One byte over the free quota is refused at authorization with FileTooLarge.
            Assert.Equal(ErrorCode.FileTooLarge, LDServerApi.Inst.UploadAuth("/outlook_CloudAttachments/big.bin", quota + 1, "").Code);
        }

        /// <summary>
        /// Logs in as the add-in does: the password RSA-encrypted with the server's public key.
        /// </summary>
        private static TransferResult Login(string user, string password)
        {
            // The key is read as XML from the server's JSON reply, and Encrypt with false uses
            // PKCS#1 v1.5 padding before the result is Base64-encoded.
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(JsonConvert.DeserializeObject<ResponseRsaPublicKey>(LDServerApi.Inst.GetRsaPublicKey().Response).Public_key);
            return LDServerApi.Inst.Login(user, Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(password), false)), false);
        }

        /// <summary>
        /// Only the Content array of the tree reply is read here; Json.NET skips any other fields
        /// by default.
        /// </summary>
        private class ListingJson
        {
            public TreeNodeJson[] Content { get; set; }
        }

        private Fixture fixture_;
    }
}
