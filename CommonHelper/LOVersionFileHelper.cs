/*
 * Reads and writes the update settings kept in VersionUrl.xml, by default inside the plugin folder
 * given by Common.LOFullLocalDataPath. Load parses the file and keeps both the document and its
 * VersionUrl root element. The three properties then read or write that root's first, second and
 * third children by position, not by name, and Save writes the edited document back. Before a
 * successful Load, the properties read empty and ignore writes, and Save returns false.
 */
using System;
using System.Xml;
using System.IO;


namespace CommonHelper
{
    public class LOVersionFileHelper
    {
        public const string DefaultFileName = "VersionUrl.xml";

        private ILogger logger_ = null;
        private const string XmlNode_VersionUrl = "VersionUrl";
        private string defaultFile_ = null;
        private XmlDocument doc_ = null;
        /// <summary>
        /// The root element found by Load. It is null before Load runs, after a failed Load, or
        /// when the root has another name.
        /// </summary>
        private XmlNode node_ = null;

        public LOVersionFileHelper()
        {
            logger_ = LoggerManager.Instance.Create(TypeEnum.CommonHelper, this.GetType().ToString());
        }

        public string ServerAddress
        {
            get
            {
                try
                {
                    if (node_ != null)
                    {
                        // Child 0 is used whatever its tag, and comment nodes count as children
                        // too. A missing child throws, which is logged and yields an empty string.
                        return node_.ChildNodes[0].InnerText;
                    }
                }
                catch (Exception exc)
                {
                    logger_.Debugs("ServerAddress get Ex...");
                    logger_.Debugs(exc);
                }

                return string.Empty;
            }
            set
            {
                try
                {
                    if (node_ != null)
                    {
                        node_.ChildNodes[0].InnerText = value;
                    }
                }
                catch (Exception exc)
                {
                    logger_.Debugs("ServerAddress set Ex...");
                    logger_.Debugs(exc);
                }
            }
        }

        public string UpdateSubUrl
        {
            get
            {
                try
                {
                    if (node_ != null)
                    {
                        // Second child by position, with the same rules as ServerAddress.
                        return node_.ChildNodes[1].InnerText;
                    }
                }
                catch (Exception exc)
                {
                    logger_.Debugs("UpdateSubUrl get Ex...");
                    logger_.Debugs(exc);
                }

                return string.Empty;
            }
            set
            {
                try
                {
                    if (node_ != null)
                    {
                        node_.ChildNodes[1].InnerText = value;
                    }
                }
                catch (Exception exc)
                {
                    logger_.Debugs("UpdateSubUrl set Ex...");
                    logger_.Debugs(exc);
                }
            }
        }

        public string UpdatePath
        {
            get
            {
                try
                {
                    if (node_ != null)
                    {
                        // Third child by position, with the same rules as ServerAddress.
                        return node_.ChildNodes[2].InnerText;
                    }
                }
                catch (Exception exc)
                {
                    logger_.Debugs("UpdatePath get Ex...");
                    logger_.Debugs(exc);
                }

                return string.Empty;
            }
            set
            {
                try
                {
                    if (node_ != null)
                    {
                        node_.ChildNodes[2].InnerText = value;
                    }
                }
                catch (Exception exc)
                {
                    logger_.Debugs("UpdatePath set Ex...");
                    logger_.Debugs(exc);
                }
            }
        }

        public bool Load(string versionXmlFile = null)
        {
            if (string.IsNullOrWhiteSpace(versionXmlFile))
            {
                versionXmlFile = DefaultVersionPathFile();
            }

            try
            {
                doc_ = new XmlDocument();
                doc_.XmlResolver = null;
                doc_.Load(versionXmlFile);
                // A true result means the file parsed. A root with another name leaves node_ null,
                // so the properties then read empty.
                node_ = doc_.SelectSingleNode(XmlNode_VersionUrl);
                return true;
            }
            catch (Exception exc)
            {
                logger_.Debugs("Load Ex...");
                logger_.Debugs(exc);
                // Both fields are cleared so that a previously loaded document is not used after a
                // failed load.
                doc_ = null;
                node_ = null;
            }

            return false;
        }

        public bool Save(string versionXmlFile = null)
        {
            if (string.IsNullOrWhiteSpace(versionXmlFile))
            {
                versionXmlFile = DefaultVersionPathFile();
            }

            try
            {
                // Without a successful Load, doc_ is null; the resulting throw is logged and false
                // is returned.
                doc_.Save(versionXmlFile);
                return true;
            }
            catch (Exception exc)
            {
                logger_.Debugs("Save Ex...");
                logger_.Debugs(exc);
            }

            return false;
        }

        private string DefaultVersionPathFile()
        {
            // The default path is computed once per instance and reused by both Load and Save.
            if (string.IsNullOrWhiteSpace(defaultFile_))
            {
                defaultFile_ = Path.Combine(Common.LOFullLocalDataPath, DefaultFileName);
            }

            return defaultFile_;
        }
    }
}
