// Stand-in for the VectorDraw CAD engine (not the maker's code): collections of figures, selections,
// layers and blocks, written from the calls the program makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace VectorDraw.Professional.vdCollections
{
    /// <summary>An ordered list of figures. Enumeration runs over a snapshot, so the list may change
    /// while it is walked.</summary>
    public partial class vdEntities : IEnumerable<vdFigure>
    {
        internal readonly List<vdFigure> m_Items = new List<vdFigure>();
        internal vdDocument Owner;

        public vdEntities() { }
        internal vdEntities(vdDocument owner) { Owner = owner; }

        public int Count { get { return m_Items.Count; } }
        public vdFigure this[int index] { get { return m_Items[index]; } }
        public vdFigure Last { get { return m_Items.Count > 0 ? m_Items[m_Items.Count - 1] : null; } }

        /// <summary>Appends the figure; in a document's layout or block it is registered there (document,
        /// id, and the active layer when it has none).</summary>
        public bool AddItem(vdFigure fig)
        {
            if (fig == null) return false;
            if (Owner != null)
            {
                if (fig.Document == null) fig.SetDocument(Owner);
                if (fig.Layer == null) fig.Layer = Owner.ActiveLayer;
                if (fig.Id == 0) fig.Id = Owner.NextId();
            }
            m_Items.Add(fig);
            return true;
        }

        public bool RemoveItem(vdFigure fig) { return m_Items.Remove(fig); }

        public vdFigure FindFromId(int id) { return m_Items.FirstOrDefault(f => f.Id == id); }

        /// <summary>Box of the figures that are not deleted (and, with onlyVisible, not on frozen layers).</summary>
        public Box GetBoundingBox(bool onlyVisible = true, bool includeDeleted = false)
        {
            Box b = new Box();
            foreach (vdFigure f in m_Items)
            {
                if (f.Deleted && !includeDeleted) continue;
                if (onlyVisible && f.Layer != null && f.Layer.Frozen) continue;
                b.AddBox(f.BoundingBox);
            }
            return b;
        }

        internal void AddReference(vdFigure fig) { m_Items.Add(fig); }
        internal void RemoveDeleted() { m_Items.RemoveAll(f => f.Deleted); }
        internal void Clear() { m_Items.Clear(); }

        public IEnumerator<vdFigure> GetEnumerator() { return m_Items.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A set of figures picked by the user (grips, window selection).</summary>
    public partial class vdSelection : vdEntities
    {
        public enum AddItemCheck { Nochecking = 0, RemoveInVisibleEntities = 1 }

        public vdSelection() { }

        public bool FreezeEvents { get; set; }

        /// <summary>Adds the figure; false when it is already there (checkIfExists) or, with
        /// RemoveInVisibleEntities, when it is deleted or on a frozen layer.</summary>
        public bool AddItem(vdFigure fig, bool checkIfExists, AddItemCheck check)
        {
            if (fig == null) return false;
            if (checkIfExists && m_Items.Contains(fig)) return false;
            if (check == AddItemCheck.RemoveInVisibleEntities && !fig.IsVisible) return false;
            m_Items.Add(fig);
            return true;
        }

        public bool FindItem(vdFigure fig) { return m_Items.Contains(fig); }

        public void RemoveAllElements() { m_Items.Clear(); }

        public void AddRange(vdEntities figures)
        {
            if (figures == null) return;
            foreach (vdFigure f in figures) m_Items.Add(f);
        }
    }

    public partial class vdLayers : IEnumerable<vdLayer>
    {
        readonly List<vdLayer> m_Items = new List<vdLayer>();
        readonly vdDocument m_Doc;

        internal vdLayers(vdDocument doc) { m_Doc = doc; }

        public int Count { get { return m_Items.Count; } }
        public vdLayer this[int index] { get { return m_Items[index]; } }

        /// <summary>The layer with the name (case-insensitive), or null.</summary>
        public vdLayer FindName(string name)
        {
            return m_Items.FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Adds a new layer with the name and returns it.</summary>
        public vdLayer Add(string name)
        {
            vdLayer lr = new vdLayer();
            lr.SetDocument(m_Doc);
            lr.Name = name;
            AddItem(lr);
            return lr;
        }

        public bool AddItem(vdLayer layer)
        {
            if (layer == null) return false;
            if (layer.Document == null) layer.SetDocument(m_Doc);
            if (layer.Id == 0) layer.Id = m_Doc.NextId();
            m_Items.Add(layer);
            return true;
        }

        internal void RemoveDeleted() { m_Items.RemoveAll(l => l.Deleted && m_Items.IndexOf(l) != 0); }
        internal void Clear() { m_Items.Clear(); }

        public IEnumerator<vdLayer> GetEnumerator() { return m_Items.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public partial class vdBlocks : IEnumerable<vdBlock>
    {
        readonly List<vdBlock> m_Items = new List<vdBlock>();
        readonly vdDocument m_Doc;

        internal vdBlocks(vdDocument doc) { m_Doc = doc; }

        public int Count { get { return m_Items.Count; } }
        public vdBlock this[int index] { get { return m_Items[index]; } }

        public vdBlock FindName(string name)
        {
            return m_Items.FirstOrDefault(b => string.Equals(b.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Adds a new empty block with the name and returns it.</summary>
        public vdBlock Add(string name)
        {
            vdBlock b = new vdBlock();
            b.Name = name;
            AddItem(b);
            return b;
        }

        public bool AddItem(vdBlock block)
        {
            if (block == null) return false;
            if (block.Document == null) block.SetDocument(m_Doc);
            block.Entities.Owner = m_Doc;
            if (block.Id == 0) block.Id = m_Doc.NextId();
            m_Items.Add(block);
            return true;
        }

        internal vdBlock[] ToArray() { return m_Items.ToArray(); }
        internal void RemoveDeleted() { m_Items.RemoveAll(b => b.Deleted); }
        internal void Clear() { m_Items.Clear(); }

        public IEnumerator<vdBlock> GetEnumerator() { return m_Items.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
