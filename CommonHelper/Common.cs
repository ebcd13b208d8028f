/*
 * Gathers static settings and helpers that the plugin shares. These include constants for local
 * and cloud paths, mutable session values, and display conversions for time spans, byte sizes,
 * speeds, width-limited text, DPI scaling and version comparison. The static constructor binds Cfg
 * to the LDDefaultConfig singleton and loads Config.xml before any Common member is used, which is
 * how ImageUrl gets its server address. The plugin version, OS version and local plugin path are
 * computed on first read and cached in private fields. The extension-to-icon dictionary is built
 * by the first icon lookup and then reused by both icon getters.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using LDConfigure;

namespace CommonHelper
{
    public class Common
    {
        // 最大登录时长(小时)
        public const double MaxLoginTime = 24;

        public const string LOLocalDataPath = "Evritra\\EvritraData";
        public const string LOCachePath = "Evritra\\EvritraData\\OutlookPlugin";
        public const string FileTypeFilterDemo = "用逗号分开(例如:.doc,.xls)";
        public const double MinAttachmentSize = 0;
        public const double MaxAttachmentSize = -1;

        public static string DefaultTestHostAddress = "https://boxqa.example/";//测试环境地址

        /// <summary>
        /// 获取云端应用的图片服务器路径（通过读取xml配置决定）
        /// </summary>
        public static string ImageUrl
        {
            get
            {
                // The URL is built again on every read, so a server address loaded later through
                // Cfg.LoadConfig shows up here at once. ServerAddressNoEndSlash strips trailing
                // slashes so that exactly one slash comes before img.
                return Cfg.ServerAddressNoEndSlash + "/img/outlookPlugin/";
            }
        }
        // 带有"/"的根目录，可以不用，只做个示范
        public const string CloudFolderOperationRoot = "/databox";

        // 云端根目录
        public static string LOCloudRootPath = "/outlook_CloudAttachments";
        public static string LOCloudAutoUploadRootPath = "/outlookMailBackupFolder";

        /// <summary>
        /// These are multipliers in the form GetToDpi takes. Both start at 1.0, which means no
        /// scaling until something assigns them.
        /// </summary>
        public static double DpiXRate = 1.0;    // DPI X方向缩放比率
        public static double DpiYRate = 1.0;    // DPI Y方向缩放比率

        public static string CloudType = "self";          // "CloudType": "self","share"

        public static string from = "";                     // 签名
        public static string neid = "";                     // 邮箱域心跳信息
        public static string prefix_neid = "";              // 邮箱域里主机名前面内容
        public static string nsid = "";
        public static string pid = "";

        /// <summary>
        /// Points at the LDDefaultConfig singleton and is assigned in the static constructor. Reads
        /// through this field and through LDDefaultConfig.Inst therefore see the same object unless
        /// the field is reassigned.
        /// </summary>
        public static LDConfigure.LDDefaultConfig Cfg;

        public static bool IsLatestVersion = false;       // 是否最新版本
        public static string OutLookVersion = string.Empty; // 当前OutLook版本
        private static string oSVersion = string.Empty;       // 操作系统版本

        /// <summary>
        /// A public object for callers to lock on; nothing inside Common locks it.
        /// </summary>
        public static readonly object LockUploadItem = new object();

        private static ILogger logger_ = LoggerManager.Instance.Create(TypeEnum.OutLook, "Common.cs");

        /// <summary>
        /// Maps lowercase extensions, without the dot, to icon base names. It stays null until the
        /// first GetFolderIcon or GetFolderIcon_16 call fills it.
        /// </summary>
        private static Dictionary<string, string> iconName_ = null;

        /// <summary>
        /// Cache for EvritraVersion; an empty string means the version has not been read yet.
        /// </summary>
        private static string evritraVersion_ = string.Empty;  // Outlook插件版本

        /// <summary>
        /// 插件的文件目录
        /// </summary>
        private static string localPath = String.Empty;
        public static string LOFullLocalDataPath
        {
            get
            {
                // The path is computed only once and then returned from the cache, but the debug
                // line below is still written on every read.
                if (String.IsNullOrEmpty(localPath))
                {
                    string programFilesDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

                    // Keeps only the text before the first '(' of the Program Files path, so a
                    // folder such as "Program Files (x86)" is cut at the parenthesis. It then
                    // appends the plugin folder, whose trailing backslash lets callers combine
                    // file names onto it.
                    localPath = Path.Combine(programFilesDir.Split('(')[0], "Evritra_CloudAttachmentPlugin\\");
                }

                logger_.Debugs("version.xml: " + localPath);
                return localPath;
            }

        }

        public static string EvritraVersion
        {
            get
            {
                try
                {
                    if (evritraVersion_ == string.Empty)
                    {
                        // The version is read once from the executing assembly, in four-part form
                        // such as 1.2.0.0.
                        evritraVersion_ = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    }

                    return evritraVersion_;
                }
                catch (Exception exc)
                {
                    logger_.Debugs("EvritraVersion Ex...");
                    logger_.Debugs(exc);
                    // This placeholder is returned when reading throws. The cache stays empty, so
                    // the next read tries again.
                    return "X.X.X.X";
                }
            }
        }

        public static string OSVersion
        {
            get
            {
                try
                {
                    // Uses the same caching as EvritraVersion. On failure "unknown" is returned
                    // and nothing is cached, so a later read retries.
                    if (oSVersion == string.Empty)
                    {
                        oSVersion = System.Environment.OSVersion.VersionString;
                    }

                    return oSVersion;
                }
                catch (System.Exception exc)
                {
                    logger_.Debugs(exc);
                    return "unknown";
                }
                
            }
        }

        /// <summary>
        /// Runs once, before the first use of any Common member, binding Cfg and loading Config.xml
        /// from the application base directory. LoadDefault logs and swallows its own errors, so a
        /// missing file leaves Cfg with its built-in defaults.
        /// </summary>
        static Common()
        {
            Cfg = LDDefaultConfig.Inst;
            Cfg.LoadDefault();
        }

        private static bool CheckAdress(string Value)
        {
            if (Value.Length < 7)
            {
                return false;
            }
            else
            {
                if (Value.Substring(0, 7) == "http://" || Value.StartsWith("https://"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 从TimeSpan对象中获取以时-分-秒格式定义的字符串
        /// </summary>
        /// <param name="time">TimeSpan对象</param>
        /// <returns>返回时-分-秒格式定义的字符串</returns>
        public static string GetTimespanString(TimeSpan time)
        {
            string strTime = string.Empty;

            // Spans of 100 days or more show a fixed placeholder. Spans of 1 to 99 days add a day
            // count, so 1 day 2 h 3 min 4 s gives "1天 02:03:04", and anything under a day gives
            // "02:03:04". The hour, minute and second values are TimeSpan components, not totals.
            if (time.Days > 99)
            {
                strTime = "--- --:--:--";
            }
            else if (time.Days > 0)
            {
                strTime = string.Format("{0}天 {1:00}:{2:00}:{3:00}", time.Days, time.Hours, time.Minutes, time.Seconds);
            }
            else
            {
                strTime = string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
            }

            return strTime;
        }

        /// <summary>
        /// Truncates text to a display width of max, counting each character above code 127 as two
        /// columns and every other character as one. When the next character would pass max, it
        /// appends "..." and stops. With max 4, "ab中文" runs a=1, b=2, 中=4 (kept), 文=6 (too wide),
        /// giving "ab中...". The ellipsis is not counted, and text that fits comes back unchanged
        /// without one.
        /// </summary>
        public static string GetSpitChinessString(string text, int max)
        {
            var resultText = string.Empty;
            int intLength = 0;

            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] > 127)
                {
                    intLength += 2;
                }
                else
                {
                    intLength += 1;
                }


                if (intLength <= max)
                {
                    resultText += text[i];
                }
                else
                {
                    resultText += "...";
                    break;
                }
            }

            return resultText;
        }

        /// <summary>
        /// Truncates toward zero, so 15 at a rate of 1.25 gives 18.75, returned as 18.
        /// </summary>
        public static int GetToDpi(int value, double dpiRate)
        {
            return (int)(value * dpiRate);
        }

        /// <summary>
        /// 获取文件夹图标名（不包含类型）
        /// </summary>
        /// <param name="ext">文件类型</param>
        /// <returns></returns>
        public static string GetFolderIcon(string ext)
        {
            try
            {
                // A null or empty extension goes straight to the generic icon. Case is ignored
                // only through ToLower, and the key has no leading dot, so "DOCX" gives
                // "word_50.jpg" while ".docx" is not found.
                if (!string.IsNullOrEmpty(ext))
                {
                    var tmpExt = ext.ToLower();
                    if (iconName_ == null)
                    {
                        InitIconNameDictionary();
                    }

                    // An unknown extension makes the indexer throw KeyNotFoundException, and the
                    // catch turns that into "other_50.jpg".
                    return (iconName_[tmpExt] + "_50.jpg");
                }
                else
                {
                    return "other_50.jpg";
                }
            }
            catch (Exception)
            {
                return "other_50.jpg";
            }
        }

        /// <summary>
        /// 获取文件夹图标名（不包含类型）
        /// </summary>
        /// <param name="ext">文件类型</param>
        /// <returns></returns>
        public static string GetFolderIcon_16(string ext)
        {
            try
            {
                // Unlike GetFolderIcon, there is no empty check here. A null ext throws on
                // ToLower, and an empty or unknown one misses the dictionary; both cases land in
                // the catch and return "other_16.jpg".
                var tmpExt = ext.ToLower();
                if (iconName_ == null)
                {
                    InitIconNameDictionary();
                }

                return (iconName_[tmpExt] + "_16.jpg");
            }
            catch (Exception)
            {
                return "other_16.jpg";
            }
        }

        /// <summary>
        /// 拼接路径, 使用"/"符号拼接
        /// </summary>
        public static string CombineCloudPath(string strPath1, string strPath2)
        {
            string strParentPath = strPath1;
            // Forces one separator between the two parts and then collapses doubled slashes, so
            // ("/a", "b") and ("/a/", "/b") both give "/a/b".
            if (!strParentPath.EndsWith("/"))
            {
                strParentPath += "/";
            }

            return (strParentPath + strPath2).Replace("//", "/");
        }

        /// <summary>
        /// 根据int值获取对应的DateTime值
        /// </summary>
        /// <param name="validdatetimeint">0, 倒计时 1天中 1周, 2周, 1 月, 2 月 </param>
        /// <returns></returns>
        public static DateTime ToValidDateTime(int validdatetimeint)
        {
            // Adds to the current local time: 1 means one day, 2 means 7 days, 3 means 14 days, 4
            // means one calendar month and 5 means two. The value 0, and any value not listed,
            // gives DateTime.MaxValue.
            switch (validdatetimeint)
            {
                case 0:
                    return DateTime.MaxValue;
                case 1:
                    return DateTime.Now.AddDays(1);
                case 2:
                    return DateTime.Now.AddDays(7);
                case 3:
                    return DateTime.Now.AddDays(14);
                case 4:
                    return DateTime.Now.AddMonths(1);
                case 5:
                    return DateTime.Now.AddMonths(2);
                default:
                    return DateTime.MaxValue;
            }
        }

        public static string ToSizeString(long size)
        {
            // Widens the value to double so that both overloads share one formatting path.
            return ToSizeString((double)size);
        }

        public static string ToSizeString(double size)
        {
            // Picks the largest binary unit whose quotient has an integer part above 0 and prints
            // it with two decimals; this first divisor is 2^40. For example, 1536 gives "1.50 KB"
            // and 512 gives "512.00 B". Zero and negative sizes fall through to bytes.
            double tb = size / 1099511627776;
            if ((int)tb > 0)
            {
                return tb.ToString("0.00") + " TB";
            }
            // Example: 1610612736 bytes gives "1.50 GB".
            double gb = size / (1024 * 1024 * 1024);
            if ((int)gb > 0)
            {
                return gb.ToString("0.00") + " GB";
            }
            double mb = size / (1024 * 1024);
            if ((int)mb > 0)
            {
                return mb.ToString("0.00") + " MB";
            }
            double kb = size / 1024;
            if ((int)kb > 0)
            {
                return kb.ToString("0.00") + " KB";
            }
            return size.ToString("0.00") + " B";
        }

        public static string ToSpeedString(double speed)
        {
            // Infinite or extreme values, such as those from dividing bytes by zero elapsed time,
            // show as "0 B/s". Every other value reuses ToSizeString with "/s" appended.
            if (double.IsInfinity(speed) || speed == double.MinValue || speed == double.MaxValue)
            {
                return "0 B/s";
            }

            return Common.ToSizeString(speed) + "/s";
        }

        /// <summary>
        /// 判断是否是新版本
        /// </summary>
        /// <param name="curVer">当前版本号</param>
        /// <param name="newVer">服务端版本号</param>
        /// <returns>
        /// true：服务端版本比当前的新，false：服务端版本不比当前新
        /// </returns>
        public static bool IsNewVersion(string curVer, string newVer)
        {
            try
            {
                var curArray = curVer.Split('.');
                var newArray = newVer.Split('.');

                // Only four-part versions are compared; any other shape, for example "1.2.3",
                // answers false.
                if (curArray.Length != 4 || newArray.Length != 4)
                {
                    return false;
                }

                for (int i = 0; i < 4; i++)
                {
                    var cur = int.Parse(curArray[i]);
                    var newPart = int.Parse(newArray[i]);
                    if (cur != newPart)
                    {
                        return (newPart > cur);
                    }
                }
            }
            catch (Exception exc)
            {
                // A part that is not an integer, or a null argument, lands here and the result is
                // false.
                logger_.Debugs("IsNewVersion Ex...");
                logger_.Debugs(exc);
            }

            return false;
        }

        /// <summary>
        /// 判断字符串是否包含于列表中,忽略大小写
        /// </summary>
        public static bool IsInListNocase(string str, List<string> lst)
        {
            // A null or empty list never matches. Each comparison lowercases both sides using the
            // current culture.
            if (lst == null || lst.Count <= 0)
            {
                return false;
            }

            foreach (string item in lst)
            {
                if (item.ToLower() == str.ToLower())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 替换文件名称特殊符号
        /// 【文件或文件夹都不能有这些特殊符号】
        /// </summary>
        public static string ExChar(string str)
        {
            // Replaces each of the nine characters that Windows rejects in file and folder names
            // with a space, keeping the length the same; "a/b:c" gives "a b c".
            return str.Replace('\\', ' ').Replace('/', ' ').Replace(':', ' ')
                .Replace('*', ' ').Replace('?', ' ').Replace('\"', ' ')
                .Replace('<', ' ').Replace('>', ' ').Replace('|', ' ');
        }

        private static void InitIconNameDictionary()
        {
            // Values are icon base names that the getters suffix with _50.jpg or _16.jpg. Each
            // extension may appear only once, because Dictionary.Add throws on a repeated key.
            iconName_ = new Dictionary<string, string>();

            iconName_.Add("doc", "word");
            iconName_.Add("docx", "word");
            iconName_.Add("rtf", "word");
            iconName_.Add("txt", "text");

            iconName_.Add("jpg", "pic");
            iconName_.Add("jpeg", "pic");
            iconName_.Add("png", "pic");
            iconName_.Add("bmp", "pic");
            iconName_.Add("gif", "pic");
            iconName_.Add("tiff", "pic");
            iconName_.Add("pcx", "pic");
            iconName_.Add("thm", "pic");
            iconName_.Add("yuv", "pic");

            iconName_.Add("pps", "ppt");
            iconName_.Add("ppsx", "ppt");
            iconName_.Add("ppt", "ppt");
            iconName_.Add("pptx", "ppt");

            iconName_.Add("xls", "excel");
            iconName_.Add("xlsx", "excel");
            iconName_.Add("csv", "excel");

            iconName_.Add("lock", "lock");

            iconName_.Add("pct", "pdf");
            iconName_.Add("pdf", "pdf");
            iconName_.Add("pmd", "pdf");

            iconName_.Add("mp3", "music");
            iconName_.Add("wma", "music");
            iconName_.Add("ra", "music");
            iconName_.Add("wav", "music");
            iconName_.Add("mid", "music");
            iconName_.Add("vqf", "music");
            iconName_.Add("aif", "music");
            iconName_.Add("au", "music");
            iconName_.Add("dsp", "music");
            iconName_.Add("cmf", "music");
            iconName_.Add("cda", "music");
            iconName_.Add("mod", "music");
            iconName_.Add("iff", "music");
            iconName_.Add("m3u", "music");
            iconName_.Add("m4a", "music");
            iconName_.Add("mpa", "music");
            iconName_.Add("aiff", "music");

            iconName_.Add("avi", "video");
            iconName_.Add("mov", "video");
            iconName_.Add("mpg", "video");
            iconName_.Add("mp4", "video");
            iconName_.Add("3gp", "video");
            iconName_.Add("divx", "video");
            iconName_.Add("rm", "video");
            iconName_.Add("rmvb", "video");
            iconName_.Add("asf", "video");
            iconName_.Add("wmv", "video");
            iconName_.Add("vob", "video");
            iconName_.Add("mkv", "video");
            iconName_.Add("flv", "video");
            iconName_.Add("3g2", "video");
            iconName_.Add("asx", "video");

            iconName_.Add("exe", "exe");

            iconName_.Add("rar", "zip");
            iconName_.Add("zip", "zip");
            iconName_.Add("zipx", "zip");
            iconName_.Add("7z", "zip");
            iconName_.Add("cab", "zip");
            iconName_.Add("arj", "zip");
            iconName_.Add("jar", "zip");
            iconName_.Add("lzh", "zip");
            iconName_.Add("bin", "zip");
            iconName_.Add("deb", "zip");
            iconName_.Add("gz", "zip");
            iconName_.Add("rpm", "zip");
            iconName_.Add("sit", "zip");
            iconName_.Add("sitx", "zip");
            iconName_.Add("tar", "zip");

            iconName_.Add("cad", "cad");
            iconName_.Add("dxf", "cad");

            iconName_.Add("psd", "ps");

            iconName_.Add("ai", "ai");

            iconName_.Add("dw", "dw");

            iconName_.Add("fil", "fl");

            iconName_.Add("id", "id");

            iconName_.Add("ae", "ae");

            iconName_.Add("3d", "3d");

            iconName_.Add("eps", "svg");
            iconName_.Add("svg", "svg");
            iconName_.Add("cdr", "svg");

            iconName_.Add("pages", "other");
            iconName_.Add("log", "other");
            iconName_.Add("msg", "other");
            iconName_.Add("wps", "other");
            iconName_.Add("xps", "other");
            iconName_.Add("chm", "other");
            iconName_.Add("pdg", "other");
            iconName_.Add("key", "other");
            iconName_.Add("dat", "other");
            iconName_.Add("efx", "other");
            iconName_.Add("sdf", "other");
            iconName_.Add("vcf", "other");
            iconName_.Add("wks", "other");
            iconName_.Add("munbers", "other");
            iconName_.Add("3dm", "other");
            iconName_.Add("max", "other");
            iconName_.Add("com", "other");
            iconName_.Add("bat", "other");
            iconName_.Add("scr", "other");
            iconName_.Add("lib", "other");
            iconName_.Add("app", "other");
            iconName_.Add("cgi", "other");
            iconName_.Add("gadget", "other");
            iconName_.Add("vb", "other");
            iconName_.Add("wsf", "other");
            iconName_.Add("accdb", "other");
            iconName_.Add("db", "other");
            iconName_.Add("dbf", "other");
            iconName_.Add("mdb", "other");
            iconName_.Add("pdb", "other");
            iconName_.Add("sql", "other");

            iconName_.Add("cpl", "setting");
            iconName_.Add("cur", "setting");
            iconName_.Add("dll", "setting");
            iconName_.Add("dmp", "setting");
            iconName_.Add("drv", "setting");
            iconName_.Add("lnk", "setting");
            iconName_.Add("sys", "setting");
            iconName_.Add("cfg", "setting");
            iconName_.Add("ini", "setting");
            iconName_.Add("keychain", "setting");
            iconName_.Add("prf", "setting");

            iconName_.Add("c", "cpp");
            iconName_.Add("class", "cpp");
            iconName_.Add("cpp", "cpp");
            iconName_.Add("cs", "cpp");
            iconName_.Add("dtd", "cpp");
            iconName_.Add("fla", "cpp");
            iconName_.Add("java", "cpp");
            iconName_.Add("m", "cpp");
            iconName_.Add("pl", "cpp");
            iconName_.Add("py", "cpp");

            iconName_.Add("html", "html");
            iconName_.Add("htm", "html");
            iconName_.Add("xhtml", "html");
            iconName_.Add("php", "html");
            iconName_.Add("css", "html");
            iconName_.Add("js", "html");
            iconName_.Add("xml", "html");
            iconName_.Add("asp", "html");
            iconName_.Add("cer", "html");
            iconName_.Add("rss", "html");

            iconName_.Add("ttf", "font");
            iconName_.Add("fnt", "font");
            iconName_.Add("otf", "font");
            iconName_.Add("fon", "font");

            iconName_.Add("dmg", "iso");
            iconName_.Add("toast", "iso");
            iconName_.Add("vcd", "iso");
            iconName_.Add("iso", "iso");

        }
    }
}
