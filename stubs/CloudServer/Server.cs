// Stands in for the cloud storage server that the add-in talks to through LDTransfer and Transfer
// (ServerHelper): HTTP on 127.0.0.1, users from users.json, settings from settings.json, files
// under <dataFolder>/storage/<user>/, sessions in memory (cookie X-EVRITRA-SESS-ID and S).
// This file: listener, request log, users, sessions, storage paths and JSON answers.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    public partial class Server
    {
        public Server(string dataFolder, int port)
        {
            dataFolder_ = Path.GetFullPath(dataFolder);
            port_ = port;
        }

        public void Start()
        {
            Directory.CreateDirectory(dataFolder_);
            Directory.CreateDirectory(StorageRoot);
            users_ = JsonConvert.DeserializeObject<List<User>>(File.ReadAllText(DataFile("users.json")));
            settings_ = JObject.Parse(File.ReadAllText(DataFile("settings.json")));
            string linksFile = Path.Combine(dataFolder_, "links.json");
            links_ = File.Exists(linksFile) ? JsonConvert.DeserializeObject<List<Link>>(File.ReadAllText(linksFile)) : new List<Link>();
            LoadRsaKey();

            listener_ = new TcpListener(IPAddress.Loopback, port_);
            // a restart on the same port must not wait for the last connections' TIME_WAIT
            listener_.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener_.Start();
            Thread thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Start();
            Log("listening on http://127.0.0.1:" + port_ + "/ data " + dataFolder_);
        }

        public void Stop()
        {
            listener_.Stop();
        }

        #region Listener

        // A plain HTTP/1.1 listener (one request per connection): mono's HttpListener answers 411
        // by itself to the POSTs without a body that mono's HttpWebRequest sends without a
        // Content-Length.
        private void Listen()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener_.AcceptTcpClient();
                }
                catch (Exception)
                {
                    break;
                }
                ThreadPool.QueueUserWorkItem(delegate { Handle(client); });
            }
        }

        private void Handle(TcpClient client)
        {
            using (client)
            {
                try
                {
                    client.ReceiveTimeout = 30000;
                    NetworkStream stream = client.GetStream();
                    Request request = Request.Read(stream);
                    if (request == null)
                    {
                        return;
                    }
                    Reply reply;
                    try
                    {
                        reply = Dispatch(request);
                    }
                    catch (Exception ex)
                    {
                        reply = Error(500, "server_error", ex.Message);
                    }
                    Log(request.Method + " " + request.RawUrl + " -> " + reply.Summary);
                    StringBuilder head = new StringBuilder();
                    head.Append("HTTP/1.1 " + reply.Status + (reply.Status == 302 ? " Found" : " OK") + "\r\n");
                    head.Append("Content-Type: " + reply.ContentType + "\r\nContent-Length: " + reply.Body.Length + "\r\nConnection: close\r\n");
                    foreach (string cookie in reply.Cookies)
                    {
                        head.Append("Set-Cookie: " + cookie + "\r\n");
                    }
                    if (reply.Location != null)
                    {
                        head.Append("Location: " + reply.Location + "\r\n");
                    }
                    byte[] headBytes = Encoding.UTF8.GetBytes(head.Append("\r\n").ToString());
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(reply.Body, 0, reply.Body.Length);
                }
                catch (Exception ex)
                {
                    Log("connection failed: " + ex.Message);
                }
            }
        }

        private void Log(string line)
        {
            line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + line;
            lock (logLock_)
            {
                Console.WriteLine(line);
                File.AppendAllText(Path.Combine(dataFolder_, "server.log"), line + Environment.NewLine);
            }
        }

        /// <summary>
        /// Request line, headers and the body's length; the body is read from Stream.
        /// </summary>
        private class Request
        {
            public string Method;
            public string RawUrl;
            public NameValueCollection Headers = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
            public NetworkStream Stream;
            public long Length;

            public static Request Read(NetworkStream stream)
            {
                List<byte> bytes = new List<byte>();
                while (bytes.Count < 4 || bytes[bytes.Count - 4] != '\r' || bytes[bytes.Count - 3] != '\n' || bytes[bytes.Count - 2] != '\r' || bytes[bytes.Count - 1] != '\n')
                {
                    int b = stream.ReadByte();
                    if (b < 0)
                    {
                        return null;
                    }
                    bytes.Add((byte)b);
                }
                string[] lines = Encoding.UTF8.GetString(bytes.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                string[] first = lines[0].Split(' ');
                Request request = new Request { Method = first[0], RawUrl = first.Length > 1 ? first[1] : "/", Stream = stream };
                foreach (string line in lines.Skip(1))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0)
                    {
                        request.Headers.Add(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
                    }
                }
                long.TryParse(request.Headers["Content-Length"], out request.Length);
                if (request.Length > 0 && string.Equals(request.Headers["Expect"], "100-continue", StringComparison.OrdinalIgnoreCase))
                {
                    byte[] go = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                    stream.Write(go, 0, go.Length);
                }
                return request;
            }

            public void CopyBody(Stream to)
            {
                byte[] buffer = new byte[64 * 1024];
                for (long left = Length; left > 0; )
                {
                    int read = Stream.Read(buffer, 0, (int)Math.Min(buffer.Length, left));
                    if (read <= 0)
                    {
                        throw new IOException("body ended early");
                    }
                    to.Write(buffer, 0, read);
                    left -= read;
                }
            }

            public string BodyText()
            {
                MemoryStream body = new MemoryStream();
                CopyBody(body);
                return Encoding.UTF8.GetString(body.ToArray());
            }
        }

        #endregion

        #region Data files

        /// <summary>
        /// A data file from the data folder; the default one beside the program is copied there
        /// when it is missing.
        /// </summary>
        private string DataFile(string name)
        {
            string file = Path.Combine(dataFolder_, name);
            if (!File.Exists(file))
            {
                File.Copy(Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), name), file);
            }
            return file;
        }

        private void LoadRsaKey()
        {
            string keyFile = Path.Combine(dataFolder_, "rsakey.xml");
            rsa_ = new RSACryptoServiceProvider(2048);
            rsa_.PersistKeyInCsp = false;
            if (File.Exists(keyFile))
            {
                rsa_.FromXmlString(File.ReadAllText(keyFile));
            }
            else
            {
                File.WriteAllText(keyFile, rsa_.ToXmlString(true));
            }
        }

        private void SaveLinks()
        {
            File.WriteAllText(Path.Combine(dataFolder_, "links.json"), JsonConvert.SerializeObject(links_, Formatting.Indented));
        }

        private string StorageRoot
        {
            get { return Path.Combine(dataFolder_, "storage"); }
        }

        #endregion

        #region Users and sessions

        private User FindUser(string slug)
        {
            if (string.IsNullOrEmpty(slug))
            {
                return null;
            }
            // "email:" and "mobile:" prefixes are what the shared-out login form sends.
            int colon = slug.IndexOf(':');
            if (slug.StartsWith("email:") || slug.StartsWith("mobile:"))
            {
                slug = slug.Substring(colon + 1);
            }
            return users_.FirstOrDefault(u => string.Equals(u.Name, slug, StringComparison.OrdinalIgnoreCase)
                || string.Equals(u.Email, slug, StringComparison.OrdinalIgnoreCase));
        }

        private Session NewSession(User user)
        {
            Session session = new Session { User = user, Id = RandomHex(16), S = RandomHex(16) };
            sessions_[session.Id] = session;
            return session;
        }

        /// <summary>
        /// The session of a request: the cookie X-EVRITRA-SESS-ID or the query parameter S.
        /// </summary>
        private Session FindSession(Request request, NameValueCollection query)
        {
            Session session;
            string id = null;
            if (request.Headers["Cookie"] != null)
            {
                string header = request.Headers["Cookie"];
                int at = header.IndexOf(SessionCookie + "=");
                if (at >= 0)
                {
                    id = header.Substring(at + SessionCookie.Length + 1).Split(';')[0].Trim();
                }
            }
            if (id != null && sessions_.TryGetValue(id, out session))
            {
                return session;
            }
            string s = query["S"];
            return string.IsNullOrEmpty(s) ? null : sessions_.Values.FirstOrDefault(x => x.S == s);
        }

        private static string RandomHex(int bytes)
        {
            byte[] data = new byte[bytes];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(data);
            }
            return string.Concat(data.Select(b => b.ToString("x2")));
        }

        private static long NowMs()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
        }

        #endregion

        #region Storage

        /// <summary>
        /// "/a//b/" -> "/a/b"; null when a segment would leave the user's folder.
        /// </summary>
        private static string CloudPath(string path)
        {
            string[] parts = (path ?? string.Empty).Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Any(p => p == "." || p == ".."))
            {
                return null;
            }
            return "/" + string.Join("/", parts);
        }

        private string LocalPath(User user, string cloudPath)
        {
            string root = Path.Combine(StorageRoot, user.Name);
            Directory.CreateDirectory(root);
            return Path.Combine(new[] { root }.Concat(cloudPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)).ToArray());
        }

        private long UsedSpace(User user)
        {
            string root = Path.Combine(StorageRoot, user.Name);
            return Directory.Exists(root) ? new DirectoryInfo(root).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0;
        }

        /// <summary>
        /// A stable node id made from the owner and the path.
        /// </summary>
        private static string NodeId(User user, string cloudPath)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(user.Name + ":" + cloudPath));
                return (BitConverter.ToInt64(hash, 0) & 0x1FFFFFFFFFFFFF).ToString();
            }
        }

        private static string Revision(FileSystemInfo info)
        {
            return info.LastWriteTimeUtc.Ticks.ToString("x");
        }

        private static string ParentPath(string cloudPath)
        {
            int at = cloudPath.LastIndexOf('/');
            return at <= 0 ? "/" : cloudPath.Substring(0, at);
        }

        private static string SizeText(long bytes)
        {
            if (bytes < 1024)
            {
                return bytes + " B";
            }
            if (bytes < 1024 * 1024)
            {
                return (bytes / 1024.0).ToString("0.#") + " KB";
            }
            if (bytes < 1024L * 1024 * 1024)
            {
                return (bytes / 1024.0 / 1024).ToString("0.#") + " MB";
            }
            return (bytes / 1024.0 / 1024 / 1024).ToString("0.#") + " GB";
        }

        #endregion

        #region Answers

        private static Reply Json(object value, string summary = "ok")
        {
            string text = JsonConvert.SerializeObject(value, new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat });
            return new Reply { Body = Encoding.UTF8.GetBytes(text), Summary = summary };
        }

        /// <summary>
        /// The agreed error answer: HTTP 200 with {"type":"error","state":N,"code":..,"message":..}.
        /// </summary>
        private static Reply Error(int state, string code, string message)
        {
            return Json(new { type = "error", state = state, code = code, message = message }, "error " + state + " " + message);
        }

        private static Reply Page(string title, string body)
        {
            string html = "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + HttpUtility.HtmlEncode(title) + "</title></head><body><h1>"
                + HttpUtility.HtmlEncode(title) + "</h1>" + body + "</body></html>";
            return new Reply { Body = Encoding.UTF8.GetBytes(html), ContentType = "text/html; charset=utf-8", Summary = "page " + title };
        }

        private class Reply
        {
            public int Status = 200;
            public string ContentType = "application/json; charset=utf-8";
            public byte[] Body = new byte[0];
            public List<string> Cookies = new List<string>();
            public string Location;
            public string Summary = "ok";
        }

        #endregion

        private class User
        {
            public string Name;
            public string Password;
            public string Email;
            public string Company;
            public long Quota;
            public bool SecondFactor;
            public bool WebEnabled;
            public int Uid;
            public string AccountId;
        }

        private class Session
        {
            public string Id;
            public string S;
            public User User;
            public List<long> JumpKeys = new List<long>();
        }

        private class Pending
        {
            public User User;
            public long Time;
            public string Code;
        }

        private class Link
        {
            public string Code;
            public string User;
            public string Path;
            public string Mode;
            public string Expiration;
            public DateTime Created;
        }

        private const string SessionCookie = "X-EVRITRA-SESS-ID";

        private readonly string dataFolder_;
        private readonly int port_;
        private readonly object lock_ = new object();
        private readonly object logLock_ = new object();
        private TcpListener listener_;
        private RSACryptoServiceProvider rsa_;
        private List<User> users_;
        private JObject settings_;
        private List<Link> links_;
        private readonly Dictionary<string, Session> sessions_ = new Dictionary<string, Session>();
        private readonly Dictionary<string, Pending> pending_ = new Dictionary<string, Pending>();
    }
}
