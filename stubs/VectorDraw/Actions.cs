// Stand-in for the VectorDraw CAD engine (not the maker's code): actions, picks and commands.
// Picks read the document's input queue (SendCommandActionString or the framed control's command
// line): "x,y" or "x,y,z" is a point, a plain number a length or an angle in degrees, a word a keyword
// for the running command, an empty line or "Esc" cancels. A pick takes the oldest queued input; with
// none queued it waits while a message loop runs (a user at the screen) and cancels when none runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using VectorDraw.Actions;
using VectorDraw.Geometry;
using VectorDraw.Generics;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace VectorDraw.Actions
{
    public enum StatusCode { Normal = 0, Success = Normal, Cancel = 1, Error = 2 }

    /// <summary>An action waiting for one input of the user.</summary>
    public partial class BaseAction
    {
        public static OsnapPoints.OsnapCrossPointsAddenum OsnapCrossPointsAddvalue { get; set; } = OsnapPoints.OsnapCrossPointsAddenum.Auto;

        bool m_Finished, m_Running;
        readonly string m_Prompt;

        protected internal BaseAction(gPoint reference, vdLayout layout, string prompt = null)
        {
            ReferencePoint = reference;
            Layout = layout;
            m_Prompt = prompt;
        }

        public vdLayout Layout { get; private set; }
        internal gPoint ReferencePoint { get; private set; }
        public gPoint MouseLocation { get { return Layout.MouseLocation; } }
        /// <summary>The prompt shown while the action waits; the keywords it accepts are listed in
        /// brackets, e.g. "Next point or [Arc,Line]:".</summary>
        public string Prompt { get { return m_Prompt ?? ""; } }
        public bool WaitingPoint { get { return m_Running && !m_Finished; } }
        internal StatusCode Status { get; private set; } = StatusCode.Normal;
        /// <summary>What the user gave: a gPoint, a double, a keyword string, "" for an empty line,
        /// null when cancelled.</summary>
        internal object Value { get; private set; }

        internal void Finish(StatusCode status, object value)
        {
            Status = status;
            Value = value;
            m_Finished = true;
        }

        public void CancelAction(BaseAction action)
        {
            if (action == null) return;
            action.Finish(StatusCode.Cancel, null);
            action.Layout.ActionRemove(action);
        }

        /// <summary>Takes one line of user input as this action's answer.</summary>
        public void Parse(string text, Matrix user2World, LUnits lunits, AUnits aunits)
        {
            string s = (text ?? "").Trim();
            if (s.Length == 0) { Finish(StatusCode.Cancel, ""); return; }
            if (string.Equals(s, "Esc", StringComparison.OrdinalIgnoreCase)) { Finish(StatusCode.Cancel, null); return; }
            gPoint p = gPoint.TryParse(s);
            if (p != null)
            {
                if (user2World != null) p = user2World.Transform(p);
                vdDocument doc = Layout.Document;
                doc.RaiseFilterActionPoint(this, ref p);
                if (ReferencePoint != null) doc.RaisePolarTrackToolTip(ReferencePoint, p);
                Finish(StatusCode.Normal, p);
                return;
            }
            double d;
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) { Finish(StatusCode.Normal, d); return; }
            Finish(StatusCode.Normal, s);
        }

        /// <summary>Runs the action until the user answers or it is cancelled.</summary>
        public StatusCode WaitToFinish()
        {
            vdDocument doc = Layout.Document;
            Layout.ActionAdd(this);
            m_Running = true;
            try
            {
                if (!string.IsNullOrEmpty(m_Prompt)) doc.Prompt(m_Prompt);
                while (!m_Finished)
                {
                    if (doc.RaiseActionJobLoop(this)) { Finish(StatusCode.Cancel, null); break; }
                    if (m_Finished) break;
                    if (doc.m_Input.Count > 0) { Parse(doc.m_Input.Dequeue(), doc.User2WorldMatrix, doc.lunits, doc.aunits); continue; }
                    if (!Application.MessageLoop || (doc.m_Control != null && doc.m_Control.IsDisposed)) { Finish(StatusCode.Cancel, null); break; }
                    Application.DoEvents();
                    if (!m_Finished) Thread.Sleep(15);
                }
            }
            finally
            {
                m_Running = false;
                Layout.ActionRemove(this);
            }
            Finished();
            return Status;
        }

        protected virtual void Finished() { }

        /// <summary>The answer as a point: a point itself, or a number taken as a length from the
        /// reference point toward the cursor (along X without one). Null otherwise.</summary>
        internal gPoint ValueAsPoint()
        {
            if (Status != StatusCode.Normal) return null;
            if (Value is gPoint) return (gPoint)Value;
            if (Value is double && ReferencePoint != null)
            {
                double d = (double)Value, ang = 0;
                gPoint m = MouseLocation;
                if (m != null && !m.IsEqual(ReferencePoint, 1e-12)) ang = ReferencePoint.GetAngle(m);
                return new gPoint(ReferencePoint.x + d * Math.Cos(ang), ReferencePoint.y + d * Math.Sin(ang), ReferencePoint.z);
            }
            return null;
        }
    }

    /// <summary>Asks for a point.</summary>
    internal partial class ActionGetPoint : BaseAction
    {
        internal ActionGetPoint(vdLayout layout, string prompt) : base(null, layout, prompt) { }
    }

    /// <summary>Asks for a point relative to a reference point (or a length / angle from it).</summary>
    public partial class ActionGetRefPoint : BaseAction
    {
        internal ActionGetRefPoint(vdLayout layout, gPoint reference, string prompt) : base(reference, layout, prompt) { }
    }
}

namespace VectorDraw.Professional.CommandActions
{
    /// <summary>The destination step of a move: asks for the point the selection goes to.</summary>
    public partial class ActionGetTranfromSelection : BaseAction
    {
        internal ActionGetTranfromSelection(vdLayout layout, gPoint reference, vdSelection selection, string prompt)
            : base(reference, layout, prompt) { Selection = selection; }
        internal vdSelection Selection { get; private set; }
    }
}

namespace VectorDraw.Professional.ActionUtility
{
    /// <summary>Pick through the magnifier (the stand-in shows no lens: it is a point pick).</summary>
    public partial class ActionMagnifier : BaseAction
    {
        internal ActionMagnifier(vdLayout layout) : base(null, layout, "Magnifier point:") { }

        public static gPoint getUserMagnifierPoint(vdDocument doc, int zoomFactor, int lensSize, int gripSize)
        {
            ActionMagnifier a = new ActionMagnifier(doc.ActiveLayOut);
            a.WaitToFinish();
            return a.Value as gPoint;
        }
    }
}

namespace VectorDraw.Professional.ActionCollection
{
    /// <summary>Names of the commands the stand-in runs (ActionStart / ActionEnd).</summary>
    public static partial class vdActionNames
    {
        public const string CmdMove = "CmdMove";
        public const string CmdRotate = "CmdRotate";
        public const string CmdMirror = "CmdMirror";
        public const string CmdRect = "CmdRect";
        public const string CmdPolyLine = "CmdPolyLine";
        public const string View3D = "View3D";
    }
}

namespace VectorDraw.Professional.ActionUtilities
{
    using VectorDraw.Professional.ActionCollection;
    using VectorDraw.Professional.CommandActions;

    /// <summary>Moves the picked grips of figures by base point to destination point.</summary>
    public partial class CmdMoveGripPoints : BaseAction
    {
        readonly vdSelection m_Figures;
        readonly vdArray<Int32Array> m_Grips;

        public CmdMoveGripPoints(gPoint basePoint, vdLayout layout, vdSelection figures, vdArray<Int32Array> gripIndexes)
            : base(basePoint, layout, "Grip destination point:")
        {
            m_Figures = figures;
            m_Grips = gripIndexes;
        }

        protected override void Finished()
        {
            gPoint to = ValueAsPoint();
            if (to == null) return;
            Matrix m = Matrix.Translation(to.x - ReferencePoint.x, to.y - ReferencePoint.y, to.z - ReferencePoint.z);
            for (int i = 0; i < m_Figures.Count && i < m_Grips.Count; i++)
            {
                m_Figures[i].MoveGrips(m_Grips[i], m);
                m_Figures[i].Update();
            }
        }
    }

    /// <summary>The picks of a layout.</summary>
    public partial class vdActionUtility
    {
        readonly vdLayout m_Layout;
        internal vdActionUtility(vdLayout layout) { m_Layout = layout; }

        public StatusCode getUserPoint(out gPoint pt)
        {
            ActionGetPoint a = new ActionGetPoint(m_Layout, "Point:");
            a.WaitToFinish();
            pt = a.Value as gPoint;
            return pt != null ? StatusCode.Normal : StatusCode.Cancel;
        }

        /// <summary>The point picked, the keyword typed, or null when cancelled.</summary>
        public object getUserPoint()
        {
            ActionGetPoint a = new ActionGetPoint(m_Layout, "Point:");
            a.WaitToFinish();
            return a.Status == StatusCode.Normal ? a.Value : null;
        }

        public StatusCode getUserRefPoint(gPoint reference, out gPoint pt)
        {
            ActionGetRefPoint a = new ActionGetRefPoint(m_Layout, reference, "Next point:");
            a.WaitToFinish();
            pt = a.ValueAsPoint();
            return pt != null ? StatusCode.Normal : StatusCode.Cancel;
        }

        /// <summary>Window selection from the clicked pixel to a picked corner: left to right takes the
        /// figures inside the window, right to left those that cross it.</summary>
        public StatusCode getUserStartWindowSelection(System.Drawing.Point start, out vdSelection selection)
        {
            selection = new vdSelection();
            vdDocument doc = m_Layout.Document;
            gPoint p1 = doc.m_Control != null ? doc.m_Control.PixelToWorld(start) : new gPoint(start.X, start.Y);
            ActionGetRefPoint a = new ActionGetRefPoint(m_Layout, p1, "Other corner:");
            a.WaitToFinish();
            gPoint p2 = a.ValueAsPoint();
            if (p2 == null) return StatusCode.Cancel;
            Box w = new Box();
            w.AddPoint(p1);
            w.AddPoint(p2);
            bool crossing = p2.x < p1.x;
            bool lockedToo = (doc.LockLayerMethod & vdDocument.LockLayerMethodEnum.EnableGetObjects) != 0;
            foreach (vdFigure f in m_Layout.Entities)
            {
                if (!f.IsVisible || (!lockedToo && f.Layer != null && f.Layer.Lock)) continue;
                Box b = f.BoundingBox;
                if (crossing ? w.Intersects2D(b) : w.Contains2D(b)) selection.AddItem(f, false, vdSelection.AddItemCheck.Nochecking);
            }
            return StatusCode.Success;
        }
    }

    /// <summary>The commands of a document.</summary>
    public partial class vdCommandAction
    {
        readonly vdDocument m_Doc;
        string m_View = "VTop";
        string m_RenderMode = "Wire";

        internal vdCommandAction(vdDocument doc) { m_Doc = doc; }

        internal string ViewName { get { return m_View; } }
        internal string RenderMode { get { return m_RenderMode; } }

        vdLayout Layout { get { return m_Doc.ActiveLayOut; } }

        /// <summary>Number of actions running in the active layout.</summary>
        public int OpenLoops { get { return Layout.OpenLoops; } }

        /// <summary>Cancels the running command and every action in it.</summary>
        public void Cancel()
        {
            foreach (BaseAction a in Layout.RunningActions) a.CancelAction(a);
        }

        #region helpers
        bool Start(string name)
        {
            return m_Doc.RaiseActionStart(name);
        }

        void End(string name)
        {
            m_Doc.Prompt("");
            m_Doc.RaiseActionEnd(name);
        }

        List<vdFigure> Figures(object selection)
        {
            vdEntities ents = selection as vdEntities ?? m_Doc.GetGripsCollection(false);
            List<vdFigure> res = new List<vdFigure>();
            foreach (vdFigure f in ents) if (!f.Deleted) res.Add(f);
            return res;
        }

        gPoint PickPoint(object given, string prompt)
        {
            if (given is gPoint) return (gPoint)given;
            ActionGetPoint a = new ActionGetPoint(Layout, prompt);
            a.WaitToFinish();
            return a.ValueAsPoint();
        }

        void Transform(List<vdFigure> figs, Matrix m)
        {
            foreach (vdFigure f in figs)
            {
                f.TransformBy(m);
                f.Update();
            }
        }
        #endregion

        #region edit commands
        /// <summary>Moves the figures (null: the grip selection) from a base point to a destination;
        /// missing points are picked. False when cancelled.</summary>
        public bool CmdMove(object selection, object fromPoint, object toPoint)
        {
            if (!Start(vdActionNames.CmdMove)) return false;
            try
            {
                List<vdFigure> figs = Figures(selection);
                gPoint p1 = PickPoint(fromPoint, "Base point:");
                if (p1 == null) return false;
                gPoint p2 = toPoint as gPoint;
                if (p2 == null)
                {
                    ActionGetTranfromSelection a = new ActionGetTranfromSelection(Layout, p1, selection as vdSelection, "Second point:");
                    a.WaitToFinish();
                    p2 = a.ValueAsPoint();
                    if (p2 == null) return false;
                }
                Transform(figs, Matrix.Translation(p2.x - p1.x, p2.y - p1.y, p2.z - p1.z));
                return true;
            }
            finally { End(vdActionNames.CmdMove); }
        }

        /// <summary>Rotates the figures about a base point by an angle (radians when given; typed in
        /// degrees, or a point whose direction from the base is the angle). False when cancelled.</summary>
        public bool CmdRotate(object selection, object basePoint, object angle)
        {
            if (!Start(vdActionNames.CmdRotate)) return false;
            try
            {
                List<vdFigure> figs = Figures(selection);
                gPoint b = PickPoint(basePoint, "Base point:");
                if (b == null) return false;
                double ang;
                if (angle is double) ang = (double)angle;
                else
                {
                    ActionGetRefPoint a = new ActionGetRefPoint(Layout, b, "Rotation angle:");
                    a.WaitToFinish();
                    if (a.Status != StatusCode.Normal) return false;
                    if (a.Value is double) ang = Globals.DegreesToRadians((double)a.Value);
                    else if (a.Value is gPoint) ang = b.GetAngle((gPoint)a.Value);
                    else return false;
                }
                Transform(figs, Matrix.RotationZAbout(b, ang));
                return true;
            }
            finally { End(vdActionNames.CmdRotate); }
        }

        /// <summary>Mirrors the figures in place across the line p1-p2 (missing points are picked).</summary>
        public bool CmdMirror(object selection, object point1, object point2, string deleteSource)
        {
            if (!Start(vdActionNames.CmdMirror)) return false;
            try
            {
                List<vdFigure> figs = Figures(selection);
                gPoint p1 = PickPoint(point1, "First point of mirror line:");
                if (p1 == null) return false;
                gPoint p2 = point2 as gPoint;
                if (p2 == null)
                {
                    ActionGetRefPoint a = new ActionGetRefPoint(Layout, p1, "Second point of mirror line:");
                    a.WaitToFinish();
                    p2 = a.ValueAsPoint();
                    if (p2 == null) return false;
                }
                if (p1.IsEqual(p2, 0)) return false;
                Transform(figs, Matrix.Mirror(p1, p2));
                return true;
            }
            finally { End(vdActionNames.CmdMirror); }
        }
        #endregion

        #region draw commands
        /// <summary>Adds a rectangle from two corners (picked when not given) to the active layout.</summary>
        public bool CmdRect(object corner1, object corner2)
        {
            if (!Start(vdActionNames.CmdRect)) return false;
            try
            {
                gPoint c1 = PickPoint(corner1, "First corner:");
                if (c1 == null) return false;
                gPoint c2 = corner2 as gPoint;
                if (c2 == null)
                {
                    ActionGetRefPoint a = new ActionGetRefPoint(Layout, c1, "Other corner:");
                    a.WaitToFinish();
                    c2 = a.ValueAsPoint();
                    if (c2 == null) return false;
                }
                vdRect r = new vdRect(m_Doc);
                r.setDocumentDefaults();
                r.InsertionPoint = new gPoint(c1);
                r.Width = c2.x - c1.x;
                r.Height = c2.y - c1.y;
                Layout.Entities.AddItem(r);
                return true;
            }
            finally { End(vdActionNames.CmdRect); }
        }

        /// <summary>Draws a polyline on the active layer: points (or lengths), keywords A (arc segments
        /// tangent to the last one), L (line segments), U (undo the last point), C (close and end); an
        /// empty line ends it. Esc or a cancel drops it. True when a polyline of 2+ points was added.
        /// It is hatched in the document's PolylineHatchColor when one is set.</summary>
        public bool CmdPolyLine()
        {
            if (!Start(vdActionNames.CmdPolyLine)) return false;
            try
            {
                Vertexes vs = new Vertexes();
                bool arc = false, closed = false;
                while (true)
                {
                    BaseAction a = vs.Count == 0
                        ? (BaseAction)new ActionGetPoint(Layout, "Start point:")
                        : new ActionGetRefPoint(Layout, vs[vs.Count - 1], "Next point or [Arc,Line,Close,Undo]:");
                    a.WaitToFinish();
                    if (a.Status == StatusCode.Cancel)
                    {
                        if ("".Equals(a.Value) && vs.Count >= 2) break;
                        return false;
                    }
                    gPoint p = a.ValueAsPoint();
                    if (p != null)
                    {
                        if (arc && vs.Count > 0) vs[vs.Count - 1].Bulge = TangentBulge(vs, p);
                        vs.Add(new Vertex(p));
                        continue;
                    }
                    string kw = (a.Value as string ?? "").ToUpperInvariant();
                    if (kw == "A" || kw == "ARC") arc = true;
                    else if (kw == "L" || kw == "LINE") arc = false;
                    else if ((kw == "U" || kw == "UNDO") && vs.Count > 0)
                    {
                        vs.RemoveAt(vs.Count - 1);
                        if (vs.Count > 0) vs[vs.Count - 1].Bulge = 0;
                    }
                    else if ((kw == "C" || kw == "CLOSE") && vs.Count >= 2) { closed = true; break; }
                }
                vdPolyline pl = new vdPolyline(m_Doc);
                pl.setDocumentDefaults();
                pl.VertexList = vs;
                if (closed) pl.Flag = VdConstPlineFlag.PlFlagCLOSE;
                if (m_Doc.PolylineHatchColor != null) pl.HatchColor = m_Doc.PolylineHatchColor.Copy();
                Layout.Entities.AddItem(pl);
                return true;
            }
            finally { End(vdActionNames.CmdPolyLine); }
        }

        /// <summary>Bulge of the arc from the last vertex to p that is tangent to the previous segment
        /// (to the X axis for the first one).</summary>
        static double TangentBulge(Vertexes vs, gPoint p)
        {
            double tangent = 0;
            if (vs.Count >= 2)
            {
                Vertex a = vs[vs.Count - 2], b = vs[vs.Count - 1];
                double chord = Math.Atan2(b.y - a.y, b.x - a.x);
                tangent = chord + 2 * Math.Atan(a.Bulge);
            }
            Vertex last = vs[vs.Count - 1];
            double theta = Math.Atan2(p.y - last.y, p.x - last.x) - tangent;
            while (theta > Math.PI) theta -= 2 * Math.PI;
            while (theta <= -Math.PI) theta += 2 * Math.PI;
            return Math.Tan(theta / 2);
        }
        #endregion

        #region view commands
        public void RegenAll()
        {
            foreach (vdFigure f in m_Doc.Model.Entities) f.Update();
            m_Doc.Redraw(true);
        }

        /// <summary>3D view commands: V... views (VTop, VISW, ...), render modes (RENDER, Wire, Shade,
        /// ShadeOn, Hide), and VRot, which orbits until the user ends it.</summary>
        public bool View3D(string command)
        {
            if (string.IsNullOrEmpty(command)) return false;
            if (string.Equals(command, "VRot", StringComparison.OrdinalIgnoreCase))
            {
                if (!Start(vdActionNames.View3D)) return false;
                try
                {
                    while (true)
                    {
                        ActionGetPoint a = new ActionGetPoint(Layout, "Orbit (Esc or Enter ends):");
                        a.WaitToFinish();
                        if (a.Status != StatusCode.Normal) break;
                        m_View = "VRot";
                    }
                }
                finally { End(vdActionNames.View3D); }
            }
            else if (command[0] == 'V' || command[0] == 'v') m_View = command;
            else m_RenderMode = command;
            m_Doc.Redraw(true);
            return true;
        }

        public bool ZoomIn_Ex() { return ZoomIn_Ex(m_Doc); }
        public bool ZoomOut_Ex() { return ZoomOut_Ex(m_Doc); }
        public bool ZoomE_Ex() { return ZoomE_Ex(m_Doc); }

        /// <summary>Halves the view size.</summary>
        public static bool ZoomIn_Ex(vdDocument doc)
        {
            doc.ViewSize = doc.ViewSize / 2;
            doc.Redraw(true);
            return true;
        }

        /// <summary>Doubles the view size.</summary>
        public static bool ZoomOut_Ex(vdDocument doc)
        {
            doc.ViewSize = doc.ViewSize * 2;
            doc.Redraw(true);
            return true;
        }

        public static bool ZoomE_Ex(vdDocument doc)
        {
            doc.ZoomExtents();
            doc.Redraw(true);
            return true;
        }
        #endregion

        #region print
        public bool PrintEx() { return PrintEx(m_Doc); }

        /// <summary>Prints to the stand-in printer: a page listing of the document (each layer and its
        /// figures) written as a text file to the folder in VD_PRINT_DIR (default: the temp folder).</summary>
        public static bool PrintEx(vdDocument doc)
        {
            VectorDraw.Serialize.vdPageListing.Print(doc);
            return true;
        }
        #endregion
    }
}
