// Stand-in for the VSTO ribbon types (Microsoft.Office.Tools.Ribbon), which can't be had here.
// The controls only hold what the ribbon designers set; the host stand-in reads them to draw its
// buttons and raises Load and Click.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public class RibbonUIEventArgs : EventArgs
    {
    }

    public class RibbonControlEventArgs : EventArgs
    {
        public RibbonControlEventArgs(RibbonControl control)
        {
            Control = control;
        }

        public RibbonControl Control { get; private set; }
    }

    public enum RibbonControlIdType
    {
        Custom = 0,
        Office = 1
    }

    public class RibbonControlId
    {
        public RibbonControlIdType ControlIdType { get; set; }
        public string OfficeId { get; set; }
    }

    public class RibbonFactory
    {
        public RibbonTab CreateRibbonTab()
        {
            return new RibbonTab();
        }

        public RibbonGroup CreateRibbonGroup()
        {
            return new RibbonGroup();
        }

        public RibbonButton CreateRibbonButton()
        {
            return new RibbonButton();
        }
    }

    public abstract class RibbonComponent
    {
        protected RibbonComponent()
        {
            Visible = true;
            Enabled = true;
        }

        public string Name { get; set; }
        public string Label { get; set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }

        public void SuspendLayout()
        {
        }

        public void ResumeLayout(bool performLayout)
        {
        }

        public void PerformLayout()
        {
        }
    }

    public abstract class RibbonControl : RibbonComponent
    {
    }

    public class RibbonTab : RibbonComponent
    {
        internal RibbonTab()
        {
            ControlId = new RibbonControlId();
            Groups = new List<RibbonGroup>();
        }

        public RibbonControlId ControlId { get; private set; }
        public IList<RibbonGroup> Groups { get; private set; }
    }

    public class RibbonGroup : RibbonComponent
    {
        internal RibbonGroup()
        {
            Items = new List<RibbonControl>();
        }

        public IList<RibbonControl> Items { get; private set; }
    }

    public class RibbonButton : RibbonControl
    {
        internal RibbonButton()
        {
        }

        public Image Image { get; set; }
        public bool ShowImage { get; set; }
        public Microsoft.Office.Core.RibbonControlSize ControlSize { get; set; }

        public event RibbonControlEventHandler Click;

        /// <summary>
        /// The host calls this when the user clicks the button.
        /// </summary>
        public void PerformClick()
        {
            RibbonControlEventHandler handler = Click;
            if (handler != null)
                handler(this, new RibbonControlEventArgs(this));
        }
    }

    public class RibbonBase : Component
    {
        public RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
            Tabs = new List<RibbonTab>();
        }

        public RibbonFactory Factory { get; private set; }
        public string Name { get; set; }

        /// <summary>
        /// The kind of window the ribbon belongs to, e.g. "Microsoft.Outlook.Explorer",
        /// "Microsoft.Outlook.Mail.Compose", "Microsoft.Outlook.Mail.Read".
        /// </summary>
        public string RibbonType { get; set; }

        public IList<RibbonTab> Tabs { get; private set; }

        public event RibbonUIEventHandler Load;

        internal void OnLoad()
        {
            RibbonUIEventHandler handler = Load;
            if (handler != null)
                handler(this, new RibbonUIEventArgs());
        }
    }

    /// <summary>
    /// The add-in's ribbons, one set per window (context). The collection made by the add-in is the
    /// root; each window gets a collection of the same type holding that window's ribbons.
    /// </summary>
    public abstract class RibbonCollectionBase
    {
        private RibbonFactory factory_;
        private List<RibbonBase> ribbons_ = new List<RibbonBase>();
        private Dictionary<object, RibbonCollectionBase> contexts_ = new Dictionary<object, RibbonCollectionBase>();

        protected RibbonCollectionBase(RibbonFactory factory)
        {
            factory_ = factory;
        }

        /// <summary>
        /// The window's ribbon of type T; on the root collection, the first one of any window.
        /// </summary>
        protected T GetRibbon<T>() where T : RibbonBase
        {
            lock (contexts_)
            {
                foreach (RibbonBase ribbon in ribbons_)
                    if (ribbon is T)
                        return (T)ribbon;
                foreach (RibbonCollectionBase collection in contexts_.Values)
                    foreach (RibbonBase ribbon in collection.ribbons_)
                        if (ribbon is T)
                            return (T)ribbon;
            }
            return null;
        }

        protected T GetRibbonContextCollection<T>(object context) where T : RibbonCollectionBase
        {
            lock (contexts_)
            {
                RibbonCollectionBase collection;
                if (!contexts_.TryGetValue(context, out collection))
                {
                    collection = (RibbonCollectionBase)Activator.CreateInstance(GetType(),
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { factory_ }, null);
                    contexts_.Add(context, collection);
                }
                return (T)collection;
            }
        }

        /// <summary>
        /// The host opens a window: every ribbon class of the add-in whose RibbonType matches is
        /// created for that window (its constructor runs InitializeComponent) and loaded.
        /// </summary>
        public IList<RibbonBase> LoadRibbons(object context, string ribbonType)
        {
            RibbonCollectionBase collection = GetRibbonContextCollection<RibbonCollectionBase>(context);
            foreach (Type type in GetType().Assembly.GetTypes())
            {
                if (type.IsAbstract || !typeof(RibbonBase).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                RibbonBase ribbon = (RibbonBase)Activator.CreateInstance(type);
                if (ribbon.RibbonType != ribbonType)
                    continue;
                lock (contexts_)
                    collection.ribbons_.Add(ribbon);
                ribbon.OnLoad();
            }
            return collection.ribbons_;
        }

        /// <summary>
        /// The host closes a window: its ribbons go.
        /// </summary>
        public void UnloadRibbons(object context)
        {
            lock (contexts_)
                contexts_.Remove(context);
        }
    }
}
