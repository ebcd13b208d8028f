using CommonHelper;
using Newtonsoft.Json;
using ServerHelper.Enum;
using ServerHelper.Structs;
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;

namespace ServerHelper
{
    /// <summary>
    /// 传输内核导入类
    /// </summary>
    class LDTransferDllImport
    {
        /// <summary>
        /// Every entry point below binds to this one library name, which is resolved by the
        /// standard DLL search when the first import is called.
        /// </summary>
        private const string dllpath = "LDTransMgr.dll";
        /// <summary>
        /// Reached only through Instance, because the wrappers below are static and log through the
        /// singleton.
        /// </summary>
        private ILogger logger;

        /// <summary>
        /// 获取传输对象的内存指针
        /// LDTransMgr * WINAPI GetTransMgr();
        /// </summary>
        /// <returns></returns>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetTransMgr();

        /// <summary>
        /// 向传输内核设置参数
        /// void CALLBACK SetParam(InitParamName ipn, const char *);
        /// </summary>
        /// <param name="ipn"></param>
        /// <param name="strParam"></param>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetParam(InitParamName ipn, IntPtr strParam);

        /// <summary>
        /// 初始化传输任务管理对象
        /// void CALLBACK Init();
        /// </summary>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void Init();
        
        //void CALLBACK SetWriteLogFunc(WriteLogCallback logFunc);
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void SetWriteLogFunc(WriteLogCallbackDelegate logFunc);

        /// <summary>
        /// 创建传输任务
        /// const char * CALLBACK NewTask(const char* , const char *,const char *, bool, int, const char*);
        /// </summary>
        /// <param name="strGroupId"></param>
        /// <param name="strFileInfoJson"></param>
        /// <param name="strLocalPath"></param>
        /// <param name="bIsUpload"></param>
        /// <param name="nPriority"></param>
        /// <param name="strPassword"></param>
        /// <returns></returns>
        [DllImport(dllpath, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr NewTask(IntPtr strGroupId, IntPtr strFileInfoJson, IntPtr strLocalPath, bool bIsUpload, int nPriority, IntPtr strPassword);

        /// <summary>
        /// 创建下载任务（指定Url）
        /// const char* _STDCALL NewUrlDownloadTask(const char * strGroupId, const char *strUrl, const char *strLocalPath, int nPriority);
        /// </summary>
        /// <param name="strGroupId"></param>
        /// <param name="strUrl"></param>
        /// <param name="strLocalPath"></param>
        /// <param name="nPriority"></param>
        /// <returns></returns>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr NewUrlDownloadTask(string strGroupId, string strUrl, string strLocalPath, int nPriority);

        /// <summary>
        /// 创建传输任务（异步）
        /// void CALLBACK NewTaskAsync(const char * strGroupId, const char *strSBoxFileInfo, const char *strLocalPath, bool bIsUpload, int nPriority, const char* strPassword);
        /// </summary>
        /// <param name="strGroupId"></param>
        /// <param name="strFileInfoJson"></param>
        /// <param name="strLocalPath"></param>
        /// <param name="bIsUpload"></param>
        /// <param name="nPriority"></param>
        /// <param name="strPassword"></param>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void NewTaskAsync(string strGroupId, string strFileInfoJson, string strLocalPath, bool bIsUpload, int nPriority, string strPassword);

        /// <summary>
        /// 获取分组下发生状态改变的任务ID
        /// const char * CALLBACK GetChangedTaskIdList(const char *strGroupId);
        /// </summary>
        /// <param name="strGroupId"></param>
        /// <returns></returns>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetChangedTaskIdList(IntPtr strGroupId);

        /// <summary>
        /// 获取发生状态改变的子任务ID
        /// const char* CALLBACK GetChangedSubTaskIdList(const char *strTaskId);
        /// </summary> 
        /// <param name="strTaskId"></param>
        /// <returns></returns>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetChangedSubTaskIdList(string strTaskId);

        /// <summary>
        /// 获取任务信息
        /// const char* CALLBACK GetTaskInfo(const char *strTaskId);
        /// </summary>
        /// <param name="strTaskId"></param>
        /// <returns></returns>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetTaskInfo(string strTaskId);

        /// <summary>
        /// 暂停任务
        /// void CALLBACK PauseTask(const char * strTaskId);
        /// </summary>
        /// <param name="strTaskId"></param>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void PauseTask(string strTaskId);

        /// <summary>
        /// 终止任务
        /// void CALLBACK StopTask(const char * strTaskId);
        /// </summary>
        /// <param name="strTaskId"></param>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern void StopTask(string strTaskId);

        /// <summary>
        /// 开始任务
        /// void CALLBACK StartTask(const char * strTaskId);
        /// </summary>
        /// <param name="strTaskId"></param>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void StartTask(string strTaskId);

        /// <summary>
        /// 删除任务
        /// void CALLBACK DeleteTask(const char * strTaskId);
        /// </summary>
        /// <param name="strTaskId"></param>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeleteTask(string strTaskId);

        /// <summary>
        /// 获取任务id列表
        /// const char* CALLBACK GetTaskIdList(const char * strGroupId, TaskState state);
        /// </summary>
        /// <param name="strGroupId"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetTaskIdList(string strGroupId, TaskState state);

        /// <summary>
        /// 根据不同的 state 获取不同的任务数量
        /// unsigned int CALLBACK GetTaskCount(const char * strGroupId, TaskState state);
        /// </summary>
        /// <param name="strGroupId"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern uint GetTaskCount(string strGroupId, TaskState state);


        /// <summary>
        /// 根据任务Id搜所其所有的子任务Id
        /// const char* CALLBACK GetSubTaskIdList(const char * strTaskId, int nOffset, int nPageSize);
        /// </summary>
        /// <param name="strTaskId"></param>
        /// <param name="nOffset"></param>
        /// <param name="nPageSize"></param>
        /// <returns></returns>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetSubTaskIdList(string strTaskId, int nOffset, int nPageSize);


        /// <summary>
        /// 根据子任务Id获取子任务信息
        /// const char* CALLBACK GetSubTaskInfo(const char * strTaskId, const char * strSubTaskId);
        /// </summary>
        /// <param name="strTaskId"></param>
        /// <param name="strSubTaskId"></param>
        /// <returns></returns>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetSubTaskInfo(string strTaskId, string strSubTaskId);


        /// <summary>
        /// 终止一个组的所有任务
        /// void CALLBACK StopGroup(const char *strGroupId);
        /// </summary>
        /// <param name="strGroupId"></param>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void StopGroup(string strGroupId);


        /// <summary>
        /// 暂停一个组的所有任务
        /// void CALLBACK PauseGroup(const char * strGroupId);
        /// </summary>
        /// <param name="strGroupId"></param>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void PauseGroup(string strGroupId);


        /// <summary>
        /// 恢复一个组的所有任务
        /// void CALLBACK StartGroup(const char *strGroupId);
        /// </summary>
        /// <param name="strGroupId"></param>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void StartGroup(string strGroupId);


        /// <summary>
        /// 删除一个组的所有任务
        /// void CALLBACK DeleteGroup(const char * strGroupId);
        /// </summary>
        /// <param name="strGroupId"></param>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void DeleteGroup(string strGroupId);


        /// <summary>
        /// 删除指针
        /// void CALLBACK DeletePointer(const char *pstr);
        /// </summary>
        /// <param name="p"></param>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void DeletePointer(string p);


        /// <summary>
        ///  释放全局传输对象gMgr
        ///  void CALLBACK Destroy();
        /// </summary>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void Destroy();


        /// <summary>
        /// void CALLBACK LoadTaskFromDb(const char *strGroupId);
        /// </summary>
        /// <param name="strGroupId"></param>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void LoadTaskFromDb(string strGroupId);


        /// <summary>
        /// Takes no group id, unlike LoadTaskFromDb, so it reloads saved tasks for every group at
        /// once.
        /// </summary>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void LoadAllTaskFromDb();

        /// <summary>
        /// The native bool return is marshaled as a 4-byte Win32 BOOL by default, so any non-zero
        /// value reads as true.
        /// </summary>
        [DllImport(dllpath, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern bool IsLoadAllTaskFromDbFinished();

        /// <summary>
        /// Private so that the only instance is the one Instance creates, and its logger is
        /// registered under the transfer-engine category.
        /// </summary>
        private LDTransferDllImport()
        {
            logger = LoggerManager.Instance.Create(TypeEnum.TRANSFERENGINE, "LDTransferDllImport");
        }

        /// <summary>
        /// Mirrors the native WriteLogCallback handed to SetWriteLogFunc. Native code keeps only a
        /// function pointer, so the caller must hold a reference to the delegate for as long as the
        /// engine may log, or the garbage collector can reclaim it.
        /// </summary>
        public delegate void WriteLogCallbackDelegate(LogLevel level, string szLog);


        /// <summary>
        /// 传输对象实例
        /// </summary>
        static LDTransferDllImport _instance = null;
        /// <summary>
        /// Created lazily on first access, which also creates the logger used by LDSetParam's error
        /// path.
        /// </summary>
        public static LDTransferDllImport Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LDTransferDllImport();
                }
                return _instance;
            }
        }


        /// <summary>
        /// 创建传输任务
        /// </summary>
        /// <param name="strGroupId"></param>
        /// <param name="objSBoxFileInfo"></param>
        /// <param name="strLocalPath"></param>
        /// <param name="bIsUpload"></param>
        /// <param name="nPriority"></param>
        /// <param name="strPassword"></param>
        /// <returns></returns>
        public static string NewTask(string strGroupId, SBoxFileInfomation objSBoxFileInfo, string strLocalPath, bool bIsUpload, int nPriority, string strPassword)
        {
            // The native side takes the file information as JSON text, so the object is serialized
            // here first.
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            StringBuilder json = new StringBuilder();
            serializer.Serialize(objSBoxFileInfo, json);
            string strFileInfoJson = json.ToString();

            // Each pointer starts as a native empty string, so a null argument reaches the engine
            // as "" rather than as a null pointer.
            IntPtr _strGroupId = Marshal.StringToHGlobalAuto("");
            IntPtr _strFileInfoJson = Marshal.StringToHGlobalAuto("");
            IntPtr _strLocalPath = Marshal.StringToHGlobalAuto("");
            IntPtr _strPassword = Marshal.StringToHGlobalAuto("");

            if (strGroupId != null)
            {
                Marshal.FreeHGlobal(_strGroupId);
                _strGroupId = Marshal.StringToHGlobalAuto(strGroupId);
            }
            if (strFileInfoJson != null)
            {
                
                // The JSON is always written as UTF-16 to match the CharSet.Unicode on the NewTask
                // import, whatever the Auto choice would be.
                Marshal.FreeHGlobal(_strFileInfoJson);
                _strFileInfoJson = Marshal.StringToHGlobalUni(strFileInfoJson);//MA08589
            }
            if (strLocalPath != null)
            {
                Marshal.FreeHGlobal(_strLocalPath);
                _strLocalPath = Marshal.StringToHGlobalAuto(strLocalPath);
            }
            if (strPassword != null)
            {
                Marshal.FreeHGlobal(_strPassword);
                _strPassword = Marshal.StringToHGlobalAuto(strPassword);
            }
            // Overload resolution picks the IntPtr extern because every string argument is already
            // a pointer, so this does not recurse into the managed wrapper.
            IntPtr strtaskId = LDTransferDllImport.NewTask(_strGroupId, _strFileInfoJson, _strLocalPath, bIsUpload, nPriority, _strPassword);
            foreach (IntPtr p in new[] { _strGroupId, _strFileInfoJson, _strLocalPath, _strPassword })
            {
                Marshal.FreeHGlobal(p);
            }
            // Reads up to the first null terminator. A zero pointer from the engine yields a null
            // task id.
            return Marshal.PtrToStringAuto(strtaskId);
        }

        /// <summary>
        /// 获取分组下发生状态改变的任务ID
        /// </summary>
        /// <param name="strGroupId"></param>
        /// <returns></returns>
        public static string LDGetChangedTaskIdList(string strGroupId)
        {
            // GetChangedTaskIdList is imported with an IntPtr parameter, so the group id is
            // marshaled by hand. A null group id becomes a zero pointer.
            IntPtr groupId = Marshal.StringToHGlobalAuto(strGroupId);
            IntPtr strchangedtask = LDTransferDllImport.GetChangedTaskIdList(groupId);
            Marshal.FreeHGlobal(groupId);
            return Marshal.PtrToStringAuto(strchangedtask);
        }

        /// <summary>
        /// 获取任务信息
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public static string LDGetTaskInfo(string taskId)
        {
            // Unlike LDGetChangedTaskIdList, the id is passed as a string and marshaled by the
            // runtime. Only the returned pointer is converted by hand.
            IntPtr strtaskinfo = LDTransferDllImport.GetTaskInfo(taskId);
            return Marshal.PtrToStringAuto(strtaskinfo);
        }

        /// <summary>
        /// 初始化、向传输内核设置参数
        /// </summary>
        /// <param name="strServerHost"></param>
        /// <param name="strDataServerHost"></param>
        /// <param name="strSessionId"></param>
        /// <param name="strLanguage"></param>
        /// <param name="userDataPath"></param>
        /// <param name="paramS"></param>

        public static void LDSetParam(string strServerHost, string strDataServerHost, string strSessionId, string strLanguage, string userDataPath, string paramS)
        {
            try
            {
                // paramS is expected in "name=value" form, and only the text after the first '='
                // is used. For example, "s=abc" gives "abc", and "s=a=b" gives "a" because Split
                // cuts at every '='.
                // With no '=' or a null paramS there is no symbol, and the other parameters are
                // still set.
                string paramString = (paramS != null && paramS.Contains("=")) ? paramS.Split('=')[1] : string.Empty;

                // All values are marshaled up front. A null string becomes a zero pointer here,
                // but the checks below keep such a pointer from being sent.
                IntPtr _serverHost = Marshal.StringToHGlobalAuto(strServerHost);
                IntPtr _dataServerHost = Marshal.StringToHGlobalAuto(strDataServerHost);
                IntPtr _strSessionId = Marshal.StringToHGlobalAuto(strSessionId);
                IntPtr _strLanguage = Marshal.StringToHGlobalAuto(strLanguage);
                IntPtr _dirPath = Marshal.StringToHGlobalAuto(userDataPath);
                IntPtr _symbol = Marshal.StringToHGlobalAuto(paramString);

                // Each parameter is sent only when its string is non-empty, so a null or ""
                // argument skips that SetParam call rather than passing an empty value.
                if (!string.IsNullOrEmpty(strServerHost))
                {
                    LDTransferDllImport.SetParam(InitParamName.IPN_serverHost, _serverHost);
                }
                if (!string.IsNullOrEmpty(strDataServerHost))
                {
                    LDTransferDllImport.SetParam(InitParamName.IPN_dataServerHost, _dataServerHost);
                }
                if (!string.IsNullOrEmpty(strSessionId))
                {
                    LDTransferDllImport.SetParam(InitParamName.IPN_session, _strSessionId);
                }
                if (!string.IsNullOrEmpty(strLanguage))
                {
                    LDTransferDllImport.SetParam(InitParamName.IPN_language, _strLanguage);
                }
                if (!string.IsNullOrEmpty(userDataPath))
                {
                    LDTransferDllImport.SetParam(InitParamName.IPN_userDataPath, _dirPath);
                }
                if (!string.IsNullOrEmpty(paramString))
                {
                    // The value sent for IPN_s_symbol is the part of paramS after '=', not the
                    // whole string.
                    LDTransferDllImport.SetParam(InitParamName.IPN_s_symbol, _symbol); //MA06861
                }
                foreach (IntPtr p in new[] { _serverHost, _dataServerHost, _strSessionId, _strLanguage, _dirPath, _symbol })
                {
                    Marshal.FreeHGlobal(p);
                }
            }
            catch (Exception e)
            {
                // Failures are logged at debug level and swallowed, so the caller gets no signal
                // that configuration did not complete.
                Instance.logger.Debugs("InitLDTaskMgr Ex...");
                Instance.logger.Debugs(e);
            }
        }

    }
}
