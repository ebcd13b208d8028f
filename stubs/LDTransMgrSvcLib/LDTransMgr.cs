// Stand-in for the transfer engine COM service (LDTransMgrSvcLib), which can't be had here.
// It does the engine's work for real: each upload task sends its local file to the data server
// on a worker thread and keeps its state, bytes, speed, error and the server's file entry.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace LDTransMgrSvcLib
{
    public interface ILDTransMgrSvc
    {
        void SetParam(int nParamName, string strValue);

        void Init();

        string NewTask(string strGroupId, string strFileInfoJson, string strLocalPath, int nIsUpload, int nPriority, string strPassword);

        string GetChangedTaskIdList(string strGroupId);

        string GetTaskInfo(string strTaskId);

        void DeleteTask(string strTaskId);

        void StopTask(string strTaskId);
    }

    public class LDTransMgr : ILDTransMgrSvc
    {
        // SetParam numbers (ServerHelper.Enum.InitParamName) and task states (ServerHelper.Structs.TaskState).
        private const int ParamDataServerHost = 1;
        private const int ParamSession = 2;
        private const int ParamSSymbol = 5;
        private const int StateWaiting = 1;
        private const int StateRunning = 2;
        private const int StateFinished = 3;
        private const int StateError = 4;
        private const int StateStopped = 5;

        private class TransTask
        {
            public string Id;
            public string GroupId;
            public string LocalPath;
            public string Path;
            public string PathType;
            public int State = StateWaiting;
            public long Size;
            public long SendBytes;
            public long Speed;
            public int UsedTime;
            public int ErrorCode;
            public string ErrorInfo = string.Empty;
            public Dictionary<string, object> BoxFile;
            public bool Changed = true;
            public HttpWebRequest Request;
        }

        private readonly object lock_ = new object();
        private readonly Dictionary<int, string> params_ = new Dictionary<int, string>();
        private readonly Dictionary<string, TransTask> tasks_ = new Dictionary<string, TransTask>();
        private string dataServerHost_ = string.Empty;
        private string session_ = string.Empty;
        private string paramS_ = string.Empty;

        public void SetParam(int nParamName, string strValue)
        {
            lock (lock_)
            {
                params_[nParamName] = strValue ?? string.Empty;
            }
        }

        /// <summary>
        /// Takes the parameters set so far; tasks created after it use them.
        /// </summary>
        public void Init()
        {
            lock (lock_)
            {
                dataServerHost_ = GetParam(ParamDataServerHost);
                session_ = GetParam(ParamSession);
                paramS_ = GetParam(ParamSSymbol);
            }
        }

        public string NewTask(string strGroupId, string strFileInfoJson, string strLocalPath, int nIsUpload, int nPriority, string strPassword)
        {
            var info = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(strFileInfoJson);
            TransTask task = new TransTask();
            task.Id = Guid.NewGuid().ToString("N");
            task.GroupId = strGroupId;
            task.LocalPath = strLocalPath;
            task.Path = Convert.ToString(info["path"]);
            task.PathType = Convert.ToString(info["pathtype"]);
            lock (lock_)
            {
                tasks_[task.Id] = task;
            }
            string url = dataServerHost_ + "v2/files_put/databox" + string.Join("/", task.Path.Split('/').Select(Uri.EscapeDataString))
                + "?path_type=" + Uri.EscapeDataString(task.PathType) + "&overwrite=true&S=" + Uri.EscapeDataString(paramS_);
            string cookie = "X-EVRITRA-SESS-ID=" + session_;
            Thread thread = new Thread(() => Send(task, url, cookie));
            thread.IsBackground = true;
            thread.Start();
            return task.Id;
        }

        public string GetChangedTaskIdList(string strGroupId)
        {
            lock (lock_)
            {
                List<string> ids = new List<string>();
                foreach (TransTask task in tasks_.Values)
                {
                    if (task.Changed && task.GroupId == strGroupId)
                    {
                        task.Changed = false;
                        ids.Add(task.Id);
                    }
                }
                return string.Join(",", ids);
            }
        }

        /// <summary>
        /// TaskInfo JSON of the task ("{}" for an unknown id).
        /// </summary>
        public string GetTaskInfo(string strTaskId)
        {
            Dictionary<string, object> json = new Dictionary<string, object>();
            lock (lock_)
            {
                TransTask task;
                if (tasks_.TryGetValue(strTaskId, out task))
                {
                    json["task_id"] = task.Id;
                    json["state"] = task.State;
                    json["is_folder"] = false;
                    json["size"] = task.Size;
                    json["is_upload"] = true;
                    json["error_code"] = task.ErrorCode;
                    json["error_info"] = task.ErrorInfo;
                    json["complete_bytes"] = task.SendBytes;
                    json["send_bytes"] = task.SendBytes;
                    json["used_time"] = task.UsedTime;
                    json["speed"] = task.Speed;
                    json["group_id"] = task.GroupId;
                    json["box_file"] = task.BoxFile;
                }
            }
            return new JavaScriptSerializer().Serialize(json);
        }

        public void DeleteTask(string strTaskId)
        {
            StopTask(strTaskId);
            lock (lock_)
            {
                tasks_.Remove(strTaskId);
            }
        }

        /// <summary>
        /// Stops a waiting or running task; its request is aborted.
        /// </summary>
        public void StopTask(string strTaskId)
        {
            HttpWebRequest request = null;
            lock (lock_)
            {
                TransTask task;
                if (!tasks_.TryGetValue(strTaskId, out task) || task.State > StateRunning)
                {
                    return;
                }
                SetState(task, StateStopped);
                request = task.Request;
            }
            if (request != null)
            {
                request.Abort();
            }
        }

        private string GetParam(int nParamName)
        {
            string value;
            return params_.TryGetValue(nParamName, out value) ? value : string.Empty;
        }

        private void SetState(TransTask task, int state)
        {
            task.State = state;
            task.Changed = true;
        }

        /// <summary>
        /// Worker thread: POSTs the raw file bytes and reads the server's entry or error reply.
        /// </summary>
        private void Send(TransTask task, string url, string cookie)
        {
            Stopwatch watch = Stopwatch.StartNew();
            try
            {
                using (FileStream file = new FileStream(task.LocalPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.Method = "POST";
                    request.KeepAlive = false;
                    request.AllowWriteStreamBuffering = false;
                    request.ContentType = "application/octet-stream";
                    request.ContentLength = file.Length;
                    request.Headers.Set(HttpRequestHeader.Cookie, cookie);
                    lock (lock_)
                    {
                        if (task.State != StateWaiting)
                        {
                            return;
                        }
                        task.Size = file.Length;
                        task.Request = request;
                        SetState(task, StateRunning);
                    }
                    byte[] buffer = new byte[64 * 1024];
                    using (Stream body = request.GetRequestStream())
                    {
                        int read;
                        while ((read = file.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            body.Write(buffer, 0, read);
                            lock (lock_)
                            {
                                task.SendBytes += read;
                                UpdateTime(task, watch);
                                task.Changed = true;
                            }
                        }
                    }
                    string reply;
                    using (WebResponse response = request.GetResponse())
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        reply = reader.ReadToEnd();
                    }
                    var answer = new JavaScriptSerializer().DeserializeObject(reply) as Dictionary<string, object>;
                    lock (lock_)
                    {
                        UpdateTime(task, watch);
                        if (answer == null || answer.ContainsKey("type") && Convert.ToString(answer["type"]) == "error")
                        {
                            task.ErrorCode = answer != null && answer.ContainsKey("state") ? Convert.ToInt32(answer["state"]) : -1;
                            task.ErrorInfo = answer != null && answer.ContainsKey("message") ? Convert.ToString(answer["message"]) : reply;
                            SetState(task, StateError);
                        }
                        else
                        {
                            task.BoxFile = new Dictionary<string, object>();
                            foreach (string key in new[] { "path", "pathtype", "neid", "prefixneid", "from", "rev", "nsid" })
                            {
                                task.BoxFile[key] = answer.ContainsKey(key) ? Convert.ToString(answer[key]) : string.Empty;
                            }
                            SetState(task, StateFinished);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                lock (lock_)
                {
                    if (task.State != StateStopped)
                    {
                        WebException webEx = ex as WebException;
                        HttpWebResponse response = webEx == null ? null : webEx.Response as HttpWebResponse;
                        task.ErrorCode = response != null ? (int)response.StatusCode : (webEx != null ? (int)webEx.Status : -1);
                        task.ErrorInfo = ex.Message;
                        SetState(task, StateError);
                    }
                }
            }
        }

        private void UpdateTime(TransTask task, Stopwatch watch)
        {
            task.UsedTime = (int)watch.Elapsed.TotalSeconds;
            task.Speed = (long)(task.SendBytes / Math.Max(watch.Elapsed.TotalSeconds, 0.001));
        }
    }
}
