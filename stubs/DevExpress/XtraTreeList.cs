// Stand-in for the DevExpress WinForms suite (not the maker's code): DevExpress.XtraTreeList types
// written from the calls in this program. A TreeList keeps nodes with values per column field,
// a focused node and a selection; it shows them in a WinForms TreeView that fills it (the text
// of a row is the values of its visible columns).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public enum HitInfoType { None, Cell, SummaryFooter }

    public partial class TreeListHitInfo
    {
        internal TreeListHitInfo(TreeListNode node, HitInfoType type)
        {
            Node = node;
            HitInfoType = type;
        }
        public TreeListNode Node { get; private set; }
        public HitInfoType HitInfoType { get; private set; }
    }

    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    public partial class FocusedNodeChangedEventArgs : EventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node)
        {
            OldNode = oldNode;
            Node = node;
        }
        public TreeListNode OldNode { get; private set; }
        public TreeListNode Node { get; private set; }
    }

    public delegate void GetSelectImageEventHandler(object sender, GetSelectImageEventArgs e);

    // Asks for the image of a node; NodeImageIndex is the answer.
    public partial class GetSelectImageEventArgs : EventArgs
    {
        public GetSelectImageEventArgs(TreeListNode node, bool focusedNode)
        {
            Node = node;
            FocusedNode = focusedNode;
            NodeImageIndex = -1;
        }
        public TreeListNode Node { get; private set; }
        public bool FocusedNode { get; private set; }
        public int NodeImageIndex { get; set; }
    }

    public partial class TreeListOptionsMenu { public bool ShowExpandCollapseItems { get; set; } = true; }

    public partial class TreeListOptionsNavigation { public bool AutoFocusNewNode { get; set; } }

    public partial class TreeListOptionsSelection
    {
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool InvertSelection { get; set; }
        public bool UseIndicatorForSelection { get; set; }
    }

    public partial class TreeListOptionsLayout { public string LayoutVersion { get; set; } = ""; }

    // The selected nodes.
    public partial class TreeListMultiSelection : IEnumerable<TreeListNode>
    {
        readonly TreeList m_TreeList;
        readonly List<TreeListNode> m_Nodes = new List<TreeListNode>();
        internal TreeListMultiSelection(TreeList treeList) { m_TreeList = treeList; }

        public int Count { get { return m_Nodes.Count; } }
        public TreeListNode this[int index] { get { return m_Nodes[index]; } }
        public bool Contains(TreeListNode node) { return m_Nodes.Contains(node); }

        public void Add(TreeListNode node)
        {
            if (node == null || m_Nodes.Contains(node)) return;
            m_Nodes.Add(node);
            m_TreeList.RaiseSelectionChanged();
        }

        public void Remove(TreeListNode node)
        {
            if (m_Nodes.Remove(node)) m_TreeList.RaiseSelectionChanged();
        }

        public void Clear()
        {
            if (m_Nodes.Count == 0) return;
            m_Nodes.Clear();
            m_TreeList.RaiseSelectionChanged();
        }

        // Makes the node the only selected one.
        public void Set(TreeListNode node)
        {
            if (m_Nodes.Count == 1 && m_Nodes[0] == node) return;
            m_Nodes.Clear();
            if (node != null) m_Nodes.Add(node);
            m_TreeList.RaiseSelectionChanged();
        }

        public void SelectNode(TreeListNode node) { Add(node); }
        public void UnselectAll() { Clear(); }

        public IEnumerator<TreeListNode> GetEnumerator() { return m_Nodes.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public partial class TreeList : Control, ISupportInitialize
    {
        readonly TreeView m_View = new TreeView();
        TreeListNode m_FocusedNode;
        object m_SelectImageList;
        int m_NextId, m_UpdateCount;
        bool m_SyncingView;

        public TreeList()
        {
            Columns = new TreeListColumnCollection(this);
            Nodes = new TreeListNodes(this, null);
            Selection = new TreeListMultiSelection(this);
            m_View.Dock = DockStyle.Fill;
            m_View.HideSelection = false;
            m_View.AfterSelect += (s, e) => { if (!m_SyncingView) FocusedNode = e.Node == null ? null : e.Node.Tag as TreeListNode; };
            m_View.AfterExpand += (s, e) => { if (!m_SyncingView) ((TreeListNode)e.Node.Tag).m_Expanded = true; };
            m_View.AfterCollapse += (s, e) => { if (!m_SyncingView) ((TreeListNode)e.Node.Tag).m_Expanded = false; };
            // The view fills the tree list, so mouse points are the same in both.
            m_View.MouseDown += (s, e) => OnMouseDown(e);
            m_View.MouseUp += (s, e) => OnMouseUp(e);
            m_View.DoubleClick += (s, e) => OnDoubleClick(e);
            m_View.KeyDown += (s, e) => OnKeyDown(e);
            Controls.Add(m_View);
        }

        public TreeListColumnCollection Columns { get; private set; }
        public TreeListNodes Nodes { get; private set; }
        public TreeListMultiSelection Selection { get; private set; }
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public string KeyFieldName { get; set; } = "";
        public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();
        public TreeListOptionsNavigation OptionsNavigation { get; } = new TreeListOptionsNavigation();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsLayout OptionsLayout { get; } = new TreeListOptionsLayout();

        public object SelectImageList
        {
            get { return m_SelectImageList; }
            // Only a WinForms ImageList reaches the view, so any other image source set here shows
            // no node images in this stub, unlike DevExpress, whose tree list also takes its own
            // image collections.
            set { m_SelectImageList = value; m_View.ImageList = value as ImageList; }
        }

        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event GetSelectImageEventHandler GetSelectImage;
        public event EventHandler SelectionChanged;

        internal void RaiseSelectionChanged() { SelectionChanged?.Invoke(this, EventArgs.Empty); }

        internal int NextId() { return m_NextId++; }

        // Focusing a node makes it the selected node.
        public TreeListNode FocusedNode
        {
            get { return m_FocusedNode; }
            set
            {
                if (value == m_FocusedNode) return;
                TreeListNode old = m_FocusedNode;
                m_FocusedNode = value;
                Selection.Set(value);
                ShowFocus();
                FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, value));
            }
        }

        public void SetFocusedNode(TreeListNode node) { FocusedNode = node; }

        // nodeData: the values of the columns in column order.
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
        {
            TreeListNode node = new TreeListNode(this);
            object[] values = nodeData as object[];
            if (values != null)
                for (int i = 0; i < values.Length && i < Columns.Count; i++) node.SetValue(Columns[i], values[i]);
            (parentNode != null ? parentNode.Nodes : Nodes).Add(node);
            if (OptionsNavigation.AutoFocusNewNode) FocusedNode = node;
            return node;
        }

        public TreeListNode AppendNode(object nodeData, int parentNodeId)
        {
            return AppendNode(nodeData, FindNodeByID(parentNodeId));
        }

        // The node whose key field (KeyFieldName) holds the value.
        public TreeListNode FindNodeByKeyID(object keyID)
        {
            if (keyID == null) return null;
            foreach (TreeListNode n in AllNodes(Nodes, false))
                if (Equals(n.GetValue(KeyFieldName), keyID)) return n;
            return null;
        }

        public TreeListNode FindNodeByID(int nodeID)
        {
            foreach (TreeListNode n in AllNodes(Nodes, false))
                if (n.Id == nodeID) return n;
            return null;
        }

        // The row shown at the index (children of collapsed nodes are not shown).
        public TreeListNode GetNodeByVisibleIndex(int visibleIndex)
        {
            int i = 0;
            foreach (TreeListNode n in AllNodes(Nodes, true))
                if (i++ == visibleIndex) return n;
            return null;
        }

        static IEnumerable<TreeListNode> AllNodes(TreeListNodes nodes, bool expandedOnly)
        {
            foreach (TreeListNode n in nodes)
            {
                yield return n;
                if (!expandedOnly || n.Expanded)
                    foreach (TreeListNode c in AllNodes(n.Nodes, expandedOnly)) yield return c;
            }
        }

        /// <summary>
        /// In this stub the result is only Cell for a point on a row and None anywhere else, unlike
        /// DevExpress, which also tells apart areas such as column headers, expand buttons and the
        /// row indicator.
        /// </summary>
        public TreeListHitInfo CalcHitInfo(Point pt)
        {
            TreeNode tn = m_View.GetNodeAt(pt);
            TreeListNode node = tn == null ? null : tn.Tag as TreeListNode;
            return new TreeListHitInfo(node, node != null ? HitInfoType.Cell : HitInfoType.None);
        }

        public void BeginUpdate() { m_UpdateCount++; }

        public void EndUpdate()
        {
            if (m_UpdateCount > 0 && --m_UpdateCount == 0) RefreshView();
        }

        // Nodes, values or columns changed.
        internal void OnChanged()
        {
            if (m_UpdateCount == 0) RefreshView();
        }

        internal void OnNodeRemoved(TreeListNode node)
        {
            Selection.Remove(node);
            TreeListNode n = m_FocusedNode;
            while (n != null && n != node) n = n.ParentNode;
            if (n != null) FocusedNode = node.ParentNode;
        }

        void RefreshView()
        {
            m_SyncingView = true;
            try
            {
                m_View.BeginUpdate();
                m_View.Nodes.Clear();
                AddViewNodes(m_View.Nodes, Nodes);
                m_View.EndUpdate();
            }
            finally { m_SyncingView = false; }
            ShowFocus();
        }

        void AddViewNodes(TreeNodeCollection viewNodes, TreeListNodes nodes)
        {
            foreach (TreeListNode n in nodes)
            {
                GetSelectImageEventArgs e = new GetSelectImageEventArgs(n, n == m_FocusedNode);
                // This stub raises the event only while the whole view is rebuilt, so the
                // FocusedNode flag keeps the value from that rebuild after focus moves; DevExpress
                // raises it as nodes are drawn, so a focused-node image follows the focus.
                GetSelectImage?.Invoke(this, e);
                TreeNode tn = new TreeNode(DisplayText(n)) { Tag = n, ImageIndex = e.NodeImageIndex, SelectedImageIndex = e.NodeImageIndex };
                n.m_ViewNode = tn;
                viewNodes.Add(tn);
                AddViewNodes(tn.Nodes, n.Nodes);
                if (n.Expanded) tn.Expand();
            }
        }

        string DisplayText(TreeListNode n)
        {
            List<TreeListColumn> cols = new List<TreeListColumn>();
            foreach (TreeListColumn c in Columns) if (c.Visible) cols.Add(c);
            cols.Sort((a, b) => a.VisibleIndex.CompareTo(b.VisibleIndex));
            if (cols.Count == 0 && Columns.Count > 0) cols.Add(Columns[0]);
            List<string> parts = new List<string>();
            foreach (TreeListColumn c in cols) parts.Add(Convert.ToString(n.GetValue(c)));
            return string.Join("  ", parts);
        }

        internal void ShowNode(TreeListNode n)
        {
            if (m_UpdateCount > 0 || n.m_ViewNode == null) return;
            m_SyncingView = true;
            try
            {
                n.m_ViewNode.Text = DisplayText(n);
                if (n.Expanded) n.m_ViewNode.Expand(); else n.m_ViewNode.Collapse();
            }
            finally { m_SyncingView = false; }
        }

        void ShowFocus()
        {
            if (m_UpdateCount > 0) return;
            m_SyncingView = true;
            try { m_View.SelectedNode = m_FocusedNode == null ? null : m_FocusedNode.m_ViewNode; }
            finally { m_SyncingView = false; }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public partial class TreeListNode
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        internal TreeNode m_ViewNode;
        internal bool m_Expanded;

        internal TreeListNode(TreeList treeList)
        {
            TreeList = treeList;
            Id = treeList.NextId();
            Nodes = new TreeListNodes(treeList, this);
        }

        public TreeList TreeList { get; private set; }
        public int Id { get; private set; }
        public TreeListNode ParentNode { get; internal set; }
        public TreeListNodes Nodes { get; private set; }
        public object Tag { get; set; }
        public bool Checked { get; set; }
        public int Level { get { return ParentNode == null ? 0 : ParentNode.Level + 1; } }

        public bool Expanded
        {
            get { return m_Expanded; }
            set { m_Expanded = value; TreeList.ShowNode(this); }
        }

        public bool Selected
        {
            get { return TreeList.Selection.Contains(this); }
            set { if (value) TreeList.Selection.Add(this); else TreeList.Selection.Remove(this); }
        }

        // column: a TreeListColumn, a field name or a column index.
        public object this[object column]
        {
            get { return GetValue(column); }
            set { SetValue(column, value); }
        }

        public object GetValue(object column)
        {
            object v;
            return m_Values.TryGetValue(FieldOf(column), out v) ? v : null;
        }

        public void SetValue(object column, object value)
        {
            m_Values[FieldOf(column)] = value;
            TreeList.ShowNode(this);
        }

        string FieldOf(object column)
        {
            TreeListColumn c = column as TreeListColumn;
            if (column is int) c = TreeList.Columns[(int)column];
            if (c != null) return string.IsNullOrEmpty(c.FieldName) ? c.Name : c.FieldName;
            return Convert.ToString(column);
        }
    }

    public partial class TreeListNodes : IEnumerable<TreeListNode>
    {
        readonly TreeList m_TreeList;
        readonly TreeListNode m_Owner;
        readonly List<TreeListNode> m_Nodes = new List<TreeListNode>();

        internal TreeListNodes(TreeList treeList, TreeListNode owner)
        {
            m_TreeList = treeList;
            m_Owner = owner;
        }

        public int Count { get { return m_Nodes.Count; } }
        public TreeListNode this[int index] { get { return m_Nodes[index]; } }

        internal void Add(TreeListNode node)
        {
            node.ParentNode = m_Owner;
            m_Nodes.Add(node);
            m_TreeList.OnChanged();
        }

        public void Remove(TreeListNode node)
        {
            if (!m_Nodes.Remove(node)) return;
            m_TreeList.OnNodeRemoved(node);
            m_TreeList.OnChanged();
        }

        public void Clear()
        {
            foreach (TreeListNode n in m_Nodes.ToArray()) m_TreeList.OnNodeRemoved(n);
            m_Nodes.Clear();
            m_TreeList.OnChanged();
        }

        public IEnumerator<TreeListNode> GetEnumerator() { return m_Nodes.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public partial class TreeListOptionsColumn
    {
        /// <summary>
        /// None of these options changes anything in this stub, which offers no cell editing or
        /// cell focus, unlike DevExpress, where they control the in-place editors of the column.
        /// </summary>
        public bool ReadOnly { get; set; }
        public bool AllowEdit { get; set; } = true;
        public bool AllowFocus { get; set; } = true;
    }

    public partial class TreeListColumn
    {
        int m_VisibleIndex = -1;
        string m_Caption = "";

        public TreeList TreeList { get; internal set; }
        public string Name { get; set; } = "";
        public string FieldName { get; set; } = "";
        /// <summary>
        /// Width has no effect on what this stub shows, unlike DevExpress, where it sets the width
        /// of the column on screen.
        /// </summary>
        public int Width { get; set; } = 75;
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();

        public string Caption { get { return m_Caption; } set { m_Caption = value; Changed(); } }

        // A column is shown when its VisibleIndex is not negative.
        public int VisibleIndex { get { return m_VisibleIndex; } set { m_VisibleIndex = value; Changed(); } }

        public bool Visible
        {
            get { return m_VisibleIndex >= 0; }
            set
            {
                if (value == Visible) return;
                if (!value) { VisibleIndex = -1; return; }
                int n = 0;
                if (TreeList != null) foreach (TreeListColumn c in TreeList.Columns) if (c.Visible) n++;
                VisibleIndex = n;
            }
        }

        void Changed() { if (TreeList != null) TreeList.OnChanged(); }
    }

    public partial class TreeListColumnCollection : Collection<TreeListColumn>
    {
        readonly TreeList m_TreeList;
        internal TreeListColumnCollection(TreeList treeList) { m_TreeList = treeList; }

        public TreeListColumn Add()
        {
            TreeListColumn c = new TreeListColumn();
            Add(c);
            return c;
        }

        public void AddRange(TreeListColumn[] columns) { foreach (TreeListColumn c in columns) Add(c); }

        public TreeListColumn this[string fieldName] { get { return ColumnByFieldName(fieldName); } }

        public TreeListColumn ColumnByFieldName(string fieldName)
        {
            foreach (TreeListColumn c in this) if (c.FieldName == fieldName) return c;
            return null;
        }

        protected override void InsertItem(int index, TreeListColumn column)
        {
            base.InsertItem(index, column);
            column.TreeList = m_TreeList;
            m_TreeList.OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            this[index].TreeList = null;
            base.RemoveItem(index);
            m_TreeList.OnChanged();
        }
    }
}
