// Stand-in for the VSTO add-in base (Microsoft.Office.Tools.Outlook), which can't be had here.
// The host creates the add-in with a Factory over its Application, then raises Startup and
// loads the ribbons of each window it opens.
using System;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Tools.Outlook
{
    public class Factory
    {
        private RibbonFactory ribbonFactory_ = new RibbonFactory();

        public Factory(Microsoft.Office.Interop.Outlook.Application application)
        {
            Application = application;
        }

        public Microsoft.Office.Interop.Outlook.Application Application { get; private set; }

        public RibbonFactory GetRibbonFactory()
        {
            return ribbonFactory_;
        }
    }

    public abstract class OutlookAddInBase
    {
        private RibbonCollectionBase ribbons_ = null;

        protected OutlookAddInBase(Factory factory)
        {
        }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        /// <summary>
        /// The add-in's ribbon collection (ThisRibbonCollection), from its generated part.
        /// </summary>
        protected abstract RibbonCollectionBase CreateRibbonObjects();

        public RibbonCollectionBase Ribbons
        {
            get
            {
                if (ribbons_ == null)
                    ribbons_ = CreateRibbonObjects();
                return ribbons_;
            }
        }

        /// <summary>
        /// The host starts the add-in.
        /// </summary>
        public void OnStartup()
        {
            EventHandler handler = Startup;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public void OnShutdown()
        {
            EventHandler handler = Shutdown;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
