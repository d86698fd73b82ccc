// Stand-in for the DevExpress WinForms suite (not the maker's code): DevExpress.XtraBars types
// written from the calls in this program. A BarManager shows each Bar as a ToolStrip of its links
// in the bar's dock control (or its form); a PopupMenu is a ContextMenuStrip built from its links.
// The strips follow the items' Caption, Enabled, Visibility and Down; a click on a strip item, or
// PerformClick, raises the item's ItemClick and then the manager's. On a form, a key pressed clicks
// the enabled item with that ItemShortcut.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    /// <summary>
    /// This stub has only Always and Never; DevExpress also has OnlyInCustomizing and
    /// OnlyInRuntime.
    /// </summary>
    public enum BarItemVisibility { Always, Never }

    public enum BarItemPaintStyle { Standard, CaptionInMenu, CaptionGlyph }

    public enum BarButtonStyle { Default, Check, DropDown }

    /// <summary>
    /// DevExpress also docks bars Left and Right, which this stub lacks, and HostOf puts every bar
    /// that is neither bottom nor standalone at the top.
    /// </summary>
    public enum BarDockStyle { None, Top, Bottom, Standalone }

    [Flags]
    public enum BarCanDockStyle { None = 0, Bottom = 16 }

    [Flags]
    public enum BarLinkUserDefines { None = 0, Width = 8 }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public partial class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link)
        {
            Item = item;
            Link = link;
        }
        public BarItem Item { get; private set; }
        public BarItemLink Link { get; private set; }
    }

    public partial class BarShortcut
    {
        public static readonly BarShortcut Empty = new BarShortcut(Keys.None);

        public BarShortcut(Keys key) { Key = key; }
        public Keys Key { get; private set; }

        public override bool Equals(object obj)
        {
            BarShortcut s = obj as BarShortcut;
            return !ReferenceEquals(s, null) && s.Key == Key;
        }
        public override int GetHashCode() { return Key.GetHashCode(); }
        public static bool operator ==(BarShortcut a, BarShortcut b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }
        public static bool operator !=(BarShortcut a, BarShortcut b) { return !(a == b); }
        /// <summary>
        /// The text comes from the Keys enum name, so Control plus S reads S+Control here, while
        /// DevExpress shows modifier-first text such as Ctrl+S.
        /// </summary>
        public override string ToString() { return Key == Keys.None ? "" : Key.ToString().Replace(", ", "+"); }
    }

    public partial class BarManagerCategory
    {
        // The category of items that were given none.
        public static readonly BarManagerCategory DefaultCategory = new BarManagerCategory("", Guid.Empty);

        public BarManagerCategory(string name, Guid guid)
        {
            Name = name;
            Guid = guid;
        }
        public string Name { get; set; }
        public Guid Guid { get; set; }
        public override string ToString() { return Name; }
    }

    public partial class BarManagerCategoryCollection : Collection<BarManagerCategory>
    {
        public void AddRange(BarManagerCategory[] categories) { foreach (BarManagerCategory c in categories) Add(c); }

        public BarManagerCategory this[string name]
        {
            get
            {
                foreach (BarManagerCategory c in this) if (c.Name == name) return c;
                return null;
            }
        }

        internal BarManagerCategory FindByGuid(Guid guid)
        {
            foreach (BarManagerCategory c in this) if (c.Guid == guid) return c;
            return null;
        }
    }

    public partial class BarItemImageOptions
    {
        public int ImageIndex { get; set; } = -1;
        public int DisabledImageIndex { get; set; } = -1;
    }

    public partial class BarItemAppearances
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
    }

    public partial class BarOptions
    {
        public bool AllowQuickCustomization { get; set; } = true;
        public bool DrawBorder { get; set; } = true;
        public bool DrawDragBorder { get; set; } = true;
        public bool RotateWhenVertical { get; set; } = true;
        public bool UseWholeRow { get; set; }
        public bool MultiLine { get; set; }
    }

    #region items

    public partial class BarItem : Component
    {
        string m_Caption = "";
        bool m_Enabled = true;
        BarItemVisibility m_Visibility = BarItemVisibility.Always;
        BarManagerCategory m_Category;
        Guid m_CategoryGuid = Guid.Empty;
        string m_Hint = "";
        BarShortcut m_ItemShortcut = BarShortcut.Empty;
        // The strip items that show this item now.
        readonly List<ToolStripItem> m_Views = new List<ToolStripItem>();

        public BarItem() { }
        public BarItem(BarManager manager, string caption)
        {
            m_Caption = caption;
            if (manager != null) manager.Items.Add(this);
        }

        public BarManager Manager { get; internal set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public BarItemPaintStyle PaintStyle { get; set; }
        public BarItemImageOptions ImageOptions { get; } = new BarItemImageOptions();
        public BarItemAppearances ItemAppearance { get; } = new BarItemAppearances();
        // The links that show this item in bars, sub menus and popup menus.
        public List<BarItemLink> Links { get; } = new List<BarItemLink>();

        public string Caption { get { return m_Caption; } set { m_Caption = value ?? ""; Refresh(); } }
        public string Hint { get { return m_Hint; } set { m_Hint = value ?? ""; Refresh(); } }
        public bool Enabled { get { return m_Enabled; } set { m_Enabled = value; Refresh(); } }
        public BarItemVisibility Visibility { get { return m_Visibility; } set { m_Visibility = value; Refresh(); } }
        public BarShortcut ItemShortcut { get { return m_ItemShortcut; } set { m_ItemShortcut = value ?? BarShortcut.Empty; Refresh(); } }

        public Guid CategoryGuid
        {
            get { return m_Category != null ? m_Category.Guid : m_CategoryGuid; }
            set { m_CategoryGuid = value; m_Category = null; }
        }

        // The category with CategoryGuid among the manager's categories; never null.
        public BarManagerCategory Category
        {
            get
            {
                if (m_Category != null) return m_Category;
                BarManagerCategory c = Manager != null ? Manager.Categories.FindByGuid(m_CategoryGuid) : null;
                return c ?? BarManagerCategory.DefaultCategory;
            }
            set { m_Category = value; }
        }

        public event ItemClickEventHandler ItemClick;

        // A click by code: the same as a click on the item in a bar or menu.
        public void PerformClick()
        {
            OnClick(Links.Count > 0 ? Links[0] : null);
        }

        internal virtual void OnClick(BarItemLink link)
        {
            ItemClickEventArgs e = new ItemClickEventArgs(this, link);
            ItemClick?.Invoke(this, e);
            if (Manager != null) Manager.RaiseItemClick(e);
        }

        // Brings the strip items showing this item up to date.
        public void Refresh()
        {
            foreach (ToolStripItem v in m_Views) UpdateView(v);
        }

        protected virtual void UpdateView(ToolStripItem v)
        {
            if (!(v is ToolStripProgressBar || v is ToolStripControlHost)) v.Text = m_Caption;
            v.ToolTipText = m_Hint;
            v.Enabled = m_Enabled;
            v.Available = m_Visibility != BarItemVisibility.Never;
            ToolStripMenuItem mi = v as ToolStripMenuItem;
            if (mi != null) mi.ShortcutKeyDisplayString = m_ItemShortcut.ToString();
        }

        // A strip item showing this item: a menu item in menus, else a tool strip button.
        protected virtual ToolStripItem CreateView(bool inMenu)
        {
            if (inMenu) return new ToolStripMenuItem();
            return new ToolStripButton();
        }

        internal ToolStripItem AddView(BarItemLink link, bool inMenu)
        {
            ToolStripItem v = CreateView(inMenu);
            v.Tag = link;
            if (!(this is BarSubItem)) v.Click += (s, e) => OnViewClick(link);
            m_Views.Add(v);
            UpdateView(v);
            return v;
        }

        internal virtual void OnViewClick(BarItemLink link) { OnClick(link); }

        internal void RemoveView(ToolStripItem v) { m_Views.Remove(v); }
    }

    public partial class BarButtonItem : BarItem
    {
        bool m_Down;

        public BarButtonItem() { }
        public BarButtonItem(BarManager manager, string caption) : base(manager, caption) { }

        public BarButtonStyle ButtonStyle { get; set; }
        public bool ActAsDropDown { get; set; }
        public PopupMenu DropDownControl { get; set; }
        // Check buttons with the same non-zero GroupIndex: at most one of them is down.
        public int GroupIndex { get; set; }

        // Pressed state of a check-style button.
        public bool Down
        {
            get { return m_Down; }
            set
            {
                m_Down = value;
                if (value && GroupIndex != 0 && Manager != null)
                    foreach (BarItem i in Manager.Items)
                    {
                        BarButtonItem b = i as BarButtonItem;
                        if (b != null && b != this && b.GroupIndex == GroupIndex && b.m_Down) { b.m_Down = false; b.Refresh(); }
                    }
                Refresh();
            }
        }

        // A check-style button toggles Down (one in a group stays down) before ItemClick is raised.
        internal override void OnClick(BarItemLink link)
        {
            if (ButtonStyle == BarButtonStyle.Check) Down = GroupIndex != 0 || !Down;
            base.OnClick(link);
        }

        internal override void OnViewClick(BarItemLink link)
        {
            if (ActAsDropDown && DropDownControl != null) DropDownControl.ShowPopup(Cursor.Position);
            else OnClick(link);
        }

        protected override void UpdateView(ToolStripItem v)
        {
            base.UpdateView(v);
            bool down = ButtonStyle == BarButtonStyle.Check && m_Down;
            if (v is ToolStripButton) ((ToolStripButton)v).Checked = down;
            else if (v is ToolStripMenuItem) ((ToolStripMenuItem)v).Checked = down;
        }
    }

    public partial class BarCheckItem : BarItem
    {
        bool m_Checked;

        public bool Checked { get { return m_Checked; } set { m_Checked = value; Refresh(); } }

        internal override void OnClick(BarItemLink link)
        {
            Checked = !Checked;
            base.OnClick(link);
        }

        protected override void UpdateView(ToolStripItem v)
        {
            base.UpdateView(v);
            if (v is ToolStripButton) ((ToolStripButton)v).Checked = m_Checked;
            else if (v is ToolStripMenuItem) ((ToolStripMenuItem)v).Checked = m_Checked;
        }
    }

    public partial class BarStaticItem : BarItem
    {
        protected override ToolStripItem CreateView(bool inMenu)
        {
            if (inMenu) return new ToolStripMenuItem();
            return new ToolStripLabel();
        }

        protected override void UpdateView(ToolStripItem v)
        {
            base.UpdateView(v);
            if (ItemAppearance.Normal.Options.UseFont && ItemAppearance.Normal.Font != null) v.Font = ItemAppearance.Normal.Font;
            if (ItemAppearance.Normal.Options.UseForeColor) v.ForeColor = ItemAppearance.Normal.ForeColor;
        }
    }

    // A menu of links: a drop-down in bars, a sub menu in menus. Its entries are built on opening.
    public partial class BarSubItem : BarItem
    {
        public BarSubItem()
        {
            ItemLinks = new BarItemLinkCollection(null);
            LinksPersistInfo = new LinksInfo(ItemLinks);
        }

        public LinksInfo LinksPersistInfo { get; private set; }
        public BarItemLinkCollection ItemLinks { get; private set; }

        public BarItemLink AddItem(BarItem item) { return ItemLinks.Add(item); }
        public void ClearLinks() { ItemLinks.Clear(); }

        protected override ToolStripItem CreateView(bool inMenu)
        {
            ToolStripDropDownItem v = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
            // A placeholder so the item shows as a sub menu before its first opening.
            v.DropDownItems.Add(new ToolStripSeparator());
            v.DropDownOpening += (s, e) => ItemLinks.FillStripItems(v.DropDownItems, true);
            return v;
        }
    }

    // An item that holds a value shown by its repository item (progress bar, zoom slider, ...).
    public partial class BarEditItem : BarItem
    {
        object m_EditValue;

        public RepositoryItem Edit { get; set; }
        public event EventHandler EditValueChanged;

        // A change is first offered to Edit's EditValueChanging, which may cancel it.
        public object EditValue
        {
            get { return m_EditValue; }
            set
            {
                if (Equals(m_EditValue, value)) return;
                if (Edit != null && !Edit.RaiseEditValueChanging(this, m_EditValue, value)) { Refresh(); return; }
                m_EditValue = value;
                Refresh();
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override ToolStripItem CreateView(bool inMenu)
        {
            if (Edit is RepositoryItemProgressBar) return new ToolStripProgressBar();
            RepositoryItemTrackBar tbi = Edit as RepositoryItemTrackBar;
            // Any other repository item shows as a plain button or menu item with the caption and
            // no editor in this stub, while DevExpress shows an in-place editor for the value.
            if (tbi == null) return base.CreateView(inMenu);
            TrackBar tb = new TrackBar() { Minimum = tbi.Minimum, Maximum = tbi.Maximum, AutoSize = false, Height = 24, TickStyle = TickStyle.None };
            tb.ValueChanged += (s, e) => { if (!Equals(tb.Value, m_EditValue)) EditValue = tb.Value; };
            return new ToolStripControlHost(tb);
        }

        protected override void UpdateView(ToolStripItem v)
        {
            base.UpdateView(v);
            ToolStripProgressBar pb = v as ToolStripProgressBar;
            if (pb != null) pb.Value = Math.Max(pb.Minimum, Math.Min(pb.Maximum, ToInt(m_EditValue)));
            TrackBar tb = (v is ToolStripControlHost) ? ((ToolStripControlHost)v).Control as TrackBar : null;
            if (tb != null && m_EditValue != null) tb.Value = Math.Max(tb.Minimum, Math.Min(tb.Maximum, ToInt(m_EditValue)));
        }

        static int ToInt(object v)
        {
            return v == null || v is DBNull ? 0 : Convert.ToInt32(v);
        }
    }

    public partial class BarItemCollection : Collection<BarItem>
    {
        readonly BarManager m_Manager;
        internal BarItemCollection(BarManager manager) { m_Manager = manager; }

        public void AddRange(BarItem[] items) { foreach (BarItem i in items) Add(i); }

        protected override void InsertItem(int index, BarItem item)
        {
            base.InsertItem(index, item);
            item.Manager = m_Manager;
        }
    }

    #endregion

    #region links

    public partial class BarItemLink
    {
        internal BarItemLink(BarItem item, bool beginGroup)
        {
            Item = item;
            BeginGroup = beginGroup;
        }
        public BarItem Item { get; private set; }
        public bool BeginGroup { get; set; }
        public int Width { get; set; }
    }

    public partial class BarItemLinkCollection : Collection<BarItemLink>
    {
        readonly Action m_Changed;
        internal BarItemLinkCollection(Action changed) { m_Changed = changed; }

        public BarItemLink Add(BarItem item) { return Add(item, false); }

        public BarItemLink Add(BarItem item, bool beginGroup)
        {
            BarItemLink link = new BarItemLink(item, beginGroup);
            Add(link);
            return link;
        }

        protected override void InsertItem(int index, BarItemLink link)
        {
            base.InsertItem(index, link);
            link.Item.Links.Add(link);
            m_Changed?.Invoke();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Item.Links.Remove(this[index]);
            base.RemoveItem(index);
            m_Changed?.Invoke();
        }

        protected override void ClearItems()
        {
            foreach (BarItemLink l in this) l.Item.Links.Remove(l);
            base.ClearItems();
            m_Changed?.Invoke();
        }

        // Replaces the strip items with one per link (and a separator before each group).
        internal void FillStripItems(ToolStripItemCollection items, bool inMenu)
        {
            foreach (ToolStripItem old in items)
            {
                BarItemLink l = old.Tag as BarItemLink;
                if (l != null) l.Item.RemoveView(old);
            }
            items.Clear();
            foreach (BarItemLink l in this)
            {
                if (l.BeginGroup && items.Count > 0) items.Add(new ToolStripSeparator());
                items.Add(l.Item.AddView(l, inMenu));
            }
        }
    }

    // A link as the designer writes it; adding one adds the link to its owner's ItemLinks.
    public partial class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) : this(item, false) { }

        public LinkPersistInfo(BarItem item, bool beginGroup)
        {
            Item = item;
            BeginGroup = beginGroup;
        }

        /// <summary>
        /// caption, visible and mostRecentlyUsed are ignored in this stub, so a link given its own
        /// caption or made invisible still shows the item's caption; DevExpress applies these
        /// values to the link.
        /// </summary>
        public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, string caption, bool beginGroup,
            bool visible, bool mostRecentlyUsed, int width) : this(item, beginGroup)
        {
            UserDefine = userDefine;
            Width = width;
        }

        public BarItem Item { get; private set; }
        public bool BeginGroup { get; private set; }
        public BarLinkUserDefines UserDefine { get; private set; }
        public int Width { get; private set; }
    }

    public partial class LinksInfo : Collection<LinkPersistInfo>
    {
        readonly BarItemLinkCollection m_Links;
        internal LinksInfo(BarItemLinkCollection links) { m_Links = links; }

        public void AddRange(LinkPersistInfo[] infos) { foreach (LinkPersistInfo i in infos) Add(i); }

        protected override void InsertItem(int index, LinkPersistInfo info)
        {
            base.InsertItem(index, info);
            m_Links.Add(info.Item, info.BeginGroup).Width = info.Width;
        }
    }

    #endregion

    #region bars

    public partial class Bar
    {
        bool m_Visible = true;
        ToolStrip m_Strip;

        public Bar()
        {
            ItemLinks = new BarItemLinkCollection(() => { if (m_Strip != null) ItemLinks.FillStripItems(m_Strip.Items, false); });
            LinksPersistInfo = new LinksInfo(ItemLinks);
        }

        public BarManager Manager { get; internal set; }
        public string BarName { get; set; }
        public string Text { get; set; }
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public BarDockStyle DockStyle { get; set; }
        public BarCanDockStyle CanDockStyle { get; set; }
        public StandaloneBarDockControl StandaloneBarDockControl { get; set; }
        public BarOptions OptionsBar { get; } = new BarOptions();
        public LinksInfo LinksPersistInfo { get; private set; }
        public BarItemLinkCollection ItemLinks { get; private set; }

        public bool Visible
        {
            get { return m_Visible; }
            set
            {
                m_Visible = value;
                if (m_Strip == null) return;
                m_Strip.Visible = value;
                BarDockControl dc = m_Strip.Parent as BarDockControl;
                if (dc != null) dc.FitBars();
            }
        }

        internal ToolStrip Strip { get { return m_Strip; } }

        // Puts the bar's tool strip into its dock control, or into the form when it has none.
        internal void Build(Control host)
        {
            if (m_Strip != null || host == null) return;
            m_Strip = new ToolStrip()
            {
                Name = BarName,
                Text = Text,
                GripStyle = ToolStripGripStyle.Hidden,
                Dock = DockStyle == BarDockStyle.Bottom ? System.Windows.Forms.DockStyle.Bottom : System.Windows.Forms.DockStyle.Top,
                Visible = m_Visible
            };
            ItemLinks.FillStripItems(m_Strip.Items, false);
            host.Controls.Add(m_Strip);
            BarDockControl dc = host as BarDockControl;
            if (dc != null) dc.FitBars();
        }
    }

    public partial class Bars : Collection<Bar>
    {
        readonly BarManager m_Manager;
        internal Bars(BarManager manager) { m_Manager = manager; }

        public void AddRange(Bar[] bars) { foreach (Bar b in bars) Add(b); }

        protected override void InsertItem(int index, Bar bar)
        {
            base.InsertItem(index, bar);
            bar.Manager = m_Manager;
        }
    }

    // The place where bars dock; it takes the height (or width) of its visible bars.
    public partial class BarDockControl : Control
    {
        public BarManager Manager { get; set; }

        internal void FitBars()
        {
            int size = 0;
            bool vertical = Dock == DockStyle.Left || Dock == DockStyle.Right;
            foreach (Control c in Controls)
            {
                ToolStrip ts = c as ToolStrip;
                if (ts == null || !IsShownBar(ts)) continue;
                Size ps = ts.GetPreferredSize(Size.Empty);
                size = vertical ? Math.Max(size, ps.Width) : size + ps.Height;
            }
            if (vertical) Width = size; else Height = size;
        }

        bool IsShownBar(ToolStrip ts)
        {
            if (Manager == null) return true;
            foreach (Bar b in Manager.Bars) if (b.Strip == ts) return b.Visible;
            return true;
        }
    }

    public partial class StandaloneBarDockControl : BarDockControl
    {
    }

    public partial class BarDockControls : Collection<BarDockControl>
    {
        readonly BarManager m_Manager;
        internal BarDockControls(BarManager manager) { m_Manager = manager; }

        protected override void InsertItem(int index, BarDockControl c)
        {
            base.InsertItem(index, c);
            c.Manager = m_Manager;
        }
    }

    public partial class BarManager : Component, ISupportInitialize
    {
        bool m_Initializing, m_Built;

        public BarManager()
        {
            Bars = new Bars(this);
            Items = new BarItemCollection(this);
            DockControls = new BarDockControls(this);
        }

        public BarManager(IContainer container) : this() { container.Add(this); }

        public Bars Bars { get; private set; }
        public BarItemCollection Items { get; private set; }
        public BarDockControls DockControls { get; private set; }
        public BarManagerCategoryCollection Categories { get; } = new BarManagerCategoryCollection();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        // The control (form or user control) that hosts the bars.
        public Control Form { get; set; }
        public Bar MainMenu { get; set; }
        public Bar StatusBar { get; set; }
        public int MaxItemId { get; set; }
        public bool AllowCustomization { get; set; } = true;
        public bool AllowQuickCustomization { get; set; } = true;
        public bool AllowShowToolbarsPopup { get; set; } = true;
        public object Images { get; set; }

        public event ItemClickEventHandler ItemClick;

        internal void RaiseItemClick(ItemClickEventArgs e) { ItemClick?.Invoke(this, e); }

        public void BeginInit() { m_Initializing = true; }

        public void EndInit()
        {
            m_Initializing = false;
            ForceInitialize();
        }

        // Builds the tool strips of the bars (once); on a form, the form's keys run the shortcuts.
        public void ForceInitialize()
        {
            if (m_Built || m_Initializing || Form == null) return;
            m_Built = true;
            foreach (Bar b in Bars) b.Build(HostOf(b));
            Form form = Form as Form;
            if (form == null) return;
            form.KeyPreview = true;
            form.KeyDown += Form_KeyDown;
        }

        // A key pressed on the form clicks the enabled item whose ItemShortcut it is. A manager on a
        // user control gets no keys here: the window that holds the control passes them on.
        void Form_KeyDown(object sender, KeyEventArgs e)
        {
            foreach (BarItem i in Items)
                if (i.Enabled && i.ItemShortcut != BarShortcut.Empty && i.ItemShortcut.Key == e.KeyData)
                {
                    e.Handled = e.SuppressKeyPress = true;
                    i.PerformClick();
                    return;
                }
        }

        Control HostOf(Bar bar)
        {
            if (bar.DockStyle == BarDockStyle.Standalone) return bar.StandaloneBarDockControl;
            DockStyle dock = bar.DockStyle == BarDockStyle.Bottom ? DockStyle.Bottom : DockStyle.Top;
            foreach (BarDockControl c in DockControls)
                if (!(c is StandaloneBarDockControl) && c.Dock == dock) return c;
            return Form;
        }

        // A right mouse click on the control or on any control inside it opens the popup menu.
        public void SetPopupContextMenu(Control control, PopupMenu menu)
        {
            MouseEventHandler h = (s, e) => { if (e.Button == MouseButtons.Right) menu.ShowPopup(Control.MousePosition); };
            HookMouseUp(control, h);
        }

        static void HookMouseUp(Control c, MouseEventHandler h)
        {
            c.MouseUp += h;
            foreach (Control child in c.Controls) HookMouseUp(child, h);
            c.ControlAdded += (s, e) => HookMouseUp(e.Control, h);
        }
    }

    #endregion

    // A context menu of links, built each time it opens.
    public partial class PopupMenu : Component, ISupportInitialize
    {
        readonly ContextMenuStrip m_Menu = new ContextMenuStrip();

        public PopupMenu()
        {
            ItemLinks = new BarItemLinkCollection(null);
            LinksPersistInfo = new LinksInfo(ItemLinks);
        }

        public PopupMenu(IContainer container) : this() { container.Add(this); }

        public BarManager Manager { get; set; }
        public string Name { get; set; }
        public LinksInfo LinksPersistInfo { get; private set; }
        public BarItemLinkCollection ItemLinks { get; private set; }
        public bool Visible { get { return m_Menu.Visible; } }

        // Raised before the menu opens; Cancel keeps it closed.
        public event CancelEventHandler BeforePopup;

        public BarItemLink AddItem(BarItem item) { return ItemLinks.Add(item); }

        public void ShowPopup(Point screenPoint)
        {
            CancelEventArgs e = new CancelEventArgs();
            BeforePopup?.Invoke(this, e);
            if (e.Cancel) return;
            ItemLinks.FillStripItems(m_Menu.Items, true);
            m_Menu.Show(screenPoint);
        }

        public void HidePopup() { m_Menu.Close(); }

        public void BeginInit() { }
        public void EndInit() { }

        protected override void Dispose(bool disposing)
        {
            if (disposing) m_Menu.Dispose();
            base.Dispose(disposing);
        }
    }
}
