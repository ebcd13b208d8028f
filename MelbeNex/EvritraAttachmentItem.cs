/*
 * Holds the state of one attachment being uploaded from an Outlook mail: the mail it belongs to,
 * the attachment object, progress figures, an upload state, size and path details, and a validity
 * time. The class has no logic of its own, so whatever code sets these properties decides how they
 * relate to each other.
 */
using System;
using CommonHelper;

namespace MelbeNex
{
    /// <summary>
    /// Upload state of an attachment: queued, going up, its link is in the mail, or failed.
    /// </summary>
    public enum UploadStates
    {
        Await,
        Uploading,
        Uploaded,
        Failed
    }

    /// <summary>
    /// Every property is a plain get/set over a private field, so no setter checks ranges or keeps
    /// fields consistent with each other.
    /// </summary>
    public class EvritraAttachmentItem
    {
        /// <summary>
        /// A new item starts uncached, in the Await state, with zero progress and position and an
        /// empty RestTime, taken from the field initializers.
        /// </summary>
        public EvritraAttachmentItem()
        {
            this.IsCached = false;
        }

        private string taskId;

        public string TaskId
        {
          get { return taskId; }
          set { taskId = value; }
        }

        private bool isCached;

        public bool IsCached
        {
            get { return isCached; }
            set { isCached = value; }
        }

        private int mailId;

        public int MailId
        {
            get { return mailId; }
            set { mailId = value; }
        }

        /// <summary>
        /// Keeps the Outlook interop mail object next to the numeric MailId, so callers can reach
        /// the live mail without looking it up again.
        /// </summary>
        private Microsoft.Office.Interop.Outlook._MailItem mailitem;

        public Microsoft.Office.Interop.Outlook._MailItem MailItem
        {
            get { return mailitem; }
            set { mailitem = value; }
        }

        /// <summary>
        /// Typed as object, so a caller must cast it back to the attachment type it stored.
        /// </summary>
        private object outlookAttachment;

        public object OutlookAttachment
        {
            get { return outlookAttachment; }
            set { outlookAttachment = value; }
        }

        /// <summary>
        /// The setter accepts any int, including values below 0 or above 100.
        /// </summary>
        private int progressValue = 0;

        public int ProgressValue
        {
            get { return progressValue; }
            set { progressValue = value; }
        }

        private string restTime = string.Empty;

        public string RestTime
        {
            get { return restTime; }
            set { restTime = value; }
        }

        /// <summary>
        /// Speed starts as null, while RestTime starts as an empty string, so readers of these two
        /// strings must handle different empty values.
        /// </summary>
        private string _Speed;
        public string Speed
        {
            get { return _Speed; }
            set { _Speed = value; }
        }

        private UploadStates _UploadState = UploadStates.Await;
        public UploadStates UploadState
        {
            get { return _UploadState; }
            set { _UploadState = value; }
        }

        private int _AttachmentPosition = 0;
        public int AttachmentPosition
        {
            get { return _AttachmentPosition; }
            set { _AttachmentPosition = value; }
        }

        private string _AttachmentDisplayName;
        public string AttachmentDisplayName
        {
            get { return _AttachmentDisplayName; }
            set { _AttachmentDisplayName = value; }
        }

        /// <summary>
        /// AttachmentLength and PastUploadAttachmentLength are long, so sizes above 2 GB fit. No
        /// setter keeps the uploaded amount at or below the total.
        /// </summary>
        private long _AttachmentLength;
        public long AttachmentLength
        {
            get { return _AttachmentLength; }
            set { _AttachmentLength = value; }
        }

        /// <summary>
        /// Reads as DateTime.MinValue until something assigns it.
        /// </summary>
        private DateTime _ValidDateTime;
        public DateTime ValidDateTime
        {
            get { return _ValidDateTime; }
            set { _ValidDateTime = value; }
        }

        private long _PastUploadAttachmentLength;

        public long PastUploadAttachmentLength
        {
            get { return _PastUploadAttachmentLength; }
            set { _PastUploadAttachmentLength = value; }
        }

        private string _AttachmentCacheSafePath;

        public string AttachmentCacheSafePath
        {
            get { return _AttachmentCacheSafePath; }
            set { _AttachmentCacheSafePath = value; }
        }

        private string _AttachmentSaveToSkyPath;

        public string AttachmentSaveToSkyPath
        {
            get { return _AttachmentSaveToSkyPath; }
            set { _AttachmentSaveToSkyPath = value; }
        }
    }
}
