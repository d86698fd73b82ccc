// Stand-in for the DevExpress WinForms suite (not the maker's code): DevExpress.XtraTab types
// written from the calls in this program. The tab control is a WinForms TabControl; a page change
// is first offered to SelectedPageChanging (cancelable), then reported by SelectedPageChanged.
// A middle click on the header of a page with a close button raises CloseButtonClick.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraTab
{
    /// <summary>
    /// Only two of the library's show modes exist in this stub, and the control ignores the one
    /// set.
    /// </summary>
    public enum ClosePageButtonShowMode { Default, InAllTabPageHeaders }

    public delegate void TabPageChangingEventHandler(object sender, TabPageChangingEventArgs e);
    public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

    public partial class TabPageChangedEventArgs : EventArgs
    {
        public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page)
        {
            PrevPage = prevPage;
            Page = page;
        }
        public XtraTabPage PrevPage { get; private set; }
        public XtraTabPage Page { get; private set; }
    }

    public partial class TabPageChangingEventArgs : TabPageChangedEventArgs
    {
        public TabPageChangingEventArgs(XtraTabPage prevPage, XtraTabPage page) : base(prevPage, page) { }
        public bool Cancel { get; set; }
    }

    public partial class XtraTabPage : TabPage
    {
        public DefaultBoolean ShowCloseButton { get; set; }
    }

    public partial class PageAppearance
    {
        public AppearanceObject PageClient { get; } = new AppearanceObject();
    }

    // The pages of an XtraTabControl, seen as XtraTabPages.
    public partial class XtraTabPageCollection : IEnumerable<XtraTabPage>
    {
        readonly XtraTabControl m_Owner;
        readonly TabControl.TabPageCollection m_Pages;
        internal XtraTabPageCollection(XtraTabControl owner, TabControl.TabPageCollection pages)
        {
            m_Owner = owner;
            m_Pages = pages;
        }

        public int Count { get { return m_Pages.Count; } }
        public XtraTabPage this[int index] { get { return (XtraTabPage)m_Pages[index]; } }
        public void Add(XtraTabPage page) { m_Pages.Add(page); m_Owner.CheckPageChanged(); }
        public void AddRange(XtraTabPage[] pages) { foreach (XtraTabPage p in pages) Add(p); }
        public void Insert(int index, XtraTabPage page) { m_Pages.Insert(index, page); m_Owner.CheckPageChanged(); }
        public void Remove(XtraTabPage page) { m_Pages.Remove(page); m_Owner.CheckPageChanged(); }
        public int IndexOf(XtraTabPage page) { return m_Pages.IndexOf(page); }
        public bool Contains(XtraTabPage page) { return m_Pages.Contains(page); }

        public IEnumerator<XtraTabPage> GetEnumerator()
        {
            foreach (TabPage p in m_Pages) yield return (XtraTabPage)p;
        }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public partial class XtraTabControl : TabControl, ISupportInitialize
    {
        XtraTabPage m_PrevPage;
        bool m_SettingPage;

        public XtraTabControl()
        {
            TabPages = new XtraTabPageCollection(this, base.TabPages);
        }

        public new XtraTabPageCollection TabPages { get; private set; }
        public ClosePageButtonShowMode ClosePageButtonShowMode { get; set; }
        /// <summary>
        /// PageClient settings are never applied to the pages in this stub; DevExpress paints page
        /// clients with them.
        /// </summary>
        public PageAppearance AppearancePage { get; } = new PageAppearance();

        public event TabPageChangingEventHandler SelectedPageChanging;
        public event TabPageChangedEventHandler SelectedPageChanged;
        // Sender is the control, the args a ViewInfo.ClosePageButtonEventArgs.
        public event EventHandler CloseButtonClick;

        public XtraTabPage SelectedTabPage
        {
            get { return SelectedTab as XtraTabPage; }
            set
            {
                if (value == SelectedTabPage) return;
                if (!AllowChange(value)) return;
                m_SettingPage = true;
                try { SelectedTab = value; }
                finally { m_SettingPage = false; }
                CheckPageChanged();
            }
        }

        bool AllowChange(XtraTabPage page)
        {
            TabPageChangingEventArgs e = new TabPageChangingEventArgs(SelectedTabPage, page);
            SelectedPageChanging?.Invoke(this, e);
            return !e.Cancel;
        }

        // A page chosen by a click on its header.
        protected override void OnSelecting(TabControlCancelEventArgs e)
        {
            base.OnSelecting(e);
            if (!m_SettingPage && !e.Cancel && e.Action == TabControlAction.Selecting && e.TabPage != m_PrevPage)
                e.Cancel = !AllowChange(e.TabPage as XtraTabPage);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            CheckPageChanged();
        }

        // Reports a change of the selected page (also after pages were added or removed).
        internal void CheckPageChanged()
        {
            XtraTabPage page = SelectedTabPage;
            if (page == m_PrevPage) return;
            XtraTabPage prev = m_PrevPage;
            m_PrevPage = page;
            SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs(prev, page));
        }

        /// <summary>
        /// This stub draws no close buttons and raises CloseButtonClick on a middle click over a
        /// page header; DevExpress raises it when the close button drawn in a header is clicked.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Middle) return;
            for (int i = 0; i < TabCount; i++)
            {
                XtraTabPage p = TabPages[i];
                if (GetTabRect(i).Contains(e.Location) && p.ShowCloseButton != DefaultBoolean.False)
                {
                    CloseButtonClick?.Invoke(this, new ViewInfo.ClosePageButtonEventArgs(p));
                    return;
                }
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraTab.ViewInfo
{
    public partial class ClosePageButtonEventArgs : EventArgs
    {
        public ClosePageButtonEventArgs(TabPage page) { Page = page; }
        public TabPage Page { get; private set; }
    }
}
