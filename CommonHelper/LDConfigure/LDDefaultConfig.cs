/*
 * Holds the plugin configuration in one lazily created instance. The private constructor sets
 * built-in defaults, and ReadDoc overwrites them when called from LoadDefault (which reads
 * Config.xml in the application base directory) or LoadConfig (which takes an XML string). Each
 * loader catches and logs its own errors, so a failed load leaves earlier values in place.
 * Addresses are stored raw and exposed both with and without a trailing slash, worked out on every
 * read. All setters are private, so after construction values change only through ReadDoc.
 */
using System;
using System.IO;
using System.Xml;
using CommonHelper;

namespace LDConfigure
{

    public class LDDefaultConfig
    {
        private string serverAddress_;
        private string authAddress_;
        private string webUrl_;

        private ILogger logger_ = null;

        /// <summary>
        /// These defaults apply until a loader replaces them. The installer name and company are
        /// taken from System.Windows.Forms.Application for the running process.
        /// </summary>
        private LDDefaultConfig()
        {
            logger_ = LoggerManager.Instance.Create(TypeEnum.OutLook, "Common.cs");

            SetupSoftwareName = System.Windows.Forms.Application.ProductName;
            SetupCompany = System.Windows.Forms.Application.CompanyName;
            IsSetupUseAgreement = true;
            SetupAgreementUrl = @"https://box.example/agreement.html";
            SetupPluginDisplayName = "Evritra_CloudAttachmentPlugin";
            CurrentType = OutlookType.PublicCloud;
            SoftwareName = "云存储系统";
            serverAddress_ = "https://box.example"; //默认服务器地址
            // Empty by default, so AuthAddressWithEndSlash reads "/" and AuthAddressNoEndSlash
            // reads "" until an AuthAddress element is loaded.
            authAddress_ = "";
            webUrl_ = "https://box.example";
            SelectCloudFileWindowTitle = "从网盘选择文件";
            SelectCloudFileRootNodeName = "我的企业网盘";
            IsShowTipAttachment = true;
            EnableAdLogin = false;
        }

        private static LDDefaultConfig instance = null;
        /// <summary>
        /// Created on first read; every later read returns the same object.
        /// </summary>
        public static LDDefaultConfig Inst
        {
            get
            {
                if (instance == null)
                {
                    instance = new LDDefaultConfig();
                }

                return instance;
            }
        }

        public string SetupSoftwareName { get; private set; }
        public string SetupCompany { get; private set; }
        public bool IsSetupUseAgreement { get; private set; }
        public string SetupAgreementUrl { get; private set; }
        public string SetupPluginDisplayName { get; private set; }
        public OutlookType CurrentType { get; private set; }
        public string SoftwareName { get; private set; }

        /// <summary>
        /// Each form is derived on every read from the stored value, so a later load is reflected
        /// at once. A stored "abc//" reads as "abc" here but stays "abc//" in the WithEndSlash
        /// form.
        /// </summary>
        public string ServerAddressNoEndSlash
        {
            get
            {
                return TrimEndSlash(serverAddress_);
            }
        }

        public string ServerAddressWithEndSlash
        {
            get
            {
                return AddEndSlash(serverAddress_);
            }
        }

        public string AuthAddressNoEndSlash
        {
            get
            {
                return TrimEndSlash(authAddress_);
            }
        }

        public string AuthAddressWithEndSlash
        {
            get
            {
                return AddEndSlash(authAddress_);
            }
        }

        public string WebUrlNoEndSlash
        {
            get
            {
                return TrimEndSlash(webUrl_);
            }
        }

        public string WebUrlWithEndSlash
        {
            get
            {
                return AddEndSlash(webUrl_);
            }
        }

        public string SelectCloudFileWindowTitle { get; private set; }

        public string SelectCloudFileRootNodeName { get; private set; }

        public bool IsShowTipAttachment { get; private set; }

        public bool EnableAdLogin { get; private set; }

        /// <summary>
        /// 从插件默认Config文件中load配置，用于前期开发
        /// </summary>
        public void LoadDefault()
        {
            try
            {
                // Config.xml must sit in the application domain's base directory. A missing or
                // malformed file is logged, and the current values remain.
                string strAppDir = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
                strAppDir = Path.Combine(strAppDir, "Config.xml");

                using (XmlReader reader = XmlReader.Create(strAppDir))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(reader);
                    // The using block disposes the reader, closing the file, once the document has
                    // been parsed.
                    ReadDoc(doc);  
                }
            }
            catch (Exception exc)
            {
                logger_.Debugs("LoadDefault Ex...");
                logger_.Debugs(exc);
            }
        }

        /// <summary>
        /// 从服务器获取xml的配置，用于生产环境
        /// </summary>
        /// <param name="xmlContent"></param>
        public void LoadConfig(string xmlContent)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // Clearing the resolver stops the parser from fetching external DTDs or entities
                // named in the supplied text.
                doc.XmlResolver = null;
                doc.LoadXml(xmlContent);
                ReadDoc(doc);
            }
            catch (Exception exc)
            {
                logger_.Debugs("LoadConfig Ex...");
                logger_.Debugs(exc);
            }
        }

        private void ReadDoc(XmlDocument doc)
        {
            // Expects a root element named Config. Without one, root is null and the loop throws;
            // the caller's catch logs this and nothing is changed.
            XmlNode root = doc.SelectSingleNode("Config");

            foreach (XmlNode node in root.ChildNodes)
            {
                // Element names are matched case-sensitively. Unknown names are skipped, and
                // settings whose element is absent keep their current value. Several names differ
                // from the property they set: SetupAgreement sets SetupAgreementUrl,
                // PluginSoftwareName sets SoftwareName and EnableADLogin sets EnableAdLogin.
                switch (node.Name)
                {
                    case "SetupSoftwareName":
                        SetupSoftwareName = node.InnerText;
                        break;
                    case "SetupCompany":
                        SetupCompany = node.InnerText;
                        break;
                    case "SetupUseAgreement":
                        try
                        {
                            // bool.Parse accepts only "true" or "false" in any letter case. Any
                            // other text resets the setting to true rather than keeping the
                            // earlier value.
                            IsSetupUseAgreement = bool.Parse(node.InnerText);
                        }
                        catch (Exception)
                        {
                            IsSetupUseAgreement = true;
                        }
                        break;
                    case "SetupPluginDisplayName":
                        SetupPluginDisplayName = node.InnerText;
                        break;
                    case "SetupAgreement":
                        SetupAgreementUrl = node.InnerText;
                        break;
                    case "OutlookType":
                        try
                        {
                            // Unrecognized text, including a different letter case such as
                            // "Public", falls back to PublicCloud.
                            switch (node.InnerText)
                            {
                                case "public":
                                    CurrentType = OutlookType.PublicCloud;
                                    break;
                                case "private":
                                    CurrentType = OutlookType.PrivateCloud;
                                    break;
                                case "customize":
                                    CurrentType = OutlookType.CustomizeCloud;
                                    break;
                                default:
                                    CurrentType = OutlookType.PublicCloud;
                                    break;
                            }
                        }
                        catch (Exception)
                        {
                            CurrentType = OutlookType.PublicCloud;
                        }
                        break;
                    case "PluginSoftwareName":
                        SoftwareName = node.InnerText;
                        break;
                    case "ServerAddress":
                        serverAddress_ = node.InnerText;
                        break;
                    case "AuthAddress":
                        authAddress_ = node.InnerText;
                        break;
                    case "WebUrl":
                        webUrl_ = node.InnerText;
                        break;
                    case "SelectCloudFileWindowTitle":
                        SelectCloudFileWindowTitle = node.InnerText;
                        break;
                    case "SelectCloudFileRootNodeName":
                        SelectCloudFileRootNodeName = node.InnerText;
                        break;
                    case "IsShowTipAttachment":
                        try
                        {
                            IsShowTipAttachment = bool.Parse(node.InnerText);
                        }
                        catch (Exception)
                        {
                            // Invalid text turns the tip back on.
                            IsShowTipAttachment = true;
                        }
                        break;
                    case "EnableADLogin":
                        try
                        {
                            EnableAdLogin = bool.Parse(node.InnerText);
                        }
                        catch (Exception)
                        {
                            // Invalid text turns AD login off.
                            EnableAdLogin = false;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private string AddEndSlash(string str)
        {
            // A null or empty value gives "/" alone. Otherwise the result ends in at least one
            // slash, so "abc" gives "abc/".
            if (string.IsNullOrEmpty(str))
            {
                return "/";
            }
            if (str.EndsWith("/"))
            {
                return str;
            }
            return str + "/";
        }

        private string TrimEndSlash(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            if (str.EndsWith("/"))
            {
                // TrimEnd removes every trailing slash, so "abc//" becomes "abc"; null or empty
                // input gives an empty string.
                return str.TrimEnd('/');
            }
            return str;
        }
    }
}
