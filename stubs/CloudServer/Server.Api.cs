// Stands in for the cloud storage server (see Server.cs). This file: the requests that
// LDTransfer, Transfer and the transfer engine stand-in send, each answered from the request and
// the stored state, in the JSON shapes of ServerHelper.Structs / JsonModel / JsonModuls.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    public partial class Server
    {
        private Reply Dispatch(Request request)
        {
            string raw = request.RawUrl;
            int mark = raw.IndexOf('?');
            NameValueCollection query = HttpUtility.ParseQueryString(mark >= 0 ? raw.Substring(mark + 1) : string.Empty);
            string path = Uri.UnescapeDataString(mark >= 0 ? raw.Substring(0, mark) : raw);
            while (path.Contains("//"))
            {
                path = path.Replace("//", "/");
            }
            bool api = path.StartsWith("/v2/");
            string route = api ? path.Substring(3) : path;

            if (api && route.StartsWith("/files_put/databox"))
            {
                return FilesPut(request, query, route.Substring("/files_put/databox".Length));
            }
            NameValueCollection form = HttpUtility.ParseQueryString(request.BodyText());
            lock (lock_)
            {
                Session session = FindSession(request, query);
                if (!api)
                {
                    return Web(route, query, session);
                }
                switch (route.TrimEnd('/'))
                {
                    case "/system/get_publickey":
                        return Json(new { public_key = rsa_.ToXmlString(false) });
                    case "/user/login":
                        return Login(form);
                    case "/user/captche_send":
                        return SendVerifyCode(form);
                    case "/user/captche_verify":
                        return CheckVerifyCode(form);
                    case "/config/get":
                        return Json(((JArray)settings_["config"]).Select((c, i) => new { name = (string)c["name"], value = (string)c["value"], id = (i + 1).ToString() })
                            .Where(c => query["name"] == null || c.name == query["name"]).ToList());
                    case "/region/get":
                        return Json(new { protocol = "http://", domain = "127.0.0.1:" + port_ });
                    case "/ad/get_domains":
                        return Json(settings_["domains"]);
                }
                if (route.StartsWith("/delivery/metadata/"))
                {
                    Link link;
                    Reply refused = FindLink(route.Substring("/delivery/metadata/".Length).Trim('/'), out link);
                    return refused ?? Json(LinkJson(link));
                }
                if (session == null)
                {
                    return Error(401, "unauthorized", "未登录或会话已过期");
                }
                User user = session.User;
                switch (route.TrimEnd('/'))
                {
                    case "/user/info/get":
                        return Json(new { user_id = user.Uid.ToString(), uid = user.Uid, account_id = user.AccountId, email = user.Email, user_name = user.Name,
                            quota = user.Quota, used = UsedSpace(user), role = 0, link_sharing_enable = 1, use_local_quota = 1, ne_manage = 0 });
                    case "/account/info/get":
                        return Json(new { _id = user.AccountId, company = user.Company, quota = user.Quota, used = UsedSpace(user) });
                    case "/account/security/restrict/web/status":
                        return Json(new { webStatus = user.WebEnabled });
                    case "/api/server/jump":
                        return Jump(query, session);
                }
                string prefix = new[] { "/metadata/databox", "/fileops/create_folder", "/fileops/auth_upload/databox", "/delivery/create/databox" }.FirstOrDefault(route.StartsWith);
                string cloudPath = prefix == null ? null : CloudPath(route.Substring(prefix.Length));
                if (prefix != null && cloudPath == null)
                {
                    return Error(400, "bad_path", "路径无效");
                }
                switch (prefix)
                {
                    case "/metadata/databox":
                        return Metadata(user, cloudPath, query);
                    case "/fileops/create_folder":
                        return CreateFolder(user, cloudPath);
                    case "/fileops/auth_upload/databox":
                        return UploadAuth(user, cloudPath, query);
                    case "/delivery/create/databox":
                        return CreateLink(user, cloudPath, form);
                }
                return Error(404, "not_found", "接口不存在");
            }
        }

        #region Login

        private Reply Login(NameValueCollection form)
        {
            User user = FindUser(form["user_slug"]);
            if (user == null || DecryptPassword(form["password"]) != user.Password)
            {
                return Error(401, "unauthorized", "用户名或密码错误");
            }
            string timesid = form["timesid"];
            if (!string.IsNullOrEmpty(timesid) && !settings_["domains"].Any(d => (string)d["timesid"] == timesid))
            {
                return Error(404, "domain_not_found", "登录域不存在");
            }
            if (user.SecondFactor)
            {
                string token = RandomHex(16);
                Pending pending = new Pending { User = user, Time = NowMs() };
                pending_[token] = pending;
                return Json(new { evritra_token = token, currentTime = pending.Time, captcha = true, user_slug = user.Name }, "second factor asked of " + user.Name);
            }
            return LoggedIn(user);
        }

        private Reply LoggedIn(User user)
        {
            Session session = NewSession(user);
            Reply reply = Json(new { user_id = user.Uid.ToString(), uid = user.Uid, account_id = user.AccountId, email = user.Email, user_slug = user.Name,
                evritra_token = string.Empty, currentTime = NowMs(), captcha = false }, "logged in " + user.Name);
            reply.Cookies.Add(SessionCookie + "=" + session.Id + "; path=/");
            reply.Cookies.Add("S=" + session.S + "; path=/");
            return reply;
        }

        /// <summary>
        /// The password arrives as base64 of the RSA encryption (PKCS#1 v1.5, or OAEP) of its UTF-8
        /// bytes with the key from get_publickey; null when it does not decrypt.
        /// </summary>
        private string DecryptPassword(string text)
        {
            try
            {
                byte[] data = Convert.FromBase64String(text.Replace(' ', '+'));
                try
                {
                    return Encoding.UTF8.GetString(rsa_.Decrypt(data, false));
                }
                catch (CryptographicException)
                {
                    return Encoding.UTF8.GetString(rsa_.Decrypt(data, true));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private Reply SendVerifyCode(NameValueCollection form)
        {
            Pending pending;
            if (!pending_.TryGetValue(form["evritra_token"] ?? string.Empty, out pending) || FindUser(form["user_slug"]) != pending.User)
            {
                return Error(401, "token_invalid", "登录凭证无效，请重新登录");
            }
            byte[] data = new byte[4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(data);
            }
            pending.Code = (BitConverter.ToUInt32(data, 0) % 1000000).ToString("D6");
            pending.Time = NowMs();
            Log("verify code for " + pending.User.Name + ": " + pending.Code);
            return Json(new { result = true, evritra_token = form["evritra_token"], currentTime = pending.Time, app_name = string.Empty, message = "验证码已发送至 " + pending.User.Email });
        }

        private Reply CheckVerifyCode(NameValueCollection form)
        {
            Pending pending;
            string token = form["evritra_token"] ?? string.Empty;
            if (!pending_.TryGetValue(token, out pending) || pending.Code == null || pending.Code != form["captcha"]
                || FindUser(form["user_slug"]) != pending.User || NowMs() - pending.Time > 5 * 60 * 1000)
            {
                return Error(401, "captcha_invalid", "验证码错误或已过期");
            }
            pending_.Remove(token);
            return LoggedIn(pending.User);
        }

        #endregion

        #region Web pages

        /// <summary>
        /// type=0 hands out a time key t_k; type=1 is the browser's jump: at_k must be
        /// "t_k_" + md5("t_k_session_userid_lenovodata"), then the browser gets the session cookie
        /// and goes on to the url (base64) it names.
        /// </summary>
        private Reply Jump(NameValueCollection query, Session session)
        {
            if (query["type"] != "1")
            {
                long key = NowMs();
                session.JumpKeys.Add(key);
                return Json(new { t_k = key });
            }
            string[] atk = (query["at_k"] ?? string.Empty).Split('_');
            long time;
            if (atk.Length != 2 || !long.TryParse(atk[0], out time) || !session.JumpKeys.Remove(time) || NowMs() - time > 5 * 60 * 1000
                || query[SessionCookie] != session.Id || atk[1] != Md5Hex(time + "_" + session.Id + "_" + session.User.Uid + "_lenovodata"))
            {
                return Page("跳转失败", "<p>跳转凭证无效或已过期，请从客户端重新打开。</p>");
            }
            string url = Encoding.Default.GetString(Convert.FromBase64String((query["url"] ?? string.Empty).Replace(' ', '+')));
            Reply reply = Page("正在跳转", "<p><a href=\"" + HttpUtility.HtmlAttributeEncode(url) + "\">" + HttpUtility.HtmlEncode(url) + "</a></p>");
            reply.Status = 302;
            reply.Location = url;
            reply.Cookies.Add(SessionCookie + "=" + session.Id + "; path=/");
            return reply;
        }

        private Reply Web(string route, NameValueCollection query, Session session)
        {
            if (route.StartsWith("/link/"))
            {
                return FetchLink(route.Substring("/link/".Length).Trim('/'));
            }
            if (route.StartsWith("/update/"))
            {
                // The update manifest (ResponseNewVersion / VersionJson); the version is the one in settings.json.
                return Json(new
                {
                    versionNum = (string)settings_["version"],
                    versionInfoList = settings_["updateInfo"].Select(t => new { updataInfo = (string)t }),
                    versionDllList = new object[0],
                    versionDelList = new object[0]
                });
            }
            if (route.TrimEnd('/') == "/user/login" || route.StartsWith("/language/set/"))
            {
                string text = session == null ? "<p>未登录。请在 Outlook 中打开云附件设置登录。</p>"
                    : "<p>" + HttpUtility.HtmlEncode(session.User.Name) + " (" + HttpUtility.HtmlEncode(session.User.Company) + ") 已登录，已用空间 "
                        + SizeText(UsedSpace(session.User)) + " / " + SizeText(session.User.Quota) + "。</p>";
                return Page("MelbeNex 云存储", text);
            }
            return Error(404, "not_found", "页面不存在");
        }

        private static string Md5Hex(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }

        #endregion

        #region Files

        private Dictionary<string, object> Node(User user, string cloudPath, FileSystemInfo info)
        {
            bool dir = info is DirectoryInfo;
            long bytes = dir ? 0 : ((FileInfo)info).Length;
            return new Dictionary<string, object>
            {
                { "paths", cloudPath }, { "path", cloudPath }, { "is_dir", dir }, { "bytes", bytes }, { "sizes", SizeText(bytes) },
                { "is_shared", false }, { "access_mode", 0 }, { "creator", user.Name }, { "team_id", null },
                { "neid", NodeId(user, cloudPath) }, { "nsid", user.Uid.ToString() }, { "pid", NodeId(user, ParentPath(cloudPath)) },
                { "prefix_neid", string.Empty }, { "path_type", "self" }, { "from", string.Empty }, { "rev", Revision(info) }
            };
        }

        private Reply Metadata(User user, string cloudPath, NameValueCollection query)
        {
            string local = LocalPath(user, cloudPath);
            if (File.Exists(local))
            {
                return Json(Node(user, cloudPath, new FileInfo(local)));
            }
            if (!Directory.Exists(local))
            {
                return Error(404, "not_found", "文件或文件夹不存在");
            }
            int offset;
            int limit;
            IEnumerable<FileSystemInfo> children = new DirectoryInfo(local).GetFileSystemInfos();
            children = query["sort"] == "desc" ? children.OrderBy(c => c is FileInfo).ThenByDescending(c => c.Name, StringComparer.Ordinal)
                : children.OrderBy(c => c is FileInfo).ThenBy(c => c.Name, StringComparer.Ordinal);
            children = children.Skip(int.TryParse(query["offset"], out offset) ? offset : 0).Take(int.TryParse(query["limit"], out limit) ? limit : int.MaxValue);
            Dictionary<string, object> node = Node(user, cloudPath, new DirectoryInfo(local));
            node["content"] = children.Select(c => Node(user, CombinePath(cloudPath, c.Name), c)).ToList();
            return Json(node);
        }

        private Reply CreateFolder(User user, string cloudPath)
        {
            string local = LocalPath(user, cloudPath);
            if (cloudPath == "/")
            {
                return Error(400, "bad_path", "路径无效");
            }
            if (Directory.Exists(local) || File.Exists(local))
            {
                return Error(409, "file_exists", "已有重名文件/文件夹存在");
            }
            return Json(Node(user, cloudPath, Directory.CreateDirectory(local)), "folder " + cloudPath);
        }

        private Reply UploadAuth(User user, string cloudPath, NameValueCollection query)
        {
            long bytes;
            string local = LocalPath(user, cloudPath);
            if (!long.TryParse(query["bytes"], out bytes) || cloudPath == "/")
            {
                return Error(400, "bad_request", "参数无效");
            }
            if (Directory.Exists(local))
            {
                return Error(409, "file_exists", "已有重名文件/文件夹存在");
            }
            long free = user.Quota - UsedSpace(user) + (File.Exists(local) ? new FileInfo(local).Length : 0);
            if (bytes > free)
            {
                return Error(413, "quota_exceeded", "空间不足：文件大小超出剩余空间");
            }
            return Json(new { result = true, path = cloudPath, bytes = bytes, free = free, quota = user.Quota });
        }

        /// <summary>
        /// The transfer engine's upload: the raw file bytes as body, stored when the session,
        /// the overwrite flag and the free quota allow it.
        /// </summary>
        private Reply FilesPut(Request request, NameValueCollection query, string path)
        {
            string temp = Path.Combine(dataFolder_, "tmp", RandomHex(8));
            Directory.CreateDirectory(Path.GetDirectoryName(temp));
            using (FileStream file = File.Create(temp))
            {
                request.CopyBody(file);
            }
            string cloudPath = CloudPath(path);
            lock (lock_)
            {
                Session session = FindSession(request, query);
                User user = session == null ? null : session.User;
                string local = user == null || cloudPath == null || cloudPath == "/" ? null : LocalPath(user, cloudPath);
                long existing = local != null && File.Exists(local) ? new FileInfo(local).Length : 0;
                Reply refused = null;
                if (user == null)
                {
                    refused = Error(401, "unauthorized", "未登录或会话已过期");
                }
                else if (local == null)
                {
                    refused = Error(400, "bad_path", "路径无效");
                }
                else if (Directory.Exists(local) || (File.Exists(local) && query["overwrite"] != "true"))
                {
                    refused = Error(409, "file_exists", "已有重名文件/文件夹存在");
                }
                else if (UsedSpace(user) - existing + new FileInfo(temp).Length > user.Quota)
                {
                    refused = Error(413, "quota_exceeded", "空间不足：文件大小超出剩余空间");
                }
                if (refused != null)
                {
                    File.Delete(temp);
                    return refused;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                if (File.Exists(local))
                {
                    File.Delete(local);
                }
                File.Move(temp, local);
                FileInfo info = new FileInfo(local);
                return Json(new { path = cloudPath, pathtype = query["path_type"] ?? "self", neid = NodeId(user, cloudPath), prefixneid = string.Empty, from = string.Empty,
                    rev = Revision(info), nsid = user.Uid.ToString(), bytes = info.Length, is_dir = false }, "stored " + cloudPath + " " + info.Length + " bytes");
            }
        }

        private static string CombinePath(string parent, string name)
        {
            return parent == "/" ? "/" + name : parent + "/" + name;
        }

        #endregion

        #region Links

        private Reply CreateLink(User user, string cloudPath, NameValueCollection form)
        {
            string local = LocalPath(user, cloudPath);
            if (!File.Exists(local) && !Directory.Exists(local))
            {
                return Error(404, "not_found", "文件或文件夹不存在");
            }
            DateTime expiration;
            Link link = new Link { Code = RandomHex(8), User = user.Name, Path = cloudPath, Mode = form["mode"] ?? "r", Created = DateTime.Now };
            if (DateTime.TryParseExact(form["expiration"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out expiration))
            {
                link.Expiration = expiration.ToString("yyyy-MM-dd");
            }
            links_.Add(link);
            SaveLinks();
            return Json(LinkJson(link), "link " + link.Code + " " + cloudPath);
        }

        /// <summary>
        /// The link of a code, or the refusal when there is none or its expiration day is past.
        /// </summary>
        private Reply FindLink(string code, out Link link)
        {
            link = links_.FirstOrDefault(l => l.Code == code);
            if (link == null)
            {
                return Error(404, "link_not_found", "外链不存在");
            }
            if (link.Expiration != null && DateTime.Today > DateTime.ParseExact(link.Expiration, "yyyy-MM-dd", CultureInfo.InvariantCulture))
            {
                return Error(410, "link_expired", "外链已过期");
            }
            return null;
        }

        private Dictionary<string, object> LinkJson(Link link)
        {
            User user = users_.First(u => u.Name == link.User);
            string local = LocalPath(user, link.Path);
            FileSystemInfo info = Directory.Exists(local) ? (FileSystemInfo)new DirectoryInfo(local) : new FileInfo(local);
            return new Dictionary<string, object>
            {
                { "code", link.Code }, { "url", "http://127.0.0.1:" + port_ + "/link/" + link.Code }, { "mode", link.Mode }, { "path", link.Path },
                { "root", "databox" }, { "type", info is DirectoryInfo ? "dir" : "file" }, { "expiration", link.Expiration ?? string.Empty },
                { "ctime", link.Created }, { "mtime", link.Created }, { "has_password", false }, { "password", null }, { "description", string.Empty },
                { "access_mode", 0 }, { "user_slug", link.User }, { "neid", NodeId(user, link.Path) }, { "rev", info.Exists ? Revision(info) : string.Empty },
                { "mime_type", MimeMapping.GetMimeMapping(info.Name) }, { "counter_download", 0 }, { "counter_preview", 0 }, { "counter_upload", 0 },
                { "action", null }, { "time_util", null }
            };
        }

        private Reply FetchLink(string code)
        {
            Link link;
            Reply refused = FindLink(code, out link);
            if (refused != null)
            {
                return refused;
            }
            string local = LocalPath(users_.First(u => u.Name == link.User), link.Path);
            if (!File.Exists(local))
            {
                return Error(404, "not_found", "文件不存在或是文件夹");
            }
            string name = Path.GetFileName(local);
            return new Reply { Body = File.ReadAllBytes(local), ContentType = MimeMapping.GetMimeMapping(name), Summary = "file " + link.Path };
        }

        #endregion
    }
}
