/*
 * Holds proxy, server and certification settings as one mutable record. The constructor supplies
 * the defaults: automatic proxy over HTTP, empty proxy credentials, port "0", both addresses read
 * from Common.Cfg, and certification and company user turned off. CopyTo overwrites another
 * instance property by property, which lets an existing object take new values without its
 * reference being replaced. The two nested enums give the proxy mode and the proxy protocol.
 */
using CommonHelper;

namespace DBHelper.Model
{
    /// <summary>
    /// 高级设置
    /// </summary>
    public class AdvancedSettingModel
    {
        public AdvancedSettingModel()
        {
            ID = 1;
            ProxyMethod = ProxyMethodType.AutoProxy;
            ProxyInternet = ProxyInternetType.HTTP;
            ProxyAddress = "";
            // Port is kept as a string, so the default "0" is text; nothing in this class checks
            // that it parses as a number.
            ProxyPort = "0";
            ProxyUser = "";
            // Password checking is off by default, and the user and password stay empty.
            ProxyCheckPassword = false;
            ProxyPassword = "";
            // Server and authentication addresses default from configuration, the server address
            // with the trailing slash that ApplyServerSetting stores it with.
            ServerAddress = Common.Cfg.ServerAddressWithEndSlash;
            UseCertification = false;
            CertificationAddress = Common.Cfg.AuthAddressNoEndSlash;
            UseCompanyUser = false;
        }
        public int ID { get; set; }
        public ProxyMethodType ProxyMethod { get; set; }
        public ProxyInternetType ProxyInternet { get; set; }
        public string ProxyAddress { get; set; }
        public string ProxyPort { get; set; }
        public bool ProxyCheckPassword { get; set; }
        public string ProxyUser { get; set; }
        public string ProxyPassword { get; set; }
        public string ServerAddress { get; set; }
        public bool UseCertification { get; set; }
        public string CertificationAddress { get; set; }
        public bool UseCompanyUser { get; set; }

        /// <summary>
        /// Copies all twelve properties, ID included, onto asm and overwrites whatever it held. asm
        /// must not be null, or the first assignment throws NullReferenceException. String values
        /// end up shared between the two objects, which causes no trouble because strings are
        /// immutable.
        /// </summary>
        public void CopyTo(AdvancedSettingModel asm)
        {
            asm.ID = ID;
            asm.ProxyMethod = ProxyMethod;
            asm.ProxyInternet = ProxyInternet;
            asm.ProxyAddress = ProxyAddress;
            asm.ProxyPort = ProxyPort;
            asm.ProxyCheckPassword = ProxyCheckPassword;
            asm.ProxyUser = ProxyUser;
            asm.ProxyPassword = ProxyPassword;
            asm.ServerAddress = ServerAddress;
            asm.UseCertification = UseCertification;
            asm.CertificationAddress = CertificationAddress;
            asm.UseCompanyUser = UseCompanyUser;
        }

        /// <summary>
        /// NoProxy is 0, so AutoProxy is 1 and ManualProxy is 2.
        /// </summary>
        public enum ProxyMethodType
        {
            /// <summary>
            /// 不使用
            /// </summary>
            NoProxy = 0,
            /// <summary>
            /// 自动检测
            /// </summary>
            AutoProxy,
            /// <summary>
            /// 使用代理服务器
            /// </summary>
            ManualProxy
        }
        /// <summary>
        /// HTTP, with value 0, is the only member, so it is also the value a default
        /// ProxyInternetType takes.
        /// </summary>
        public enum ProxyInternetType
        {
            /// <summary>
            /// 网页
            /// </summary>
            HTTP = 0,
            
        }
    }
}
