/*
 * Wraps the server API calls for the cloud drive: listing a folder, creating share links and
 * folders, checking upload rights, and starting or cancelling transfer tasks. API results are
 * copied into response objects or parsed from JSON, and failed or empty listings come back as
 * empty lists. Transfer task state is cached in taskInfos_ by task id, all under a lock on the
 * dictionary. GetTaskChanged fills it, GetTaskInfo and GetErrTask read it, and CancelTask drops
 * the entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonHelper;
using Newtonsoft.Json.Linq;
using ServerHelper;
using ServerHelper.JsonModel;
using ServerHelper.Structs;

namespace MelbeNex
{
    /// <summary>
    /// 网盘目录、分享链接、上传和传输任务
    /// </summary>
    public partial class ServerMgr
    {
        //传输任务的最新状态，按任务id
        private Dictionary<string, TaskInfo> taskInfos_ = new Dictionary<string, TaskInfo>();

        /// <summary>
        /// 获取网盘目录下的文件夹和文件
        /// </summary>
        public List<TreeNodeJson> GetTreeInfo(string strPath, string strFileType, string strType, string strNeid, string strNsid)
        {
            var tr = LDServerApi.Inst.GetTreeInfo(strPath, strFileType, strType, strNeid, strNsid);
            if (tr.Code != ServerHelper.Enum.ErrorCode.Success || string.IsNullOrWhiteSpace(tr.Response))
                return new List<TreeNodeJson>();

            JToken token = JToken.Parse(tr.Response);
            // The reply is either a bare JSON array or an object whose "content" field holds the
            // array; an object without that field gives an empty list.
            JToken content = token.Type == JTokenType.Array ? token : token["content"];
            return content == null ? new List<TreeNodeJson>() : content.ToObject<List<TreeNodeJson>>();
        }

        /// <summary>
        /// 创建分享链接
        /// </summary>
        public ResponseCreateLink CreateLink(string strPath, DateTime dtValid, string strType, string strNeid, string strNsid)
        {
            var tr = LDServerApi.Inst.CreateLink(strPath, dtValid, strType, strNeid, strNsid);
            ResponseCreateLink response = new ResponseCreateLink();
            response.Code = tr.Code;
            response.Response = tr.Response;
            response.ErrInfo = tr.ErrInfo;
            if (tr.Code == ServerHelper.Enum.ErrorCode.Success && !string.IsNullOrWhiteSpace(tr.Response))
            {
                JObject link = JObject.Parse(tr.Response);
                // Missing fields fall back to an empty URL and access mode 0 instead of null.
                response.Url = (string)link["url"] ?? string.Empty;
                response.AccessMode = (int?)link["access_mode"] ?? 0;
            }
            return response;
        }

        /// <summary>
        /// 上传前检查权限和空间
        /// </summary>
        public ResponseUploadAuth UploadAuth(string strCloudPath, long lSize)
        {
            var tr = LDServerApi.Inst.UploadAuth(strCloudPath, lSize, Common.nsid);
            ResponseUploadAuth response = new ResponseUploadAuth();
            response.Code = tr.Code;
            response.Response = tr.Response;
            response.ErrInfo = tr.ErrInfo;
            return response;
        }

        /// <summary>
        /// 交给传输引擎上传，返回任务id
        /// </summary>
        public string Upload(string strCloudPath, string strLocalPath)
        {
            return LDServerApi.Inst.Upload(strCloudPath, strLocalPath);
        }

        /// <summary>
        /// 获取有变化的传输任务，并记下其最新状态
        /// </summary>
        public List<TaskInfo> GetTaskChanged()
        {
            // Each reported task overwrites the cached entry with the same id, so the cache holds
            // the last state seen for every task reported so far.
            List<TaskInfo> taskList = LDServerApi.Inst.GetTaskChanged();
            lock (taskInfos_)
            {
                foreach (TaskInfo task in taskList)
                    taskInfos_[task.Task_Id] = task;
            }
            return taskList;
        }

        /// <summary>
        /// 任务的最新状态，未知时返回null
        /// </summary>
        public TaskInfo GetTaskInfo(string strTaskId)
        {
            lock (taskInfos_)
            {
                TaskInfo task;
                return taskInfos_.TryGetValue(strTaskId, out task) ? task : null;
            }
        }

        /// <summary>
        /// 出错的传输任务
        /// </summary>
        public List<TaskInfo> GetErrTask()
        {
            // Pulls fresh changes first so newly failed tasks are included. Failed tasks stay in
            // the cache and are returned again on each call until CancelTask removes them.
            GetTaskChanged();
            lock (taskInfos_)
            {
                return taskInfos_.Values.Where(task => task.State == TaskState.StateError).ToList();
            }
        }

        public void CancelTask(string strTaskId)
        {
            // The engine is told first and the cache entry goes afterwards, so GetTaskInfo returns
            // null for this id unless a later GetTaskChanged reports it again.
            LDServerApi.Inst.CancelTask(strTaskId);
            lock (taskInfos_)
            {
                taskInfos_.Remove(strTaskId);
            }
        }

        public ResponseCreateFolder CreateFolder(string strPath, string strPrefixNeid, string strNeid, string strFrom, string strType, string strNsid, string strPid)
        {
            var tr = LDServerApi.Inst.CreateFolder(strPath, strPrefixNeid, strNeid, strFrom, strType, strNsid, strPid);
            ResponseCreateFolder response = new ResponseCreateFolder();
            response.Code = tr.Code;
            response.Response = tr.Response;
            response.ErrInfo = tr.ErrInfo;
            return response;
        }
    }
}
