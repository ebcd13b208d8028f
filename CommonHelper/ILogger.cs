/*
 * Declares the logging calls Logger implements: five message-string methods and one overload
 * taking an exception.
 */
using System;

namespace CommonHelper
{
   public interface ILogger
    {
        void Debugs(string message);
        void Debugs(Exception ex);
        void DebugsUpload(string message);
        void DebugsUploadLittle(string message);//小弹窗上传
        void DebugsFolder(string message);
        void DebugsNetSelect(string message);
    }
}
