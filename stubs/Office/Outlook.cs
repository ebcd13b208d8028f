// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook), which can't be had here.
// Only the members that the add-in and the host stand-in call; the objects hold values and raise
// events, the host program (stubs/OutlookHost) plays Outlook's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Outlook
{
    public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);
    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);
    public delegate void ItemEvents_10_AttachmentAddEventHandler(Attachment Attachment);

    public class Application
    {
        private Inspector activeInspector_ = null;

        public Application(string version)
        {
            Version = version;
            Inspectors = new Inspectors(this);
            explorer_ = new Explorer();
        }

        public string Version { get; private set; }

        public Inspectors Inspectors { get; private set; }

        /// <summary>
        /// Raised by MailItem.Send before the mail goes; a handler may cancel it.
        /// </summary>
        public event ApplicationEvents_11_ItemSendEventHandler ItemSend;

        /// <summary>
        /// Stand-in only: the mail that passed ItemSend goes to the host, which plays the transport.
        /// </summary>
        public event Action<MailItem> ItemSent;

        public Inspector ActiveInspector()
        {
            return activeInspector_;
        }

        public Explorer ActiveExplorer()
        {
            return explorer_;
        }

        internal void Activate(Inspector inspector)
        {
            activeInspector_ = inspector;
        }

        internal void Close(Inspector inspector)
        {
            if (activeInspector_ == inspector)
                activeInspector_ = null;
        }

        internal void Send(MailItem item)
        {
            bool cancel = false;
            ApplicationEvents_11_ItemSendEventHandler handler = ItemSend;
            if (handler != null)
                handler(item, ref cancel);
            if (cancel)
                return;

            item.Sent = true;
            Action<MailItem> sent = ItemSent;
            if (sent != null)
                sent(item);
        }

        private Explorer explorer_;
    }

    public class Explorer
    {
    }

    public class Inspectors : IEnumerable
    {
        private Application application_;
        private List<Inspector> list_ = new List<Inspector>();

        internal Inspectors(Application application)
        {
            application_ = application;
        }

        public event InspectorsEvents_NewInspectorEventHandler NewInspector;

        public int Count
        {
            get { return list_.Count; }
        }

        /// <summary>
        /// Opens a window for the item: it becomes the active inspector and NewInspector is raised.
        /// </summary>
        public Inspector Add(object Item)
        {
            Inspector inspector = new Inspector(application_, Item);
            list_.Add(inspector);
            application_.Activate(inspector);
            InspectorsEvents_NewInspectorEventHandler handler = NewInspector;
            if (handler != null)
                handler(inspector);
            return inspector;
        }

        internal void Remove(Inspector inspector)
        {
            list_.Remove(inspector);
        }

        public IEnumerator GetEnumerator()
        {
            return list_.ToArray().GetEnumerator();
        }
    }

    public class Inspector
    {
        private Application application_;

        internal Inspector(Application application, object item)
        {
            application_ = application;
            CurrentItem = item;
        }

        public object CurrentItem { get; private set; }

        public void Activate()
        {
            application_.Activate(this);
        }

        /// <summary>
        /// Outlook's Inspector.Close takes a save mode argument and raises the inspector's Close
        /// event. This stub takes no argument, saves nothing and raises no event. It only removes
        /// the window from Inspectors and clears it as the active inspector.
        /// </summary>
        public void Close()
        {
            application_.Inspectors.Remove(this);
            application_.Close(this);
        }
    }

    public interface _MailItem
    {
        string Subject { get; set; }
        string Body { get; set; }
        string HTMLBody { get; set; }
        Attachments Attachments { get; }
        bool Sent { get; }
        void Send();
    }

    public class MailItem : _MailItem
    {
        private Application application_;

        public MailItem(Application application)
        {
            application_ = application;
            Subject = string.Empty;
            Body = string.Empty;
            HTMLBody = string.Empty;
            Attachments = new Attachments(this);
        }

        public string Subject { get; set; }
        public string Body { get; set; }
        public string HTMLBody { get; set; }
        public Attachments Attachments { get; private set; }
        public bool Sent { get; internal set; }

        public event ItemEvents_10_AttachmentAddEventHandler AttachmentAdd;

        public void Send()
        {
            application_.Send(this);
        }

        internal void OnAttachmentAdd(Attachment attachment)
        {
            ItemEvents_10_AttachmentAddEventHandler handler = AttachmentAdd;
            if (handler != null)
                handler(attachment);
        }
    }

    public class Attachments : IEnumerable
    {
        private MailItem parent_;
        private List<Attachment> list_ = new List<Attachment>();

        internal Attachments(MailItem parent)
        {
            parent_ = parent;
        }

        public int Count
        {
            get { lock (list_) return list_.Count; }
        }

        /// <summary>
        /// 1-based, as in Outlook.
        /// </summary>
        public Attachment this[int index]
        {
            get { lock (list_) return list_[index - 1]; }
        }

        /// <summary>
        /// Copies the file into the mail (later changes to the file don't reach it).
        /// </summary>
        public Attachment Add(object Source)
        {
            // Outlook's Attachments.Add takes either a file path or an Outlook item as Source,
            // plus optional Type, Position and DisplayName arguments. This stub takes only a path
            // string, so any other Source fails the cast. It reads the whole file into memory at
            // once.
            string path = (string)Source;
            Attachment attachment = new Attachment(this, Path.GetFileName(path), File.ReadAllBytes(path));
            lock (list_)
                list_.Add(attachment);
            parent_.OnAttachmentAdd(attachment);
            return attachment;
        }

        public void Remove(int Index)
        {
            lock (list_)
                list_.RemoveAt(Index - 1);
        }

        internal int IndexOf(Attachment attachment)
        {
            lock (list_)
                return list_.IndexOf(attachment) + 1;
        }

        public IEnumerator GetEnumerator()
        {
            lock (list_)
                return list_.ToArray().GetEnumerator();
        }
    }

    public class Attachment
    {
        private Attachments parent_;
        private byte[] data_;

        internal Attachment(Attachments parent, string fileName, byte[] data)
        {
            parent_ = parent;
            FileName = fileName;
            DisplayName = fileName;
            data_ = data;
        }

        public string FileName { get; private set; }
        public string DisplayName { get; set; }

        public int Size
        {
            get { return data_.Length; }
        }

        /// <summary>
        /// 1-based position in the mail's attachments; 0 once removed.
        /// </summary>
        public int Index
        {
            get { return parent_.IndexOf(this); }
        }

        public void SaveAsFile(string Path)
        {
            File.WriteAllBytes(Path, data_);
        }

        public void Delete()
        {
            int index = Index;
            if (index > 0)
                parent_.Remove(index);
        }
    }
}
