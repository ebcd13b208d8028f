using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MelbeNex.Controls
{
    /// <summary>
    /// Scrolling list of ListViewItemEx rows, one under the other in the order they were added.
    /// Rows are kept under the key they were added with; name lookups use the row's FileName.
    /// </summary>
    public class ListViewEx : UserControl
    {
        private readonly Panel panel_ = new Panel();
        private readonly Dictionary<int, ListViewItemEx> items_ = new Dictionary<int, ListViewItemEx>();

        public ListViewEx()
        {
            this.AutoScroll = true;
            this.panel_.Location = new Point(0, 0);
            this.Controls.Add(this.panel_);
        }

        /// <summary>
        /// Height of the panel that holds the rows; the list scrolls when it is taller than the list.
        /// </summary>
        public int PanelHeight
        {
            get { return this.panel_.Height; }
            set { this.panel_.Height = value; }
        }

        public int VScrollValue
        {
            get { return -this.AutoScrollPosition.Y; }
            set { this.AutoScrollPosition = new Point(0, value); }
        }

        public void AddItem(int key, ListViewItemEx item)
        {
            ListViewItemEx old;
            if (this.items_.TryGetValue(key, out old))
            {
                this.RemoveItem(old);
            }
            this.items_[key] = item;
            this.panel_.Controls.Add(item);
            this.LayoutItems();
        }

        public void RemoveItem(ListViewItemEx item)
        {
            foreach (KeyValuePair<int, ListViewItemEx> pair in this.items_)
            {
                if (pair.Value == item)
                {
                    this.items_.Remove(pair.Key);
                    break;
                }
            }
            this.panel_.Controls.Remove(item);
            item.Dispose();
            this.LayoutItems();
        }

        public void RemoveItemAtName(string strName)
        {
            ListViewItemEx item = this.FindItem(strName);
            if (item != null)
            {
                this.RemoveItem(item);
            }
        }

        /// <summary>
        /// Sets the progress of the row of that file; the speed text shows the speed, when given,
        /// and the remaining time.
        /// </summary>
        public void UpdataItem(string strName, int nValue, string strRemainTime, string strSpeed)
        {
            ListViewItemEx item = this.FindItem(strName);
            if (item != null)
            {
                item.ProgressValue = nValue;
                item.Speed = string.IsNullOrEmpty(strSpeed) ? strRemainTime : strSpeed + "  " + strRemainTime;
            }
        }

        public void ClearItem()
        {
            foreach (ListViewItemEx item in this.items_.Values)
            {
                this.panel_.Controls.Remove(item);
                item.Dispose();
            }
            this.items_.Clear();
            this.LayoutItems();
        }

        public int GetItemCount()
        {
            return this.items_.Count;
        }

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            this.LayoutItems();
        }

        private ListViewItemEx FindItem(string strName)
        {
            foreach (Control control in this.panel_.Controls)
            {
                ListViewItemEx item = (ListViewItemEx)control;
                if (item.FileName == strName)
                {
                    return item;
                }
            }
            return null;
        }

        private void LayoutItems()
        {
            int width = this.ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
            int top = 0;
            foreach (Control item in this.panel_.Controls)
            {
                item.SetBounds(0, top, width, ListViewItemEx.ItemHeight);
                top += ListViewItemEx.ItemHeight;
            }
            this.panel_.Width = width;
            this.PanelHeight = top;
        }
    }
}
