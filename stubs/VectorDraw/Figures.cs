// Stand-in for the VectorDraw CAD engine (not the maker's code): figures (line, polyline, rectangle,
// image, insert of a block, dimension) with their geometry: bounding boxes, closest points, grips,
// transforms and XML form. Written from the calls the program makes; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Serialize;

namespace VectorDraw.Professional.vdPrimaries
{
    public partial class vdFigure : vdPrimary
    {
        public partial class FigureMouseEventArgs : EventArgs
        {
            public enum FigureMouseAction { MouseIn, MouseOut }
            public FigureMouseEventArgs(vdFigure entity, FigureMouseAction action) { Entity = entity; MouseAction = action; }
            public vdFigure Entity { get; private set; }
            public FigureMouseAction MouseAction { get; private set; }
        }

        vdLayer m_Layer;
        vdColor m_PenColor = new vdColor();
        bool m_HighLight, m_ShowGrips;

        public vdFigure() { }
        public vdFigure(vdDocument doc) { SetUnRegisterDocument(doc); }

        public vdLayer Layer
        {
            get { return m_Layer; }
            set { if (m_Layer != value && BeforeModify("Layer", value)) { m_Layer = value; AfterModify("Layer"); } }
        }

        public vdColor PenColor
        {
            get { return m_PenColor; }
            set { if (value != null && BeforeModify("PenColor", value)) { m_PenColor = value; AfterModify("PenColor"); } }
        }

        public bool HighLight
        {
            get { return m_HighLight; }
            set { if (m_HighLight != value && BeforeModify("HighLight", value)) { m_HighLight = value; AfterModify("HighLight"); } }
        }

        public bool ShowGrips
        {
            get { return m_ShowGrips; }
            set { if (m_ShowGrips != value && BeforeModify("ShowGrips", value)) { m_ShowGrips = value; AfterModify("ShowGrips"); } }
        }

        /// <summary>Takes the document's active layer and pen.</summary>
        public override void setDocumentDefaults()
        {
            if (Document == null) return;
            m_Layer = Document.ActiveLayer;
            m_PenColor = Document.ActivePenColor.Copy();
        }

        public virtual Box BoundingBox
        {
            get
            {
                Box b = new Box();
                foreach (gPoint p in GripPoints()) b.AddPoint(p);
                return b;
            }
        }

        /// <summary>The point of the figure nearest to pt.</summary>
        public virtual gPoint getClosestPointTo(gPoint pt)
        {
            gPoint best = null;
            double bd = double.MaxValue;
            foreach (gPoint p in GripPoints())
            {
                double d = p.Distance2D(pt);
                if (d < bd) { bd = d; best = new gPoint(p); }
            }
            return best;
        }

        /// <summary>Grips are not drawn by the stand-in.</summary>
        public void DrawGrips(VectorDraw.Render.vdRender render) { }

        internal bool IsVisible { get { return !Deleted && (m_Layer == null || !m_Layer.Frozen); } }

        internal virtual List<gPoint> GripPoints() { return new List<gPoint>(); }

        /// <summary>Moves the grips at the indexes by the matrix.</summary>
        internal virtual void MoveGrips(Int32Array indexes, Matrix m) { }

        internal virtual void TransformBy(Matrix m) { }

        internal virtual void WriteXml(XmlElement e) { }
        internal virtual void ReadXml(XmlElement e) { }

        internal string Kind { get { return GetType().Name; } }

        internal static bool IsMirror(Matrix m) { return m.A[0, 0] * m.A[1, 1] - m.A[0, 1] * m.A[1, 0] < 0; }

        internal static gPoint ClosestOnSegment(gPoint a, gPoint b, gPoint p)
        {
            double dx = b.x - a.x, dy = b.y - a.y, dz = b.z - a.z;
            double l2 = dx * dx + dy * dy;
            double t = l2 == 0 ? 0 : ((p.x - a.x) * dx + (p.y - a.y) * dy) / l2;
            t = Math.Max(0, Math.Min(1, t));
            return new gPoint(a.x + t * dx, a.y + t * dy, a.z + t * dz);
        }

        /// <summary>Transforms a placement (insertion point, rotation, x/y size) and returns the new
        /// ones: size factor along x and whether the placement was mirrored.</summary>
        internal static void TransformPlacement(Matrix m, ref gPoint ins, ref double rotation, out double scale, out bool mirror)
        {
            gPoint o = m.Transform(ins);
            gPoint ux = m.Transform(new gPoint(ins.x + Math.Cos(rotation), ins.y + Math.Sin(rotation), ins.z));
            double dx = ux.x - o.x, dy = ux.y - o.y;
            scale = Math.Sqrt(dx * dx + dy * dy);
            rotation = Math.Atan2(dy, dx);
            if (rotation < 0) rotation += 2 * Math.PI;
            mirror = IsMirror(m);
            ins = o;
        }
    }
}

namespace VectorDraw.Professional.Constants
{
    public enum VdConstPlineFlag { PlFlagOPEN = 0, PlFlagCLOSE = 1 }
}

namespace VectorDraw.Professional.vdFigures
{
    using VectorDraw.Professional.Constants;

    public partial class vdLine : vdFigure
    {
        gPoint m_Start = new gPoint(), m_End = new gPoint();

        public vdLine() { }
        public vdLine(vdDocument doc) : base(doc) { }
        public vdLine(vdDocument doc, gPoint start, gPoint end) : base(doc) { m_Start = new gPoint(start); m_End = new gPoint(end); }

        public gPoint StartPoint
        {
            get { return m_Start; }
            set { if (value != null && BeforeModify("StartPoint", value)) { m_Start = value; AfterModify("StartPoint"); } }
        }

        public gPoint EndPoint
        {
            get { return m_End; }
            set { if (value != null && BeforeModify("EndPoint", value)) { m_End = value; AfterModify("EndPoint"); } }
        }

        /// <summary>True when pt lies on the segment (or, with extend, on its line).</summary>
        public bool PointOnCurve(gPoint pt, bool extend)
        {
            double len = m_Start.Distance2D(m_End);
            double tol = 1e-6 * Math.Max(1, len);
            gPoint c;
            if (extend)
            {
                double dx = m_End.x - m_Start.x, dy = m_End.y - m_Start.y;
                double l2 = dx * dx + dy * dy;
                double t = l2 == 0 ? 0 : ((pt.x - m_Start.x) * dx + (pt.y - m_Start.y) * dy) / l2;
                c = new gPoint(m_Start.x + t * dx, m_Start.y + t * dy);
            }
            else c = ClosestOnSegment(m_Start, m_End, pt);
            return c.Distance2D(pt) <= tol;
        }

        public override gPoint getClosestPointTo(gPoint pt) { return ClosestOnSegment(m_Start, m_End, pt); }

        internal override List<gPoint> GripPoints() { return new List<gPoint> { m_Start, m_End }; }

        internal override void MoveGrips(Int32Array indexes, Matrix m)
        {
            if (indexes.Contains(0)) StartPoint = m.Transform(m_Start);
            if (indexes.Contains(1)) EndPoint = m.Transform(m_End);
        }

        internal override void TransformBy(Matrix m)
        {
            StartPoint = m.Transform(m_Start);
            EndPoint = m.Transform(m_End);
        }

        internal override void WriteXml(XmlElement e)
        {
            vdXmlSerializer.SetPoint(e, "StartPoint", m_Start);
            vdXmlSerializer.SetPoint(e, "EndPoint", m_End);
        }

        internal override void ReadXml(XmlElement e)
        {
            m_Start = vdXmlSerializer.GetPoint(e, "StartPoint");
            m_End = vdXmlSerializer.GetPoint(e, "EndPoint");
        }

        public override string ToString() { return string.Format("{0} {1} - {2}", Kind, m_Start, m_End); }
    }

    public partial class vdPolyline : vdFigure
    {
        Vertexes m_Vertexes = new Vertexes();
        VdConstPlineFlag m_Flag = VdConstPlineFlag.PlFlagOPEN;

        public vdPolyline() { }
        public vdPolyline(vdDocument doc) : base(doc) { }

        public Vertexes VertexList
        {
            get { return m_Vertexes; }
            set { if (value != null && BeforeModify("VertexList", value)) { m_Vertexes = value; AfterModify("VertexList"); } }
        }

        public VdConstPlineFlag Flag
        {
            get { return m_Flag; }
            set { if (m_Flag != value && BeforeModify("Flag", value)) { m_Flag = value; AfterModify("Flag"); } }
        }

        /// <summary>The colour the polyline is hatched in; null: not hatched.</summary>
        public vdColor HatchColor { get; set; }

        bool IsClosed { get { return m_Flag == VdConstPlineFlag.PlFlagCLOSE; } }
        int SegmentCount { get { int n = m_Vertexes.Count; return n < 2 ? 0 : (IsClosed ? n : n - 1); } }

        /// <summary>The segment that starts at vertex i: a vdLine when straight, a one-segment
        /// polyline when it is an arc; null past the last segment.</summary>
        public vdFigure GetFigureAtSegmentIndex(int i)
        {
            if (i < 0 || i >= SegmentCount) return null;
            Vertex a = m_Vertexes[i], b = m_Vertexes[(i + 1) % m_Vertexes.Count];
            vdFigure seg;
            if (a.Bulge == 0) seg = new vdLine(Document, a, b);
            else
            {
                vdPolyline pl = new vdPolyline(Document);
                pl.m_Vertexes.Add(new Vertex(a, a.Bulge));
                pl.m_Vertexes.Add(new Vertex(b));
                seg = pl;
            }
            seg.Layer = Layer;
            return seg;
        }

        /// <summary>Update after the vertex list was edited in place: tells the modify listeners.</summary>
        public void UpdateEx()
        {
            Update();
            AfterModify("VertexList");
        }

        /// <summary>Inserts v so that it stands at index (at the end past the last vertex).</summary>
        public void InsertVertex(int index, Vertex v)
        {
            m_Vertexes.Insert(Math.Min(index, m_Vertexes.Count), v);
        }

        public override Box BoundingBox
        {
            get
            {
                Box b = new Box();
                for (int i = 0; i < m_Vertexes.Count; i++) b.AddPoint(m_Vertexes[i]);
                for (int i = 0; i < SegmentCount; i++)
                {
                    Vertex a = m_Vertexes[i];
                    if (a.Bulge != 0) ArcSeg.AddExtremes(a, m_Vertexes[(i + 1) % m_Vertexes.Count], a.Bulge, b);
                }
                return b;
            }
        }

        public override gPoint getClosestPointTo(gPoint pt)
        {
            if (m_Vertexes.Count == 0) return null;
            if (m_Vertexes.Count == 1) return new gPoint(m_Vertexes[0]);
            gPoint best = null;
            double bd = double.MaxValue;
            for (int i = 0; i < SegmentCount; i++)
            {
                Vertex a = m_Vertexes[i], b = m_Vertexes[(i + 1) % m_Vertexes.Count];
                gPoint c = a.Bulge == 0 ? ClosestOnSegment(a, b, pt) : ArcSeg.Closest(a, b, a.Bulge, pt);
                double d = c.Distance2D(pt);
                if (d < bd) { bd = d; best = c; }
            }
            return best;
        }

        internal override List<gPoint> GripPoints() { return m_Vertexes.Cast<gPoint>().ToList(); }

        internal override void MoveGrips(Int32Array indexes, Matrix m)
        {
            Vertexes nv = new Vertexes();
            for (int i = 0; i < m_Vertexes.Count; i++)
                nv.Add(indexes.Contains(i) ? new Vertex(m.Transform(m_Vertexes[i]), m_Vertexes[i].Bulge) : m_Vertexes[i]);
            VertexList = nv;
        }

        internal override void TransformBy(Matrix m)
        {
            bool mirror = IsMirror(m);
            Vertexes nv = new Vertexes();
            foreach (Vertex v in m_Vertexes) nv.Add(new Vertex(m.Transform(v), mirror ? -v.Bulge : v.Bulge));
            VertexList = nv;
        }

        internal override void WriteXml(XmlElement e)
        {
            e.SetAttribute("Flag", ((int)m_Flag).ToString(CultureInfo.InvariantCulture));
            if (HatchColor != null) e.SetAttribute("HatchColor", vdXmlSerializer.ColorText(HatchColor));
            foreach (Vertex v in m_Vertexes)
            {
                XmlElement ve = e.OwnerDocument.CreateElement("Vertex");
                vdXmlSerializer.SetPoint(ve, "Point", v);
                ve.SetAttribute("Bulge", v.Bulge.ToString("R", CultureInfo.InvariantCulture));
                e.AppendChild(ve);
            }
        }

        internal override void ReadXml(XmlElement e)
        {
            m_Flag = (VdConstPlineFlag)int.Parse(e.GetAttribute("Flag"), CultureInfo.InvariantCulture);
            HatchColor = e.HasAttribute("HatchColor") ? vdXmlSerializer.ParseColor(e.GetAttribute("HatchColor")) : null;
            m_Vertexes = new Vertexes();
            foreach (XmlElement ve in e.SelectNodes("Vertex"))
                m_Vertexes.Add(new Vertex(vdXmlSerializer.GetPoint(ve, "Point"), double.Parse(ve.GetAttribute("Bulge"), CultureInfo.InvariantCulture)));
        }

        public override string ToString()
        {
            return string.Format("{0}{1} {2}", Kind, IsClosed ? " (closed)" : "",
                string.Join(" ; ", m_Vertexes.Select(v => v.Bulge == 0 ? v.ToString() : v + " bulge " + v.Bulge.ToString("R", CultureInfo.InvariantCulture))));
        }
    }

    /// <summary>Arc segment of a polyline, given by its ends and bulge (tan of a quarter of the
    /// included angle, positive counterclockwise).</summary>
    internal static partial class ArcSeg
    {
        internal static void ArcOf(gPoint a, gPoint b, double bulge, out gPoint center, out double radius, out double startAngle, out double sweep)
        {
            double dx = b.x - a.x, dy = b.y - a.y;
            double c = Math.Sqrt(dx * dx + dy * dy);
            sweep = 4 * Math.Atan(bulge);
            double h = c / 2 * (1 - bulge * bulge) / (2 * bulge);
            double nx = c == 0 ? 0 : -dy / c, ny = c == 0 ? 0 : dx / c;
            center = new gPoint((a.x + b.x) / 2 + nx * h, (a.y + b.y) / 2 + ny * h, a.z);
            radius = center.Distance2D(a);
            startAngle = Math.Atan2(a.y - center.y, a.x - center.x);
        }

        static bool InSweep(double start, double sweep, double ang)
        {
            double d = sweep >= 0 ? ang - start : start - ang;
            d %= 2 * Math.PI;
            if (d < 0) d += 2 * Math.PI;
            return d <= Math.Abs(sweep) + 1e-12;
        }

        internal static gPoint Closest(gPoint a, gPoint b, double bulge, gPoint p)
        {
            gPoint c; double r, s, w;
            ArcOf(a, b, bulge, out c, out r, out s, out w);
            double ang = Math.Atan2(p.y - c.y, p.x - c.x);
            if (InSweep(s, w, ang)) return new gPoint(c.x + r * Math.Cos(ang), c.y + r * Math.Sin(ang), a.z);
            return a.Distance2D(p) <= b.Distance2D(p) ? new gPoint(a) : new gPoint(b);
        }

        internal static void AddExtremes(gPoint a, gPoint b, double bulge, Box box)
        {
            gPoint c; double r, s, w;
            ArcOf(a, b, bulge, out c, out r, out s, out w);
            for (int k = 0; k < 4; k++)
            {
                double ang = k * Math.PI / 2;
                if (InSweep(s, w, ang)) box.AddPoint(new gPoint(c.x + r * Math.Cos(ang), c.y + r * Math.Sin(ang), a.z));
            }
        }
    }

    /// <summary>A rotated rectangle from its insertion corner, width, height and rotation.</summary>
    public partial class vdRect : vdFigure
    {
        gPoint m_Ins = new gPoint();
        double m_Width, m_Height, m_Rotation;

        public vdRect() { }
        public vdRect(vdDocument doc) : base(doc) { }

        public gPoint InsertionPoint
        {
            get { return m_Ins; }
            set { if (value != null && BeforeModify("InsertionPoint", value)) { m_Ins = value; AfterModify("InsertionPoint"); } }
        }
        public double Width
        {
            get { return m_Width; }
            set { if (m_Width != value && BeforeModify("Width", value)) { m_Width = value; AfterModify("Width"); } }
        }
        public double Height
        {
            get { return m_Height; }
            set { if (m_Height != value && BeforeModify("Height", value)) { m_Height = value; AfterModify("Height"); } }
        }
        public double Rotation
        {
            get { return m_Rotation; }
            set { if (m_Rotation != value && BeforeModify("Rotation", value)) { m_Rotation = value; AfterModify("Rotation"); } }
        }

        internal gPoint[] Corners()
        {
            double c = Math.Cos(m_Rotation), s = Math.Sin(m_Rotation);
            Func<double, double, gPoint> at = (u, v) => new gPoint(m_Ins.x + u * c - v * s, m_Ins.y + u * s + v * c, m_Ins.z);
            return new[] { at(0, 0), at(m_Width, 0), at(m_Width, m_Height), at(0, m_Height) };
        }

        public override Box BoundingBox
        {
            get { Box b = new Box(); foreach (gPoint p in Corners()) b.AddPoint(p); return b; }
        }

        public override gPoint getClosestPointTo(gPoint pt)
        {
            gPoint[] cs = Corners();
            gPoint best = null;
            double bd = double.MaxValue;
            for (int i = 0; i < 4; i++)
            {
                gPoint c = ClosestOnSegment(cs[i], cs[(i + 1) % 4], pt);
                double d = c.Distance2D(pt);
                if (d < bd) { bd = d; best = c; }
            }
            return best;
        }

        internal override List<gPoint> GripPoints() { return new List<gPoint> { m_Ins }; }

        internal override void MoveGrips(Int32Array indexes, Matrix m)
        {
            if (indexes.Contains(0)) InsertionPoint = m.Transform(m_Ins);
        }

        internal override void TransformBy(Matrix m)
        {
            gPoint ins = m_Ins; double rot = m_Rotation, scale; bool mirror;
            TransformPlacement(m, ref ins, ref rot, out scale, out mirror);
            InsertionPoint = ins;
            Rotation = rot;
            Width = m_Width * scale;
            Height = m_Height * scale * (mirror ? -1 : 1);
        }

        internal override void WriteXml(XmlElement e)
        {
            vdXmlSerializer.SetPoint(e, "InsertionPoint", m_Ins);
            vdXmlSerializer.SetDouble(e, "Width", m_Width);
            vdXmlSerializer.SetDouble(e, "Height", m_Height);
            vdXmlSerializer.SetDouble(e, "Rotation", m_Rotation);
        }

        internal override void ReadXml(XmlElement e)
        {
            m_Ins = vdXmlSerializer.GetPoint(e, "InsertionPoint");
            m_Width = vdXmlSerializer.GetDouble(e, "Width");
            m_Height = vdXmlSerializer.GetDouble(e, "Height");
            m_Rotation = vdXmlSerializer.GetDouble(e, "Rotation");
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} at {1} width {2:R} height {3:R} rotation {4:R}", Kind, m_Ins, m_Width, m_Height, m_Rotation);
        }
    }

    /// <summary>The picture an image figure shows.</summary>
    public partial class vdImageDef : vdPrimary
    {
        public string FileName { get; set; } = "";
        /// <summary>Size of the picture in pixels.</summary>
        public int Width { get; set; }
        public int Height { get; set; }
    }

    /// <summary>A raster image placed as a rectangle.</summary>
    public partial class vdImage : vdRect
    {
        public vdImage() { }
        public vdImage(vdDocument doc) : base(doc) { }

        public vdImageDef ImageDefinition { get; set; } = new vdImageDef();

        internal override void WriteXml(XmlElement e)
        {
            base.WriteXml(e);
            XmlElement d = e.OwnerDocument.CreateElement("ImageDefinition");
            d.SetAttribute("FileName", ImageDefinition.FileName ?? "");
            d.SetAttribute("Width", ImageDefinition.Width.ToString(CultureInfo.InvariantCulture));
            d.SetAttribute("Height", ImageDefinition.Height.ToString(CultureInfo.InvariantCulture));
            e.AppendChild(d);
        }

        internal override void ReadXml(XmlElement e)
        {
            base.ReadXml(e);
            XmlElement d = e.SelectSingleNode("ImageDefinition") as XmlElement;
            if (d == null) return;
            ImageDefinition = new vdImageDef
            {
                FileName = d.GetAttribute("FileName"),
                Width = int.Parse(d.GetAttribute("Width"), CultureInfo.InvariantCulture),
                Height = int.Parse(d.GetAttribute("Height"), CultureInfo.InvariantCulture)
            };
        }

        public override string ToString() { return base.ToString() + " image '" + ImageDefinition.FileName + "'"; }
    }

    /// <summary>A block placed at a point with scale and rotation.</summary>
    public partial class vdInsert : vdFigure
    {
        vdBlock m_Block;
        gPoint m_Ins = new gPoint();
        double m_Xscale = 1, m_Yscale = 1, m_Zscale = 1, m_Rotation;

        public vdInsert() { }
        public vdInsert(vdDocument doc) : base(doc) { }

        public vdBlock Block
        {
            get { return m_Block; }
            set { if (m_Block != value && BeforeModify("Block", value)) { m_Block = value; AfterModify("Block"); } }
        }
        public gPoint InsertionPoint
        {
            get { return m_Ins; }
            set { if (value != null && BeforeModify("InsertionPoint", value)) { m_Ins = value; AfterModify("InsertionPoint"); } }
        }
        public double Xscale
        {
            get { return m_Xscale; }
            set { if (m_Xscale != value && BeforeModify("Xscale", value)) { m_Xscale = value; AfterModify("Xscale"); } }
        }
        public double Yscale
        {
            get { return m_Yscale; }
            set { if (m_Yscale != value && BeforeModify("Yscale", value)) { m_Yscale = value; AfterModify("Yscale"); } }
        }
        public double Zscale
        {
            get { return m_Zscale; }
            set { if (m_Zscale != value && BeforeModify("Zscale", value)) { m_Zscale = value; AfterModify("Zscale"); } }
        }
        /// <summary>Radians.</summary>
        public double Rotation
        {
            get { return m_Rotation; }
            set { if (m_Rotation != value && BeforeModify("Rotation", value)) { m_Rotation = value; AfterModify("Rotation"); } }
        }
        /// <summary>The insert faces the viewer (3D views), at AlignToViewSize when that is set.</summary>
        public bool AlignToView { get; set; }
        public double AlignToViewSize { get; set; }

        /// <summary>Block coordinates to world coordinates.</summary>
        internal Matrix BlockToWorld
        {
            get
            {
                gPoint o = m_Block != null ? m_Block.Origin : new gPoint();
                return Matrix.Translation(-o.x, -o.y, -o.z).Then(Matrix.Scale(m_Xscale, m_Yscale, m_Zscale))
                    .Then(Matrix.RotationZ(m_Rotation)).Then(Matrix.Translation(m_Ins.x, m_Ins.y, m_Ins.z));
            }
        }

        public override Box BoundingBox
        {
            get
            {
                Box b = new Box();
                if (m_Block == null) { b.AddPoint(m_Ins); return b; }
                Matrix m = BlockToWorld;
                foreach (vdFigure f in m_Block.Entities)
                    if (!f.Deleted)
                        foreach (gPoint p in f.BoundingBox.Corners2D()) b.AddPoint(m.Transform(p));
                if (b.IsEmpty) b.AddPoint(m_Ins);
                return b;
            }
        }

        public override gPoint getClosestPointTo(gPoint pt)
        {
            if (m_Block == null) return new gPoint(m_Ins);
            Matrix m = BlockToWorld;
            gPoint local = m.Inverse().Transform(pt);
            gPoint best = null;
            double bd = double.MaxValue;
            foreach (vdFigure f in m_Block.Entities)
            {
                if (!f.IsVisible) continue;
                gPoint c = f.getClosestPointTo(local);
                if (c == null) continue;
                gPoint w = m.Transform(c);
                double d = w.Distance2D(pt);
                if (d < bd) { bd = d; best = w; }
            }
            return best ?? new gPoint(m_Ins);
        }

        internal override List<gPoint> GripPoints() { return new List<gPoint> { m_Ins }; }

        internal override void MoveGrips(Int32Array indexes, Matrix m)
        {
            if (indexes.Contains(0)) InsertionPoint = m.Transform(m_Ins);
        }

        internal override void TransformBy(Matrix m)
        {
            gPoint ins = m_Ins; double rot = m_Rotation, scale; bool mirror;
            TransformPlacement(m, ref ins, ref rot, out scale, out mirror);
            InsertionPoint = ins;
            Rotation = rot;
            Xscale = m_Xscale * scale;
            Yscale = m_Yscale * scale * (mirror ? -1 : 1);
        }

        internal override void WriteXml(XmlElement e)
        {
            e.SetAttribute("Block", m_Block != null ? m_Block.Name : "");
            vdXmlSerializer.SetPoint(e, "InsertionPoint", m_Ins);
            vdXmlSerializer.SetDouble(e, "Xscale", m_Xscale);
            vdXmlSerializer.SetDouble(e, "Yscale", m_Yscale);
            vdXmlSerializer.SetDouble(e, "Zscale", m_Zscale);
            vdXmlSerializer.SetDouble(e, "Rotation", m_Rotation);
            e.SetAttribute("AlignToView", AlignToView ? "1" : "0");
            vdXmlSerializer.SetDouble(e, "AlignToViewSize", AlignToViewSize);
        }

        internal override void ReadXml(XmlElement e)
        {
            string bn = e.GetAttribute("Block");
            m_Block = Document != null && bn != "" ? Document.Blocks.FindName(bn) : null;
            m_Ins = vdXmlSerializer.GetPoint(e, "InsertionPoint");
            m_Xscale = vdXmlSerializer.GetDouble(e, "Xscale");
            m_Yscale = vdXmlSerializer.GetDouble(e, "Yscale");
            m_Zscale = vdXmlSerializer.GetDouble(e, "Zscale");
            m_Rotation = vdXmlSerializer.GetDouble(e, "Rotation");
            AlignToView = e.GetAttribute("AlignToView") == "1";
            AlignToViewSize = vdXmlSerializer.GetDouble(e, "AlignToViewSize");
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} of block '{1}' at {2} scale {3:R},{4:R} rotation {5:R}",
                Kind, m_Block != null ? m_Block.Name : "", m_Ins, m_Xscale, m_Yscale, m_Rotation);
        }
    }

    /// <summary>A linear dimension between two points with its text.</summary>
    public partial class vdDimension : vdFigure
    {
        public vdDimension() { }
        public vdDimension(vdDocument doc) : base(doc) { }

        public gPoint DefPoint1 { get; set; } = new gPoint();
        public gPoint DefPoint2 { get; set; } = new gPoint();
        public string dimText { get; set; } = "";

        internal override List<gPoint> GripPoints() { return new List<gPoint> { DefPoint1, DefPoint2 }; }

        public override gPoint getClosestPointTo(gPoint pt) { return ClosestOnSegment(DefPoint1, DefPoint2, pt); }

        internal override void MoveGrips(Int32Array indexes, Matrix m)
        {
            if (indexes.Contains(0)) DefPoint1 = m.Transform(DefPoint1);
            if (indexes.Contains(1)) DefPoint2 = m.Transform(DefPoint2);
            AfterModify("DefPoint");
        }

        internal override void TransformBy(Matrix m)
        {
            DefPoint1 = m.Transform(DefPoint1);
            DefPoint2 = m.Transform(DefPoint2);
            AfterModify("DefPoint");
        }

        internal override void WriteXml(XmlElement e)
        {
            vdXmlSerializer.SetPoint(e, "DefPoint1", DefPoint1);
            vdXmlSerializer.SetPoint(e, "DefPoint2", DefPoint2);
            e.SetAttribute("dimText", dimText ?? "");
        }

        internal override void ReadXml(XmlElement e)
        {
            DefPoint1 = vdXmlSerializer.GetPoint(e, "DefPoint1");
            DefPoint2 = vdXmlSerializer.GetPoint(e, "DefPoint2");
            dimText = e.GetAttribute("dimText");
        }

        public override string ToString() { return string.Format("{0} {1} - {2} text '{3}'", Kind, DefPoint1, DefPoint2, dimText); }
    }
}
