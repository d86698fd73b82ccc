// Stand-in for the VectorDraw controls (not the maker's code): the framed control with its base
// control (a plain control that draws nothing but its background), command line (a TextBox: Enter
// queues the line as user input) and property grid. Written from the calls the program makes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace VectorDraw.Professional.Control
{
    public delegate void InitializeDocumentEventHandler(vdDocument document);
    public delegate void UnInitializeDocumentEventHandler(vdDocument document);
    public delegate void MouseDownEventHandler(MouseEventArgs e, ref bool cancel);
    public delegate void KeyDownEventHandler(KeyEventArgs e, ref bool cancel);
    public delegate void DoubleClickEventHandler(EventArgs e, ref bool cancel);
    public delegate void AfterOpenDocumentEventHandler(object sender);
    public delegate void AfterNewDocumentEventHandler(object sender);

    /// <summary>Shows a document (the stand-in paints only the background). The document is made on
    /// first use; a handler added to InitializeDocument after that is called at once with it. Mouse
    /// moves track the cursor and the figure under it, a left click gives the point to a waiting pick,
    /// Esc cancels the running command.</summary>
    public partial class VectorDrawBaseControl : UserControl
    {
        vdDocument m_Doc;
        InitializeDocumentEventHandler m_Initialize;
        vdFigure m_FigureOver;

        public VectorDrawBaseControl()
        {
            SetStyle(ControlStyles.Selectable, true);
            TabStop = true;
        }

        public event InitializeDocumentEventHandler InitializeDocument
        {
            add { m_Initialize += value; if (m_Doc != null && value != null) value(m_Doc); }
            remove { m_Initialize -= value; }
        }
        public event UnInitializeDocumentEventHandler UnInitializeDocument;
        public event MouseDownEventHandler vdMouseDown;
        public event KeyDownEventHandler vdKeyDown;
        public event DoubleClickEventHandler vdDoubleClick;
        public event AfterOpenDocumentEventHandler AfterOpenDocument;
        public event AfterNewDocumentEventHandler AfterNewDocument;

        public vdDocument ActiveDocument
        {
            get
            {
                if (m_Doc == null && !IsDisposed)
                {
                    m_Doc = new vdDocument();
                    m_Doc.m_Control = this;
                    if (m_Initialize != null) m_Initialize(m_Doc);
                }
                return m_Doc;
            }
        }

        internal void RaiseAfterOpenDocument() { if (AfterOpenDocument != null) AfterOpenDocument(this); }

        /// <summary>World point under a pixel of the control, from the document's view.</summary>
        internal gPoint PixelToWorld(Point p)
        {
            vdDocument doc = ActiveDocument;
            int h = ClientSize.Height > 0 ? ClientSize.Height : 1000;
            int w = ClientSize.Width > 0 ? ClientSize.Width : 1000;
            double ps = doc.ViewSize / h;
            return new gPoint(doc.ViewCenter.x + (p.X - w / 2.0) * ps, doc.ViewCenter.y + (h / 2.0 - p.Y) * ps, doc.ViewCenter.z);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (m_Doc != null) e.Graphics.Clear(m_Doc.Palette.Background);
            else base.OnPaintBackground(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            vdDocument doc = ActiveDocument;
            if (doc == null) return;
            gPoint wp = PixelToWorld(e.Location);
            doc.ActiveLayOut.MouseLocation = wp;
            double tol = 5 * doc.ActiveLayOut.ActiveActionRender.PixelSize;
            vdFigure best = null;
            double bd = double.MaxValue;
            foreach (vdFigure f in doc.ActiveLayOut.Entities)
            {
                if (!f.IsVisible) continue;
                gPoint c = f.getClosestPointTo(wp);
                if (c == null) continue;
                double d = c.Distance2D(wp);
                // Of equally near figures the one drawn last (it lies on top) wins.
                if (d <= tol && d <= bd) { bd = d; best = f; }
            }
            if (best == m_FigureOver) return;
            if (m_FigureOver != null) doc.RaiseFigureMouseOver(m_FigureOver, vdFigure.FigureMouseEventArgs.FigureMouseAction.MouseOut);
            m_FigureOver = best;
            if (best != null) doc.RaiseFigureMouseOver(best, vdFigure.FigureMouseEventArgs.FigureMouseAction.MouseIn);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            bool cancel = false;
            if (vdMouseDown != null) vdMouseDown(e, ref cancel);
            vdDocument doc = ActiveDocument;
            if (cancel || doc == null || e.Button != MouseButtons.Left) return;
            var a = doc.ActiveLayOut.ActiveAction;
            if (a != null && a.WaitingPoint) doc.SendCommandActionString(PixelToWorld(e.Location).ToString());
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Escape || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            bool cancel = false;
            if (vdKeyDown != null) vdKeyDown(e, ref cancel);
            if (!cancel && e.KeyCode == Keys.Escape && m_Doc != null && m_Doc.CommandAction.OpenLoops > 0) m_Doc.CommandAction.Cancel();
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            bool cancel = false;
            if (vdDoubleClick != null) vdDoubleClick(e, ref cancel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_Doc != null)
            {
                m_Doc.CommandAction.Cancel();
                if (UnInitializeDocument != null) UnInitializeDocument(m_Doc);
            }
            base.Dispose(disposing);
        }
    }
}

namespace VectorDraw.Professional.vdCommandLine
{
    public delegate void CommandExecuteEventHandler(string commandname, bool isDefaultImplemented, ref bool success);

    /// <summary>The command line: Enter queues the typed line as user input of the document (Esc
    /// queues "Esc"); ExecuteCommand raises CommandExecute, PostExecuteCommand does it after the
    /// current event (at once when the control has no window).</summary>
    public partial class CommandLine : TextBox
    {
        readonly Func<vdDocument> m_Doc;

        internal CommandLine(Func<vdDocument> doc) { m_Doc = doc; }

        public event CommandExecuteEventHandler CommandExecute;

        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Enter || keyData == Keys.Escape || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
            {
                string line = e.KeyCode == Keys.Enter ? Text : "Esc";
                Text = "";
                vdDocument doc = m_Doc();
                if (doc != null) doc.SendCommandActionString(line);
                e.Handled = true;
                e.SuppressKeyPress = true;
                return;
            }
            base.OnKeyDown(e);
        }

        public bool ExecuteCommand(string commandname)
        {
            bool success = false;
            // This stub has no built-in commands, so isDefaultImplemented is always false and
            // success stays false unless a handler sets it. The library's command line also runs
            // default commands of its own.
            if (CommandExecute != null) CommandExecute(commandname, false, ref success);
            return success;
        }

        public void PostExecuteCommand(string commandname)
        {
            if (IsHandleCreated && !IsDisposed) BeginInvoke(new Action(() => ExecuteCommand(commandname)));
            else ExecuteCommand(commandname);
        }
    }
}

namespace vdPropertyGrid
{
    public delegate void PropertyValueChangedDelegate(string propertyName, ref object OldValue);

    public partial class vdPropertyGridCtrl : PropertyGrid
    {
        public new event PropertyValueChangedDelegate PropertyValueChanged;

        protected override void OnPropertyValueChanged(PropertyValueChangedEventArgs e)
        {
            base.OnPropertyValueChanged(e);
            object old = e.OldValue;
            string name = e.ChangedItem == null ? "" : (e.ChangedItem.PropertyDescriptor != null ? e.ChangedItem.PropertyDescriptor.Name : e.ChangedItem.Label);
            if (PropertyValueChanged != null) PropertyValueChanged(name, ref old);
        }
    }
}

namespace vdControls
{
    using VectorDraw.Professional.Control;
    using VectorDraw.Professional.vdCommandLine;

    /// <summary>The base control with a command line below it and a property grid on its right.</summary>
    public partial class vdFramedControl : UserControl
    {
        [Flags]
        public enum LayoutStyle { None = 0, PropertyGrid = 1, CommandLine = 2 }

        public vdFramedControl()
        {
            BaseControl = new VectorDrawBaseControl { Dock = DockStyle.Fill, Name = "BaseControl" };
            CommandLine = new CommandLine(() => BaseControl.ActiveDocument) { Dock = DockStyle.Bottom, Name = "CommandLine" };
            vdGrid = new vdPropertyGrid.vdPropertyGridCtrl { Dock = DockStyle.Right, Width = 300, Name = "vdGrid" };
            Controls.Add(BaseControl);
            Controls.Add(vdGrid);
            Controls.Add(CommandLine);
        }

        public VectorDrawBaseControl BaseControl { get; private set; }
        public CommandLine CommandLine { get; private set; }
        public vdPropertyGrid.vdPropertyGridCtrl vdGrid { get; private set; }

        public bool DisplayPolarCoord { get; set; }
        public uint HistoryLines { get; set; } = 3;
        public uint PropertyGridWidth
        {
            get { return (uint)vdGrid.Width; }
            set { vdGrid.Width = (int)value; }
        }

        /// <summary>Shows or hides the parts named by style.</summary>
        public void SetLayoutStyle(LayoutStyle style, bool visible)
        {
            if ((style & LayoutStyle.PropertyGrid) != 0) vdGrid.Visible = visible;
            if ((style & LayoutStyle.CommandLine) != 0) CommandLine.Visible = visible;
        }
    }
}
