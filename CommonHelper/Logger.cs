/*
 * Appends timestamped, tab-separated lines to text files under the roaming application-data
 * folder: one main log per assembly version plus four side logs. Each public method builds a line
 * from the thread id and name, the local time, the layer and class given at construction, and the
 * text. It then passes the line to one of three WriteStringToTxtFile overloads. Each overload
 * holds its own static lock, so writes are serialized across every Logger instance. It creates the
 * folder and file on first use and deletes a file over 512 KB before appending. Failed side-log
 * writes are reported through Debugs(Exception) into the main log.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;

namespace CommonHelper
{
    public class Logger : ILogger
    {
        /// <summary>
        /// Guards only the main log file; being static, it serializes writes from every Logger
        /// instance in the process. Code holding it must take no other of these locks, since the
        /// other two overloads take it nested when they report failures.
        /// </summary>
        private static object objlock = new Object();
        /// <summary>
        /// Shared by both upload logs, so a write to one waits for a write to the other.
        /// </summary>
        private static object objlockupload = new Object();
        /// <summary>
        /// The executing assembly's version is part of the name, so each version starts its own
        /// main log; CreatTxtFile strips this exact name to find the folder.
        /// </summary>
        private static string logname = "log" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version + ".txt";
        private static string logpath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"Evritra\EvritraData\OutlookLog\" + logname);
        private static string uploadpath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"Evritra\EvritraData\OutlookLog\" + "log_upload.txt");
        private static string uploadpathlittle = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"Evritra\EvritraData\OutlookLog\" + "log_upload_little.txt");
        private static string debugfilepath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"Evritra\EvritraData\OutlookLog\" + "log_debugfile.txt");
        private static string debugNetSelect = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"Evritra\EvritraData\OutlookLog\" + "log_NetSelect.txt");
        private string layerenum;
        private string classname;

        /// <summary>
        /// Shared by the folder and net-select logs, which both go through the three-argument
        /// overloads.
        /// </summary>
        private static object objlockfile = new Object();//txt file lock


        public Logger(TypeEnum layerEnum, string className)
        {
            // Stored as the member name, e.g. TypeEnum.Ribbon becomes "Ribbon", and written as the
            // third column of every line.
            layerenum = layerEnum.ToString();
            classname = className;
        }


        public void Debugs(string message)
        {
            //● 重量级结构StringBuilder--重量级变量，方便传递到各个方法中--方便通过System.Threading.Thread.CurrentThread.ManagedThreadId获取线程ID
            StringBuilder strContent = new StringBuilder();
            // Thread.Name is null for unnamed threads, so thread 7 without a name yields "7 " with
            // a trailing space.
            var threadNameSelf = System.Threading.Thread.CurrentThread.ManagedThreadId + " " + System.Threading.Thread.CurrentThread.Name;
            // DateTime.Now.ToString() uses the current culture's format, so timestamps look
            // different on machines with different regional settings.
            strContent.AppendFormat("{0}: \t{1}: \t{2}: \t{3}: \t{4}", threadNameSelf, System.DateTime.Now.ToString(), layerenum, classname, message);
            WriteStringToTxtFile(strContent);
        }





        public void Debugs(Exception ex)
        {
            //● 重量级结构StringBuilder--重量级变量，方便传递到各个方法中
            StringBuilder strContent = new StringBuilder();
            var threadNameSelf = System.Threading.Thread.CurrentThread.ManagedThreadId + " " + System.Threading.Thread.CurrentThread.Name;
            // Exception entries span three lines: the message on the header line, then source and
            // stack trace each indented by a tab; WriteLine ends the last one.
            strContent.AppendFormat("{0}: \t{1}: \t{2}: \t{3}: \t{4}" + "\r\n", threadNameSelf, System.DateTime.Now.ToString(), layerenum, classname, "ex.Message: " + ex.Message);
            strContent.AppendFormat("\t{0}" + "\r\n", "ex.Source: " + ex.Source);
            strContent.AppendFormat("\t{0}", "ex.StackTrace: " + ex.StackTrace);
            WriteStringToTxtFile(strContent);
        }


        public void DebugsUpload(string message)
        {
            //● 重量级结构StringBuilder--重量级变量，方便传递到各个方法中
            StringBuilder strContent = new StringBuilder();
            var threadNameSelf = System.Threading.Thread.CurrentThread.ManagedThreadId + " " + System.Threading.Thread.CurrentThread.Name;
            strContent.AppendFormat("{0}: \t{1}: \t{2}: \t{3}: \t{4}", threadNameSelf, System.DateTime.Now.ToString(), layerenum, classname, message);
            // Goes through the two-argument overload, whose failures land in the main log via
            // Debugs(Exception).
            WriteStringToTxtFile(strContent, uploadpath);
        }

        public void DebugsUploadLittle(string message)
        {
            //● 重量级结构StringBuilder--重量级变量，方便传递到各个方法中
            StringBuilder strContent = new StringBuilder();
            var threadNameSelf = System.Threading.Thread.CurrentThread.ManagedThreadId + " " + System.Threading.Thread.CurrentThread.Name;
            strContent.AppendFormat("{0}: \t{1}: \t{2}: \t{3}: \t{4}", threadNameSelf, System.DateTime.Now.ToString(), layerenum, classname, message);
            WriteStringToTxtFile(strContent, uploadpathlittle);
        }


        public void DebugsFolder(string message)
        {
            //● 重量级结构StringBuilder--重量级变量，方便传递到各个方法中
            StringBuilder strContent = new StringBuilder();
            var threadNameSelf = System.Threading.Thread.CurrentThread.ManagedThreadId + " " + System.Threading.Thread.CurrentThread.Name;
            strContent.AppendFormat("{0}: \t{1}: \t{2}: \t{3}: \t{4}", threadNameSelf, System.DateTime.Now.ToString(), layerenum, classname, message);
            // The third argument must equal the file name without ".txt" so CreatTxtFile can cut
            // it off to get the folder.
            WriteStringToTxtFile(strContent, debugfilepath, "log_debugfile");
        }
        public void DebugsNetSelect(string message)
        {
            //● 重量级结构StringBuilder--重量级变量，方便传递到各个方法中
            StringBuilder strContent = new StringBuilder();
            var threadNameSelf = System.Threading.Thread.CurrentThread.ManagedThreadId + " " + System.Threading.Thread.CurrentThread.Name;
            strContent.AppendFormat("{0}: \t{1}: \t{2}: \t{3}: \t{4}", threadNameSelf, System.DateTime.Now.ToString(), layerenum, classname, message);
            WriteStringToTxtFile(strContent, debugNetSelect, "log_NetSelect");
        }
        

        /// <summary>
        /// If writing fails, the catch hands the exception to the trace listeners: logging it
        /// back through this same method would recurse while the failure lasts.
        /// </summary>
        private void WriteStringToTxtFile(StringBuilder message)
        {
            lock (objlock)
            {
                try
                {

                    if (!File.Exists(logpath)) //若文件不存在，先创建
                    {
                        CreatTxtFile(logpath);
                    }
                    else 
                    {
                        // Integer division: a 524,800-byte file gives 512 and is kept, while
                        // 525,312 bytes gives 513 and is deleted. The whole file is read to obtain
                        // its length.
                        if (File.ReadAllBytes(logpath).Count() / 1024 > 512)
                        {
                            // After deletion the append writer below recreates the file empty; the
                            // folder still exists because the file did.
                            File.Delete(logpath);
                        }

                    }

                    // Append mode writes at the end and creates the file if missing; the using
                    // block closes it after every line.
                    using (StreamWriter swFromFile = new System.IO.StreamWriter(logpath, true))
                    {
                        swFromFile.WriteLine(message.ToString());
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex);

                }
            }
        }

        private void WriteStringToTxtFile(StringBuilder message, string path)
        {
            lock (objlockupload)
            {
                try
                {

                    if (!File.Exists(path)) //若文件不存在，先创建
                    {
                        CreatTxtFile(path);
                    }
                    else 
                    {
                        if (File.ReadAllBytes(path).Count() / 1024 > 512)
                        {
                            File.Delete(path);//超过512k 则删除
                        }

                    }

                    using (StreamWriter swFromFile = new System.IO.StreamWriter(path, true))
                    {
                        swFromFile.WriteLine(message.ToString());
                    }
                }
                catch (Exception ex)
                {
                    // Runs while objlockupload is still held and then takes objlock, the main
                    // log's lock.
                    this.Debugs(ex);

                }
            }
        }


        private void WriteStringToTxtFile(StringBuilder message, string path,string debugfilename)
        {
            lock (objlockfile)
            {
                try
                {

                    if (!File.Exists(path)) //若文件不存在，先创建
                    {
                        CreatTxtFile(path, debugfilename);
                    }
                    else
                    {
                        if (File.ReadAllBytes(path).Count() / 1024 > 512)
                        {
                            File.Delete(path);//超过512k 则删除
                        }

                    }

                    using (StreamWriter swFromFile = new System.IO.StreamWriter(path, true))
                    {
                        swFromFile.WriteLine(message.ToString());
                    }
                }
                catch (Exception ex)
                {
                    this.Debugs(ex);

                }
            }
        }


        public void CreatTxtFile(string path)
        {
            // Removes whichever known file name ends the path, leaving its folder; for uploadpath
            // or logpath this leaves the OutlookLog folder.
            string pathfile = path.Replace(@"\" + logname, "")
                                  .Replace(@"\log_update.txt", "")
                                  .Replace(@"\log_upload.txt","")
                                  .Replace(@"\log_upload_little.txt", "");

            DirectoryInfo info = new System.IO.DirectoryInfo(pathfile);
            // Create does nothing if the directory already exists and also creates any missing
            // parent folders.
            info.Create();

            if (!File.Exists(path))
            {
                // File.Create returns an open stream; closing it at once releases the handle
                // before the StreamWriter opens the file.
                File.Create(path).Close();
            }
        }


        public void CreatTxtFile(string path,string debugfilename)
        {
            // For example, debugfilename "log_debugfile" removes "\log_debugfile.txt" from
            // debugfilepath, leaving the OutlookLog folder.
            string pathfile = path.Replace(@"\" + debugfilename + ".txt", "");

            DirectoryInfo info = new System.IO.DirectoryInfo(pathfile);
            info.Create();

            if (!File.Exists(path))
            {
                File.Create(path).Close();
            }
        }


    }
}
