/*
 * Sends HTTP GET and POST requests with retries and turns each reply into a TransferResult. Both
 * public senders go through SendRequest, which adds the stored S parameter to the URL for
 * non-login URLs, sends the escaped form body, reads the UTF-8 reply and maps JSON error replies
 * or WebException statuses onto ErrorCode. A call made with CookieMode.Save parses Set-Cookie and
 * keeps the session cookie and the S parameter in instance fields. Calls in other modes send that
 * cookie back and append that parameter, so a Save call has to succeed first for later calls to
 * carry a session.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Web.Script.Serialization;
using CommonHelper;
using ServerHelper.Enum;
using ServerHelper.Structs;

namespace ServerHelper
{
    internal class Transfer
    {
        /// <summary>
        /// Field initializers run before this body, so the "MelbeNex" default of UserAgent is
        /// always replaced by a string built from the Evritra, OS and Outlook versions.
        /// </summary>
        public Transfer()
        {
            UserAgent = "LDClientOutlook_" + CommonHelper.Common.EvritraVersion + "_" + CommonHelper.Common.OSVersion + "_" + CommonHelper.Common.OutLookVersion;
            logger_ = CommonHelper.LoggerManager.Instance.Create(CommonHelper.TypeEnum.Plugins, GetType().ToString());
        }

        /// <summary>
        /// The session cookie as "name=value", taken from the last Save-mode reply that could be
        /// parsed; empty until then.
        /// </summary>
        public string Cookie
        {
            get
            {
                return strCookie_;
            }
        }

        /// <summary>
        /// The "S=..." fragment taken from the session cookie; while it is non-empty, SendRequest
        /// appends it to every URL that does not contain "/user/login".
        /// </summary>
        public string CookieParamS
        {
            get
            {
                return strCookieParamS;
            }
        }

        /// <summary>
        /// strParam becomes the escaped form body; nTryTimes is the number of attempts for ordinary
        /// failures.
        /// </summary>
        public TransferResult SendPostRequest(string strUrl, IWebProxy iwpProxy = null, string strParam = null, CookieMode cm = CookieMode.Used, int nTryTimes = 1)
        {
            return SendRequest(strUrl, iwpProxy, strParam, cm, nTryTimes, "POST");
        }

        public TransferResult SendGetRequest(string strUrl, IWebProxy iwpProxy = null, string strParam = null, CookieMode cm = CookieMode.Used, int nTryTimes = 1)
        {
            // A GET request can't carry a body, so its parameters go into the query string.
            if (!string.IsNullOrEmpty(strParam))
            {
                // Uses "&" when the URL already has a query. For example, "list?x=1" with "k=v"
                // becomes "list?x=1&k=v" after escaping, and plain "list" becomes "list?k=v".
                strUrl += (strUrl.Contains('?') ? "&" : "?") + LDTransfer.EscapeSequence(strParam);
                // Cleared so that SendRequest does not also write the same parameters as a body.
                strParam = null;
            }
            return SendRequest(strUrl, iwpProxy, strParam, cm, nTryTimes, "GET");
        }

        /// <summary>
        /// Always returns a TransferResult and never throws: the outer catch logs anything that
        /// escapes the loop and returns tr as it stands. The loop runs at least once, even when
        /// nTryTimes is zero or negative. Success breaks out, and each ordinary failure waits 1.5 s
        /// and decrements the count. For example, nTryTimes 3 with three failures gives three
        /// attempts and three waits, about 4.5 s in total. A thread exception sets the count to
        /// zero and ends the loop.
        /// </summary>
        private TransferResult SendRequest(string strUrl, IWebProxy iwpProxy, string strParam, CookieMode cm, int nTryTimes, string method)
        {
            TransferResult tr = new TransferResult();
            try
            {
                HttpWebRequest httpWReq = null;
                Stream reqStream = null;
                HttpWebResponse httpWRes = null;
                StreamReader sr = null;


                // Starts as Success, so an empty reply body leaves the result successful.
                tr.Code = ServerHelper.Enum.ErrorCode.Success;
                logger_.Debugs("SendRequest**********************Url:" + strUrl + "**********************");
                logger_.Debugs("SendRequest**********************strCookieParamS:" + MaskSecret(strCookieParamS) + "**********************");

                string requestURL = string.Empty;
                // Example with strCookieParamS "S=ab": "list" becomes "list?S=ab", and "list?x=1"
                // becomes "list?x=1&S=ab". Login URLs, or any URL while no S parameter is stored,
                // are used unchanged.
                if (strCookieParamS != string.Empty && !strUrl.Contains('?') && (!strUrl.Contains("/user/login")))
                {
                    requestURL = string.Format(strUrl + "?" + strCookieParamS);
                }
                else if (strCookieParamS != string.Empty && (!strUrl.Contains("/user/login")))
                {
                    requestURL = string.Format(strUrl + "&" + strCookieParamS);
                }
                else
                {
                    requestURL = strUrl;
                }

                do
                {
                    try
                    {
                        // 创建连接Web服务器请求链接
                        System.GC.Collect();
                        // A new HttpWebRequest is built on every attempt because one request
                        // object can be sent only once.
                        httpWReq = (HttpWebRequest)WebRequest.Create(requestURL);
                        httpWReq.Credentials = CredentialCache.DefaultCredentials;
                        // KeepAlive false closes the connection after each reply, and
                        // Expect100Continue false sends the body without waiting for a 100
                        // Continue answer.
                        httpWReq.KeepAlive = false;
                        httpWReq.ServicePoint.Expect100Continue = false;
                        httpWReq.ProtocolVersion = HttpVersion.Version11;
                        httpWReq.Proxy = iwpProxy;
                        httpWReq.Method = method;
                        // The form content type is set for GET too, even though GET requests reach
                        // here without a body.
                        httpWReq.ContentType = "application/x-www-form-urlencoded";
                        httpWReq.UserAgent = UserAgent;

                        logger_.Debugs("WebRequest Created!***********************************");
                        // Save mode sends no stored cookie and gives the request an empty
                        // container, so a login starts without the old session; the new cookie is
                        // read from the Set-Cookie header later.
                        if (cm == CookieMode.Save)
                        {
                            httpWReq.CookieContainer = new CookieContainer();
                        }
                        else
                        {
                            // All other modes send strCookie_ as a raw Cookie header, which is
                            // empty until a Save call has parsed a cookie.
                            httpWReq.Headers.Set(HttpRequestHeader.Cookie, strCookie_);
                        }
                        logger_.Debugs("WebRequest Headers Set!***********************************");
                        if (!string.IsNullOrEmpty(strParam))
                        {
                            // The body is escaped first, and ContentLength is set from the UTF-8
                            // byte count, not the character count.
                            string param = LDTransfer.EscapeSequence(strParam);
                            // ContentLength must be set before GetRequestStream is called, because
                            // HttpWebRequest rejects changes to it once the stream is open.
                            byte[] byPostData = Encoding.UTF8.GetBytes(param);

                            httpWReq.ContentLength = byPostData.Length;
                            reqStream = httpWReq.GetRequestStream();
                            // 组织POST数据包     
                            reqStream.Write(byPostData, 0, byPostData.Length);
                            // 释放请求数据流
                            if (reqStream != null)
                            {
                                // Closing the request stream finishes the body before GetResponse
                                // is called.
                                reqStream.Close();
                                reqStream = null;
                            }
                        }

                        logger_.Debugs("WebRequest to Post Param:" + MaskSecret(strParam) + "***********************************");
                        // 向Web服务器发送请求并接收响应
                        httpWRes = (HttpWebResponse)httpWReq.GetResponse();

                        // 获得响应流
                        sr = new StreamReader(httpWRes.GetResponseStream(), Encoding.UTF8);
                        // 响应信息
                        tr.Response = sr.ReadToEnd();
                        // The reply is logged unmasked, unlike the cookie and the parameters.
                        logger_.Debugs("rr.Response:" + tr.Response);
                        // 保存Cookie
                        if (cm == CookieMode.Save)
                        {
                            try
                            {
                                // If Set-Cookie or the session name in it is missing, Substring
                                // below throws; the catch logs it and keeps the older cookie
                                // values, so the request still counts as successful.
                                string strCookie_last = httpWRes.Headers[HttpResponseHeader.SetCookie];
                                // The header text is next cut to start at the session cookie name.
                                // For example, "a=1, X-EVRITRA-SESS-ID=ab12; S=xy; Path=/" becomes
                                // "X-EVRITRA-SESS-ID=ab12; S=xy; Path=/".
                                logger_.Debugs("*****************************Cookie:" + MaskSecret(strCookie_last) + "**********************");
                                // 获取实际Cookie值
                                strCookie_ = strCookie_last.Substring(strCookie_last.IndexOf(sessionCookieName));
                                logger_.Debugs("*****************************Cookie:" + MaskSecret(strCookie_) + "**********************");
                                // Takes the text from the first "S=" up to the next ';'. With the
                                // example above this gives "S=xy". When no "S=" is present, the
                                // earlier S parameter is kept and tr.ParamS is not set.
                                if (strCookie_.Contains("S="))
                                {
                                    strCookieParamS = strCookie_.Substring(strCookie_.IndexOf("S="));
                                    strCookieParamS = strCookieParamS.Split(';')[0];
                                    tr.ParamS = strCookieParamS;
                                }
                                // Keeps only "X-EVRITRA-SESS-ID=value". For example,
                                // "X-EVRITRA-SESS-ID=ab12; Path=/" becomes
                                // "X-EVRITRA-SESS-ID=ab12".
                                strCookie_ = strCookie_.Split(';')[0];
                                // pos is the length of the value after "=", so pos <= 1 means the
                                // value is at most one character long. In that case the raw header
                                // is searched for another occurrence of the name.
                                int pos = strCookie_.Length - sessionCookieName.Length;
                                // cookie搜索没找到
                                if (pos <= 1)
                                {
                                    // Fallback search: the raw header is split on ';', and the
                                    // first piece that contains the name and is not identical to
                                    // the current cookie replaces it, from the name onward.
                                    string[] cookiearray = strCookie_last.Split(';');
                                    foreach (string item in cookiearray)
                                    {
                                        int index = item.IndexOf(sessionCookieName);
                                        if (index >= 0)
                                        {
                                            string temp = item.Substring(index);
                                            if(!string.IsNullOrWhiteSpace(temp) && item != strCookie_)
                                            {
                                                strCookie_ = temp;
                                                break;
                                            }
                                        }
                                    }
                                }

                                logger_.Debugs("*****************************Cookie:" + MaskSecret(strCookie_) + "**********************");
                                logger_.Debugs("*****************************strCookieParamS:" + MaskSecret(strCookieParamS) + "**********************");
                            }
                            catch(Exception ex)
                            {
                                // A parse failure leaves strCookie_ and strCookieParamS as they
                                // were before this reply, apart from anything already assigned
                                // before the exception.
                                logger_.Debugs("Cookie Parse Failed Exception:" + ex.Message);
                            }
                        }

                        // 解析结果集
                        if (!string.IsNullOrEmpty(tr.Response))
                        {
                            // Error replies are found by the exact text "type":"error" with no
                            // spaces. The parsed State is cast to ErrorCode, so its numbers must
                            // line up with that enum.
                            if (tr.Response.Contains("\"type\":\"error\""))
                            {
                                tr.ErrInfo = ParseJsonString(tr.Response, typeof(ErrorInfo));
                                tr.Code = (ServerHelper.Enum.ErrorCode)tr.ErrInfo.State;
                            }
                            else
                            {
                                tr.Code = ServerHelper.Enum.ErrorCode.Success;
                            }
                        }
                        // Closing here and nulling the references lets the finally block skip
                        // objects that are already closed.
                        if (httpWRes != null)
                        {
                            httpWRes.Close();
                            httpWRes = null;
                        }

                        if (sr != null)
                        {
                            sr.Close();
                            sr = null;
                        }

                        // Leaves the retry loop; the finally block still runs before the loop
                        // ends.
                        break;
                    }
                    catch (Exception e)
                    {
                        // 异常时处理
                        logger_.Debugs("SendRequest Ex..." + e.ToString());
                        // 中断建立链接
                        if (httpWReq != null)
                        {
                            // Aborting and closing here frees the connection before the wait and
                            // the next attempt.
                            httpWReq.Abort();
                            httpWReq = null;
                        }

                        // 释放请求数据流
                        if (reqStream != null)
                        {
                            reqStream.Close();
                            reqStream = null;
                        }

                        // 关闭请求响应流
                        if (httpWRes != null)
                        {
                            httpWRes.Close();
                            httpWRes = null;
                        }

                        if (sr != null)
                        {
                            sr.Close();
                            sr = null;
                        }
                        // FAIL and an empty reply are the defaults for this failure; the
                        // WebException branch below may overwrite both.
                        tr.Code = ServerHelper.Enum.ErrorCode.FAIL;
                        tr.Response = string.Empty;
                        // Thread abort, interrupt and state exceptions stop the retries at once,
                        // with no wait.
                        if (e is ThreadAbortException || e is ThreadInterruptedException || e is ThreadStateException)
                        {
                            nTryTimes = 0;
                        }
                        else
                        {
                            if (e is WebException)
                            {
                                WebException webEx = (WebException)e;
                                // The WebExceptionStatus value is cast straight to ErrorCode, so
                                // the two enums must share numbers for these statuses.
                                tr.Code = (ServerHelper.Enum.ErrorCode)webEx.Status;
                                tr.ErrInfo.Code = webEx.Status.ToString();
                                tr.ErrInfo.Message = e.Message;
                                // 从异常处理的响应中获取错误结果
                                if (webEx.Status == WebExceptionStatus.ProtocolError)
                                {
                                    HttpWebResponse res = webEx.Response as HttpWebResponse;
                                    StreamReader read = new StreamReader(res.GetResponseStream(), Encoding.UTF8);

                                    tr.Response = read.ReadToEnd();
                                    read.Close();
                                    if (!string.IsNullOrEmpty(tr.Response))
                                    {
                                        tr.ErrInfo = ParseJsonString(tr.Response, typeof(ErrorInfo));
                                        tr.Code = (ServerHelper.Enum.ErrorCode)tr.ErrInfo.State;
                                    }
                                }
                                else if (webEx.Status == WebExceptionStatus.NameResolutionFailure)
                                {
                                    string eresult = e.Message;
                                    // Keeps the message from the first single quote onward. For
                                    // example, "The remote name could not be resolved: 'srv'"
                                    // yields "'srv'".
                                    string s = eresult.Substring(eresult.IndexOf('\''));
                                    tr.ErrInfo.Message = "未能解析此远程名称:" + s;
                                }
                            }
                            // The 1.5 s wait also follows the last failed attempt, before the loop
                            // ends.
                            Thread.Sleep(1500);
                            nTryTimes--;
                        }

                        // Only a proxy that is a WebProxy instance has its address logged; any
                        // other IWebProxy logs an empty string.
                        string proxyUrl = string.Empty;

                        if (iwpProxy != null)
                        {
                            WebProxy proxy = iwpProxy as WebProxy;
                            if (proxy != null)
                            {
                                proxyUrl = proxy.Address.OriginalString;
                            }
                        }
                        logger_.Debugs(string.Format("Url:{0}, Param:{1}, CookieMode:{2}, SID:{3}, Proxy:{4}", strUrl, MaskSecret(strParam), cm.ToString(), MaskSecret(strCookie_), proxyUrl));
                        logger_.Debugs(e.GetType().ToString());
                        logger_.Debugs(e);
                    }
                    finally
                    {
                        // 中断建立链接
                        if (httpWReq != null)
                        {
                            httpWReq.Abort();
                            httpWReq = null;
                        }

                        // 释放请求数据流
                        if (reqStream != null)
                        {
                            reqStream.Close();
                            reqStream = null;
                        }

                        // 关闭请求响应流
                        if (httpWRes != null)
                        {
                            httpWRes.Close();
                            httpWRes = null;
                        }

                        if (sr != null)
                        {
                            sr.Close();
                            sr = null;
                        }
                    }
                }
                while (nTryTimes > 0);
            }
            catch (Exception e)
            {
                logger_.Debugs("SendRequest Ex: " + e.Message);
            }
            // A forced collection after each request, matching the one made before each attempt.
            System.GC.Collect();
            return tr;
        }

        /// <summary>
        /// 解析JSON字符串转为JSON对象
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        private ErrorInfo ParseJsonString(string json, Type t)
        {
            try
            {
                JavaScriptSerializer jss = new JavaScriptSerializer();
                return (ErrorInfo)jss.Deserialize(json, t);
            }
            catch (Exception e)
            {
                logger_.Debugs("TransferLayer ParseJsonString Ex...");
                logger_.Debugs(e);
                return (ErrorInfo)t.GetConstructor(Type.EmptyTypes).Invoke(null);
            }
        }

        /// <summary>
        /// Null or empty values are returned as they are, and anything else becomes "******", so
        /// the logs show whether a value was present without showing its content.
        /// </summary>
        private static string MaskSecret(string value)
        {
            return string.IsNullOrEmpty(value) ? value : "******";
        }


        private CommonHelper.ILogger logger_;
        /// <summary>
        /// The constructor always replaces this default.
        /// </summary>
        private string UserAgent = "MelbeNex";
        /// <summary>
        /// While empty, no S parameter is appended to request URLs.
        /// </summary>
        private string strCookieParamS = string.Empty;
        private string strCookie_ = string.Empty;
        /// <summary>
        /// The name includes the "=", so the cookie length minus this length is the length of the
        /// cookie value.
        /// </summary>
        private string sessionCookieName = "X-EVRITRA-SESS-ID=";
    }
}
