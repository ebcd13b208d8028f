/*
 * Holds two login results built on ResponseBase. ResponseLogin carries an evritra_token, a
 * currentTime and a captcha flag. ResponseLoginCaptche carries the token and currentTime plus an
 * app name, a result flag and a message. Both constructors leave currentTime unset, so it starts
 * at zero.
 */
using System.Runtime.Serialization;

namespace ServerHelper.Structs
{
    [DataContract]
    public class ResponseLogin : ResponseBase
    {
        public ResponseLogin()
        {
            // Captcha starts false, so a new object reports no captcha until the value is set.
            Captcha = false;
            evritra_token = string.Empty;
        }

        [DataMember(Name="evritra_token")]
        public string evritra_token { get; set; }

        [DataMember(Name="currentTime")]
        public long currentTime { get; set; }

        [DataMember(Name="captcha")]
        public bool Captcha { get; set; }
    }

    //登录验证码
    public class ResponseLoginCaptche : ResponseBase
    {
        public ResponseLoginCaptche()
        {
            evritra_token = string.Empty;
            app_name = string.Empty;
            // result starts false, so a check on it fails unless the value is explicitly set to
            // true.
            result = false;
            message = string.Empty;
        }

        [DataMember(Name="currentTime")]
        public long currentTime { get; set; }

        [DataMember(Name="evritra_token")]
        public string evritra_token { get; set; }

        [DataMember(Name="app_name")]
        public string app_name { get; set; }

        [DataMember(Name="result")]
        public bool result { get; set; }

        [DataMember(Name="message")]
        public string message { get; set; }
    }
}
