// Stand-in for the VectorDraw CAD engine (not the maker's code): the document model (document,
// layers, blocks, layouts, colours, view state, modify events, user input queue), written from the
// calls the program makes. It draws nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using VectorDraw.Geometry;
using VectorDraw.Professional.ActionUtilities;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Render;

namespace VectorDraw.Professional.vdObjects
{
    /// <summary>Base of every document object: owner document, id, deletion, extended properties
    /// and the modify events raised by property setters.</summary>
    public partial class vdPrimary
    {
        vdDocument m_Document;
        bool m_Deleted;
        internal readonly Dictionary<string, object> m_XProps = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        internal readonly List<string> m_XPropOrder = new List<string>();

        public virtual vdDocument Document { get { return m_Document; } }
        internal void SetDocument(vdDocument doc) { m_Document = doc; }

        /// <summary>Id given when the object is added to a document collection (0 before).</summary>
        public int Id { get; internal set; }

        public bool Deleted
        {
            get { return m_Deleted; }
            set { if (m_Deleted != value && BeforeModify("Deleted", value)) { m_Deleted = value; AfterModify("Deleted"); } }
        }

        public void SetUnRegisterDocument(vdDocument doc) { m_Document = doc; }

        public virtual void setDocumentDefaults() { }

        public virtual void Update() { }

        public void SetXProp(string name, object value)
        {
            if (!m_XProps.ContainsKey(name)) m_XPropOrder.Add(name);
            m_XProps[name] = value;
        }

        public void UpdateXProp(string name, object value) { SetXProp(name, value); }

        /// <summary>The value of the extended property, or null when it is not set.</summary>
        public object GetXProp(string name)
        {
            object v;
            return name != null && m_XProps.TryGetValue(name, out v) ? v : null;
        }

        internal void ClearXProps() { m_XProps.Clear(); m_XPropOrder.Clear(); }

        /// <summary>Raises the document's before-modify event; false when a handler cancelled.</summary>
        protected internal bool BeforeModify(string propertyName, object newValue)
        {
            vdDocument doc = Document;
            if (doc == null || !IsRegistered) return true;
            return !doc.RaiseBeforeModify(this, propertyName, newValue);
        }

        protected internal void AfterModify(string propertyName)
        {
            vdDocument doc = Document;
            if (doc == null || !IsRegistered) return;
            doc.RaiseAfterModify(this, propertyName);
        }

        internal virtual bool IsRegistered { get { return Id != 0; } }
    }

    public partial class vdColor
    {
        Color m_Color = Color.White;
        bool m_ByLayer = true;

        /// <summary>A new colour follows its layer.</summary>
        public vdColor() { }
        public vdColor(Color c) { m_Color = c; m_ByLayer = false; }

        public Color SystemColor { get { return m_Color; } set { m_Color = value; m_ByLayer = false; } }
        public bool ByLayer { get { return m_ByLayer; } set { m_ByLayer = value; } }

        internal vdColor Copy() { return new vdColor { m_Color = m_Color, m_ByLayer = m_ByLayer }; }

        public override string ToString() { return m_ByLayer ? "ByLayer" : string.Format("#{0:X2}{1:X2}{2:X2}", m_Color.R, m_Color.G, m_Color.B); }
    }

    public partial class vdPalette
    {
        public Color Background { get; set; } = Color.Black;
    }

    public partial class vdFileProperties
    {
        public enum FilePermissionsEnum { Full = 0, ReadOnly = 1, NoSave = 2 }
        public FilePermissionsEnum FilePermissions { get; set; } = FilePermissionsEnum.Full;
    }

    /// <summary>Where a tooltip is shown relative to the cross hair.</summary>
    public partial class vdDisplayProps
    {
        public int OffsetX { get; private set; }
        public int OffsetY { get; private set; }
        public void SetOffsetXY(int x, int y) { OffsetX = x; OffsetY = y; }
    }

    public partial class vdDocument : vdPrimary
    {
        #region events
        public delegate void ActionJobLoopEventHandler(object sender, object action, ref bool cancel);
        public delegate void ActionJobLoopExEventHandler(object sender, object action, VectorDraw.WinMessages.MessageManager.MSG msg, ref bool cancel);
        public delegate void AfterModifyObjectEventHandler(object sender, string propertyname);
        public delegate void BeforeModifyObjectEventHandler(object sender, string propertyname, object newvalue, ref bool cancel);
        public delegate void FilterActionPointEventHandler(object sender, object action, ref gPoint pt);
        public delegate void FigureMouseOverEventHandler(object sender, vdFigure.FigureMouseEventArgs args);
        public delegate void PolarTrackToolTipEventHandler(object sender, gPoint referencePoint, gPoint currentPoint, ref string tooltipText, ref bool cancel);
        public delegate void ActionStartEventHandler(object sender, string actionName, ref bool cancel);
        public delegate void ActionEndEventHandler(object sender, string actionName);
        public delegate void PromptEventHandler(object sender, ref string promptstr);

        public event ActionJobLoopEventHandler OnActionJobLoop;
        public event ActionJobLoopExEventHandler OnActionJobLoopEx;
        public event AfterModifyObjectEventHandler OnAfterModifyObject;
        public event BeforeModifyObjectEventHandler OnBeforeModifyObject;
        public event FilterActionPointEventHandler FilterActionPoint;
        public event FigureMouseOverEventHandler OnFigureMouseOver;
        public event PolarTrackToolTipEventHandler OnPolarTrackToolTip;
        public event VectorDraw.Professional.Utilities.ProgressEventHandler OnProgress;
        public event ActionStartEventHandler ActionStart;
        public event ActionEndEventHandler ActionEnd;
        public event PromptEventHandler OnPrompt;
        #endregion

        [Flags]
        public enum LockLayerMethodEnum { Default = 0, EnableGetObjects = 1, OnWhenModifyActive = 2 }

        int m_NextId = 1;
        vdLayer m_ActiveLayer;
        vdLayout m_ActiveLayOut;
        double m_ViewSize = 100;
        gPoint m_ViewCenter = new gPoint();
        readonly vdSelection m_Grips = new vdSelection();
        internal readonly Queue<string> m_Input = new Queue<string>();
        internal VectorDraw.Professional.Control.VectorDrawBaseControl m_Control;

        public vdDocument()
        {
            SetDocument(this);
            Layers = new vdLayers(this);
            Blocks = new vdBlocks(this);
            Model = new vdLayout(this, "Model");
            m_ActiveLayOut = Model;
            m_ActiveLayer = Layers.Add("0");
            CommandAction = new vdCommandAction(this);
        }

        internal override bool IsRegistered { get { return true; } }
        public override vdDocument Document { get { return this; } }

        #region model
        public vdLayers Layers { get; private set; }
        public vdBlocks Blocks { get; private set; }
        public vdLayout Model { get; private set; }
        public List<vdDocument> ExternalReferences { get; } = new List<vdDocument>();
        public string FileName { get; set; } = "";

        public vdLayout ActiveLayOut
        {
            get { return m_ActiveLayOut; }
            set { if (value != null && m_ActiveLayOut != value && BeforeModify("ActiveLayOut", value)) { m_ActiveLayOut = value; AfterModify("ActiveLayOut"); } }
        }

        /// <summary>The layout in which actions run.</summary>
        public vdLayout ActionLayout { get { return m_ActiveLayOut; } }

        public vdLayer ActiveLayer
        {
            get { return m_ActiveLayer; }
            set { if (value != null && m_ActiveLayer != value && BeforeModify("ActiveLayer", value)) { m_ActiveLayer = value; AfterModify("ActiveLayer"); } }
        }

        public vdColor ActivePenColor { get; } = new vdColor();
        public vdPalette Palette { get; } = new vdPalette();
        public vdFileProperties FileProperties { get; } = new vdFileProperties();
        public vdRenderGlobalProperties GlobalRenderProperties { get; } = new vdRenderGlobalProperties();
        public VectorDraw.Professional.Utilities.vdProgressMeter MeterProgress { get; } = new VectorDraw.Professional.Utilities.vdProgressMeter();
        public LUnits lunits { get; } = new LUnits();
        public AUnits aunits { get; } = new AUnits();
        /// <summary>The stand-in keeps the user system on the world system.</summary>
        public Matrix User2WorldMatrix { get { return new Matrix(); } }
        public Matrix World2UserMatrix { get { return new Matrix(); } }

        public vdCommandAction CommandAction { get; private set; }
        public vdActionUtility ActionUtility { get { return m_ActiveLayOut.ActionUtility; } }

        internal int NextId() { return m_NextId++; }
        internal void SeenId(int id) { if (id >= m_NextId) m_NextId = id + 1; }
        #endregion

        #region drawing settings
        public OsnapMode osnapMode { get; set; } = OsnapMode.END | OsnapMode.MID | OsnapMode.INTERSECTION;
        public bool OsnapModePreserve { get; set; }
        public Keys OsnapDialogKey { get; set; } = Keys.F3;
        public bool OrthoMode { get; set; }
        public bool PolarTrack { get; set; }
        public bool PolarTrackLock { get; set; }
        public double PolarTrackAngle { get; set; } = Math.PI / 4;
        public vdDisplayProps PolarTrackDispProps { get; } = new vdDisplayProps();
        public vdDisplayProps ToolTipDispProps { get; } = new vdDisplayProps();
        public string ToolTipText { get; set; } = "";
        public bool EnableAutoGripOn { get; set; } = true;
        public bool ShowUCSAxis { get; set; } = true;
        public bool PenCapsSquare { get; set; }
        /// <summary>The hatch colour of the polylines CmdPolyLine draws; null: not hatched.</summary>
        public vdColor PolylineHatchColor { get; set; }
        public bool DisableShowPrinterPaper { get; set; }

        public Stack<bool> FreezeModifyEvents { get; } = new Stack<bool>();
        public Stack<LockLayerMethodEnum> LockLayerMethodStack { get; } = new Stack<LockLayerMethodEnum>();
        public LockLayerMethodEnum LockLayerMethod
        {
            get { return LockLayerMethodStack.Count > 0 ? LockLayerMethodStack.Peek() : m_LockLayerMethod; }
        }
        LockLayerMethodEnum m_LockLayerMethod = LockLayerMethodEnum.Default;
        #endregion

        #region view
        /// <summary>Height of the view in drawing units.</summary>
        public double ViewSize
        {
            get { return m_ViewSize; }
            set { if (m_ViewSize != value && BeforeModify("ViewSize", value)) { m_ViewSize = value; AfterModify("ViewSize"); } }
        }

        public gPoint ViewCenter
        {
            get { return m_ViewCenter; }
            set { if (value != null && !value.IsEqual(m_ViewCenter, 0) && BeforeModify("ViewCenter", value)) { m_ViewCenter = new gPoint(value); AfterModify("ViewCenter"); } }
        }

        /// <summary>Width over height of the control that shows the document (1 without one).</summary>
        internal double ViewAspect
        {
            get
            {
                var c = m_Control;
                return (c != null && c.ClientSize.Height > 0 && c.ClientSize.Width > 0) ? (double)c.ClientSize.Width / c.ClientSize.Height : 1.0;
            }
        }

        /// <summary>Centres the view on the visible figures of the active layout and fits them.</summary>
        public void ZoomExtents()
        {
            Box b = ActiveLayOut.Entities.GetBoundingBox(true, false);
            if (b.IsEmpty) return;
            ViewCenter = b.MidPoint;
            double size = Math.Max(b.Height, b.Width / ViewAspect);
            if (size > 0) ViewSize = size;
        }

        public void Redraw(bool refresh)
        {
            if (m_Control != null && !m_Control.IsDisposed) m_Control.Invalidate();
        }
        #endregion

        #region objects
        /// <summary>Removes deleted figures, layers and blocks from the document.</summary>
        public void ClearEraseItems()
        {
            Model.Entities.RemoveDeleted();
            foreach (vdBlock b in Blocks.ToArray()) b.Entities.RemoveDeleted();
            Blocks.RemoveDeleted();
            Layers.RemoveDeleted();
            m_Grips.RemoveDeleted();
            if (m_ActiveLayer.Deleted) m_ActiveLayer = Layers[0];
        }

        /// <summary>The selection whose figures show grips. With purgeDeleted the deleted figures are
        /// dropped from it first.</summary>
        public vdSelection GetGripsCollection(bool purgeDeleted)
        {
            if (purgeDeleted) m_Grips.RemoveDeleted();
            return m_Grips;
        }

        public void ClearAllGrips(vdSelection selection)
        {
            if (selection == null) return;
            foreach (vdFigure f in selection) f.ShowGrips = false;
            selection.RemoveAllElements();
        }
        #endregion

        #region user input
        /// <summary>Queues one line of user input (a point "x,y[,z]", a number, a keyword, or an empty
        /// line / "Esc" to cancel) for the next pick.</summary>
        public bool SendCommandActionString(string text)
        {
            m_Input.Enqueue(text ?? "");
            return true;
        }

        /// <summary>Shows a prompt: raises OnPrompt.</summary>
        public void Prompt(string text)
        {
            string s = text ?? "";
            if (OnPrompt != null) OnPrompt(this, ref s);
        }
        #endregion

        #region raising events
        bool ModifyEventsFrozen { get { return FreezeModifyEvents.Count > 0 && FreezeModifyEvents.Peek(); } }

        internal bool RaiseBeforeModify(object sender, string propertyName, object newValue)
        {
            bool cancel = false;
            if (!ModifyEventsFrozen && OnBeforeModifyObject != null) OnBeforeModifyObject(sender, propertyName, newValue, ref cancel);
            return cancel;
        }

        internal void RaiseAfterModify(object sender, string propertyName)
        {
            if (!ModifyEventsFrozen && OnAfterModifyObject != null) OnAfterModifyObject(sender, propertyName);
        }

        internal bool RaiseActionJobLoop(object action)
        {
            bool cancel = false;
            if (OnActionJobLoop != null) OnActionJobLoop(this, action, ref cancel);
            // OnActionJobLoopEx handlers get an empty message here, while the library passes the
            // window message that the action loop is handling.
            if (OnActionJobLoopEx != null) OnActionJobLoopEx(this, action, new VectorDraw.WinMessages.MessageManager.MSG(), ref cancel);
            return cancel;
        }

        internal void RaiseFilterActionPoint(object action, ref gPoint pt)
        {
            if (FilterActionPoint != null) FilterActionPoint(this, action, ref pt);
        }

        internal void RaiseFigureMouseOver(vdFigure fig, vdFigure.FigureMouseEventArgs.FigureMouseAction how)
        {
            if (OnFigureMouseOver != null) OnFigureMouseOver(this, new vdFigure.FigureMouseEventArgs(fig, how));
        }

        internal void RaisePolarTrackToolTip(gPoint reference, gPoint current)
        {
            if (!PolarTrack || OnPolarTrackToolTip == null) return;
            string text = "";
            bool cancel = false;
            // The text and cancel flag that handlers set are dropped in this stub, whereas the
            // library uses them to show or suppress the polar tracking tooltip.
            OnPolarTrackToolTip(this, reference, current, ref text, ref cancel);
        }

        internal void RaiseProgress(long percent, string job)
        {
            if (OnProgress != null) OnProgress(this, percent, job);
        }

        internal bool RaiseActionStart(string name)
        {
            bool cancel = false;
            if (ActionStart != null) ActionStart(this, name, ref cancel);
            return !cancel;
        }

        internal void RaiseActionEnd(string name)
        {
            if (ActionEnd != null) ActionEnd(this, name);
        }
        #endregion

        #region persistence
        /// <summary>Writes the document to a file in the stand-in's XML.</summary>
        public bool SaveAs(string fileName)
        {
            System.IO.File.WriteAllText(fileName, SaveToString());
            FileName = fileName;
            return true;
        }

        /// <summary>Replaces the content with the document in the file (stand-in XML).</summary>
        public bool Open(string fileName)
        {
            LoadFromString(System.IO.File.ReadAllText(fileName));
            FileName = fileName;
            return true;
        }

        public string SaveToString() { return VectorDraw.Serialize.vdXmlSerializer.Write(this); }

        /// <summary>Replaces the content with the document in the text (stand-in XML).</summary>
        public bool LoadFromString(string xml)
        {
            FreezeModifyEvents.Push(true);
            try { VectorDraw.Serialize.vdXmlSerializer.Read(this, xml); }
            finally { FreezeModifyEvents.Pop(); }
            if (m_Control != null) m_Control.RaiseAfterOpenDocument();
            return true;
        }

        /// <summary>Empties the document down to layer "0" (used before loading).</summary>
        internal void ClearContent()
        {
            CommandAction.Cancel();
            m_Grips.RemoveAllElements();
            ClearXProps();
            Layers.Clear();
            Blocks.Clear();
            Model.Entities.Clear();
            ExternalReferences.Clear();
            m_NextId = 1;
            m_ActiveLayer = Layers.Add("0");
        }

        internal void SetActiveLayerSilently(vdLayer lr) { if (lr != null) m_ActiveLayer = lr; }
        internal void SetViewSilently(gPoint center, double size) { m_ViewCenter = new gPoint(center); m_ViewSize = size; }
        #endregion
    }
}

namespace VectorDraw.Professional.vdPrimaries
{
    using VectorDraw.Professional.vdObjects;

    public partial class vdLayer : vdPrimary
    {
        string m_Name = "";
        bool m_Frozen, m_Lock;
        vdColor m_PenColor = new vdColor(Color.White);

        public vdLayer() { }

        public string Name
        {
            get { return m_Name; }
            set { if (m_Name != value && BeforeModify("Name", value)) { m_Name = value; AfterModify("Name"); } }
        }

        public bool Frozen
        {
            get { return m_Frozen; }
            set { if (m_Frozen != value && BeforeModify("Frozen", value)) { m_Frozen = value; AfterModify("Frozen"); } }
        }

        public bool Lock
        {
            get { return m_Lock; }
            set { if (m_Lock != value && BeforeModify("Lock", value)) { m_Lock = value; AfterModify("Lock"); } }
        }

        public vdColor PenColor
        {
            get { return m_PenColor; }
            set { if (value != null && BeforeModify("PenColor", value)) { m_PenColor = value; AfterModify("PenColor"); } }
        }

        /// <summary>The figures of the document's layouts and blocks that lie on this layer.</summary>
        public vdEntities GetReferenceObjects()
        {
            vdEntities res = new vdEntities(Document);
            if (Document == null) return res;
            foreach (vdFigure f in Document.Model.Entities)
                if (f.Layer == this && !f.Deleted) res.AddReference(f);
            foreach (vdBlock b in Document.Blocks)
                foreach (vdFigure f in b.Entities)
                    if (f.Layer == this && !f.Deleted) res.AddReference(f);
            return res;
        }

        /// <summary>Marks the layer and its figures deleted; ClearEraseItems removes them.</summary>
        public void Delete()
        {
            foreach (vdFigure f in GetReferenceObjects()) f.Deleted = true;
            Deleted = true;
        }

        public override string ToString() { return m_Name; }
    }

    public partial class vdBlock : vdPrimary
    {
        public vdBlock() { }

        public string Name { get; set; } = "";
        public gPoint Origin { get; set; } = new gPoint();

        vdEntities m_Entities;
        public vdEntities Entities { get { return m_Entities ?? (m_Entities = new vdEntities(Document)); } }

        /// <summary>The document that holds the block's figures and their layers.</summary>
        public vdDocument ToDocument() { return Document; }

        public override string ToString() { return Name; }
    }

    /// <summary>A layout: its figures and the actions that run in it.</summary>
    public partial class vdLayout : vdPrimary
    {
        readonly List<VectorDraw.Actions.BaseAction> m_Actions = new List<VectorDraw.Actions.BaseAction>();
        readonly VectorDraw.Actions.BaseAction m_Idle;

        internal vdLayout(vdDocument doc, string name)
        {
            SetDocument(doc);
            Name = name;
            Entities = new vdEntities(doc);
            ActionUtility = new vdActionUtility(this);
            ActiveActionRender = new vdRender(this);
            m_Idle = new VectorDraw.Actions.BaseAction(null, this);
        }

        public string Name { get; private set; }
        public vdEntities Entities { get; private set; }
        public vdActionUtility ActionUtility { get; private set; }
        public vdRender ActiveActionRender { get; private set; }

        /// <summary>Last known cursor position in world coordinates (null before any mouse move).</summary>
        internal gPoint MouseLocation { get; set; }

        /// <summary>The innermost running action, or null.</summary>
        public VectorDraw.Actions.BaseAction ActiveAction { get { return m_Actions.Count > 0 ? m_Actions[m_Actions.Count - 1] : null; } }

        /// <summary>The innermost running action, or the layout's idle action when none runs.</summary>
        public VectorDraw.Actions.BaseAction OverAllActiveAction { get { return ActiveAction ?? m_Idle; } }

        internal int OpenLoops { get { return m_Actions.Count; } }
        internal VectorDraw.Actions.BaseAction[] RunningActions { get { return m_Actions.ToArray(); } }

        public void ActionAdd(VectorDraw.Actions.BaseAction action)
        {
            if (action != null && !m_Actions.Contains(action)) m_Actions.Add(action);
        }

        internal void ActionRemove(VectorDraw.Actions.BaseAction action) { m_Actions.Remove(action); }

        /// <summary>Indexes of the figure's grip points that lie inside the box.</summary>
        public Int32Array getGripIndexes(vdFigure fig, Box box)
        {
            Int32Array res = new Int32Array();
            List<gPoint> grips = fig.GripPoints();
            for (int i = 0; i < grips.Count; i++)
                if (box.PointInBox2D(grips[i])) res.AddItem(i);
            return res;
        }

        public void RefreshGraphicsControl(System.Windows.Forms.Control control)
        {
            if (control != null && !control.IsDisposed) control.Invalidate();
        }

        public override string ToString() { return Name; }
    }
}

namespace VectorDraw.Professional.Utilities
{
    public delegate void ProgressEventHandler(object sender, long percent, string jobDescription);

    public partial class vdProgressMeter
    {
        public bool RaiseOnPaint { get; set; }
    }
}
