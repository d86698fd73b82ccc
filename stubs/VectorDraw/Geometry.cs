// Stand-in for the VectorDraw CAD engine (not the maker's code): points, boxes, vectors, matrices,
// units and osnap flags, written from the calls the program makes.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace VectorDraw.Geometry
{
    public partial class gPoint
    {
        public double x;
        public double y;
        public double z;

        public gPoint() { }
        public gPoint(double x, double y) { this.x = x; this.y = y; }
        public gPoint(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public gPoint(gPoint p) { x = p.x; y = p.y; z = p.z; }

        public double Distance2D(gPoint p)
        {
            double dx = p.x - x, dy = p.y - y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>Angle in radians (0..2PI) of the direction from this point to p.</summary>
        public double GetAngle(gPoint p)
        {
            double a = Math.Atan2(p.y - y, p.x - x);
            return a < 0 ? a + 2 * Math.PI : a;
        }

        public bool IsEqual(gPoint p, double tolerance)
        {
            if (p == null) return false;
            return Math.Abs(p.x - x) <= tolerance && Math.Abs(p.y - y) <= tolerance && Math.Abs(p.z - z) <= tolerance;
        }

        /// <summary>"x,y,z" in the invariant culture: the form the input parser reads back.</summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:R},{1:R},{2:R}", x, y, z);
        }

        /// <summary>Reads "x,y" or "x,y,z"; null when the text is not a point.</summary>
        internal static gPoint TryParse(string s)
        {
            if (string.IsNullOrEmpty(s)) return null;
            string[] parts = s.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return null;
            double[] v = new double[3];
            for (int i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v[i])) return null;
            return new gPoint(v[0], v[1], v[2]);
        }
    }

    /// <summary>A polyline vertex: its point and the bulge of the segment that starts at it.</summary>
    public partial class Vertex : gPoint
    {
        public double Bulge;
        public Vertex() { }
        public Vertex(gPoint p) : base(p) { }
        public Vertex(gPoint p, double bulge) : base(p) { Bulge = bulge; }
    }

    public partial class Vertexes : List<Vertex>
    {
        public Vertexes() { }
        public Vertexes(IEnumerable<Vertex> items) : base(items) { }

        /// <summary>Index of the vertex at pt (within 1e-6), or -1.</summary>
        public int FindVertexPoint(gPoint pt)
        {
            for (int i = 0; i < Count; i++)
                if (this[i].IsEqual(pt, 1e-6)) return i;
            return -1;
        }
    }

    public partial class Box
    {
        gPoint m_Min = null;
        gPoint m_Max = null;

        public Box() { }
        public Box(Box b)
        {
            if (b != null && !b.IsEmpty) { m_Min = new gPoint(b.m_Min); m_Max = new gPoint(b.m_Max); }
        }

        public bool IsEmpty { get { return m_Min == null; } }
        public gPoint Min { get { return m_Min; } }
        public gPoint Max { get { return m_Max; } }

        public void AddPoint(gPoint p)
        {
            if (p == null) return;
            if (m_Min == null) { m_Min = new gPoint(p); m_Max = new gPoint(p); return; }
            m_Min.x = Math.Min(m_Min.x, p.x); m_Min.y = Math.Min(m_Min.y, p.y); m_Min.z = Math.Min(m_Min.z, p.z);
            m_Max.x = Math.Max(m_Max.x, p.x); m_Max.y = Math.Max(m_Max.y, p.y); m_Max.z = Math.Max(m_Max.z, p.z);
        }

        internal void AddBox(Box b)
        {
            if (b == null || b.IsEmpty) return;
            AddPoint(b.m_Min);
            AddPoint(b.m_Max);
        }

        /// <summary>Grows the box by w on every side.</summary>
        public void AddWidth(double w)
        {
            if (IsEmpty) return;
            m_Min.x -= w; m_Min.y -= w; m_Min.z -= w;
            m_Max.x += w; m_Max.y += w; m_Max.z += w;
        }

        public double Width { get { return IsEmpty ? 0 : m_Max.x - m_Min.x; } }
        public double Height { get { return IsEmpty ? 0 : m_Max.y - m_Min.y; } }
        public gPoint MidPoint
        {
            get { return IsEmpty ? new gPoint() : new gPoint((m_Min.x + m_Max.x) / 2, (m_Min.y + m_Max.y) / 2, (m_Min.z + m_Max.z) / 2); }
        }

        internal bool PointInBox2D(gPoint p)
        {
            return !IsEmpty && p.x >= m_Min.x && p.x <= m_Max.x && p.y >= m_Min.y && p.y <= m_Max.y;
        }

        internal bool Contains2D(Box b)
        {
            return !IsEmpty && b != null && !b.IsEmpty && PointInBox2D(b.m_Min) && PointInBox2D(b.m_Max);
        }

        internal bool Intersects2D(Box b)
        {
            return !IsEmpty && b != null && !b.IsEmpty &&
                b.m_Min.x <= m_Max.x && b.m_Max.x >= m_Min.x && b.m_Min.y <= m_Max.y && b.m_Max.y >= m_Min.y;
        }

        /// <summary>The four 2D corners (z of the minimum).</summary>
        internal gPoint[] Corners2D()
        {
            if (IsEmpty) return new gPoint[0];
            return new[] { new gPoint(m_Min.x, m_Min.y, m_Min.z), new gPoint(m_Max.x, m_Min.y, m_Min.z),
                new gPoint(m_Max.x, m_Max.y, m_Max.z), new gPoint(m_Min.x, m_Max.y, m_Max.z) };
        }
    }

    public partial class Vector
    {
        public double x;
        public double y;
        public double z;

        public Vector() { }
        public Vector(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public Vector(gPoint from, gPoint to) { x = to.x - from.x; y = to.y - from.y; z = to.z - from.z; }

        /// <summary>Angle of the vector in the XY plane, radians 0..2PI.</summary>
        public double Angle2DDirection()
        {
            double a = Math.Atan2(y, x);
            return a < 0 ? a + 2 * Math.PI : a;
        }
    }

    /// <summary>Affine 3D transform: p' = A * p + t.</summary>
    public partial class Matrix
    {
        internal double[,] A = { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
        internal double[] T = { 0, 0, 0 };

        public Matrix() { }

        public gPoint Transform(gPoint p)
        {
            if (p == null) return null;
            return new gPoint(
                A[0, 0] * p.x + A[0, 1] * p.y + A[0, 2] * p.z + T[0],
                A[1, 0] * p.x + A[1, 1] * p.y + A[1, 2] * p.z + T[1],
                A[2, 0] * p.x + A[2, 1] * p.y + A[2, 2] * p.z + T[2]);
        }

        /// <summary>this then m (the result applies this first, then m).</summary>
        internal Matrix Then(Matrix m)
        {
            Matrix r = new Matrix();
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                    r.A[i, j] = m.A[i, 0] * A[0, j] + m.A[i, 1] * A[1, j] + m.A[i, 2] * A[2, j];
                r.T[i] = m.A[i, 0] * T[0] + m.A[i, 1] * T[1] + m.A[i, 2] * T[2] + m.T[i];
            }
            return r;
        }

        internal static Matrix Translation(double dx, double dy, double dz)
        {
            Matrix m = new Matrix();
            m.T[0] = dx; m.T[1] = dy; m.T[2] = dz;
            return m;
        }

        internal static Matrix RotationZ(double angle)
        {
            Matrix m = new Matrix();
            double c = Math.Cos(angle), s = Math.Sin(angle);
            m.A[0, 0] = c; m.A[0, 1] = -s; m.A[1, 0] = s; m.A[1, 1] = c;
            return m;
        }

        internal static Matrix Scale(double sx, double sy, double sz)
        {
            Matrix m = new Matrix();
            m.A[0, 0] = sx; m.A[1, 1] = sy; m.A[2, 2] = sz;
            return m;
        }

        internal static Matrix RotationZAbout(gPoint c, double angle)
        {
            return Translation(-c.x, -c.y, 0).Then(RotationZ(angle)).Then(Translation(c.x, c.y, 0));
        }

        /// <summary>Reflection in the XY plane across the line through p1 and p2.</summary>
        internal static Matrix Mirror(gPoint p1, gPoint p2)
        {
            double a = Math.Atan2(p2.y - p1.y, p2.x - p1.x);
            Matrix r = new Matrix();
            double c = Math.Cos(2 * a), s = Math.Sin(2 * a);
            r.A[0, 0] = c; r.A[0, 1] = s; r.A[1, 0] = s; r.A[1, 1] = -c;
            return Translation(-p1.x, -p1.y, 0).Then(r).Then(Translation(p1.x, p1.y, 0));
        }

        internal Matrix Inverse()
        {
            double[,] a = A;
            double det = a[0, 0] * (a[1, 1] * a[2, 2] - a[1, 2] * a[2, 1])
                       - a[0, 1] * (a[1, 0] * a[2, 2] - a[1, 2] * a[2, 0])
                       + a[0, 2] * (a[1, 0] * a[2, 1] - a[1, 1] * a[2, 0]);
            Matrix r = new Matrix();
            if (Math.Abs(det) < 1e-300) return r;
            r.A[0, 0] = (a[1, 1] * a[2, 2] - a[1, 2] * a[2, 1]) / det;
            r.A[0, 1] = (a[0, 2] * a[2, 1] - a[0, 1] * a[2, 2]) / det;
            r.A[0, 2] = (a[0, 1] * a[1, 2] - a[0, 2] * a[1, 1]) / det;
            r.A[1, 0] = (a[1, 2] * a[2, 0] - a[1, 0] * a[2, 2]) / det;
            r.A[1, 1] = (a[0, 0] * a[2, 2] - a[0, 2] * a[2, 0]) / det;
            r.A[1, 2] = (a[0, 2] * a[1, 0] - a[0, 0] * a[1, 2]) / det;
            r.A[2, 0] = (a[1, 0] * a[2, 1] - a[1, 1] * a[2, 0]) / det;
            r.A[2, 1] = (a[0, 1] * a[2, 0] - a[0, 0] * a[2, 1]) / det;
            r.A[2, 2] = (a[0, 0] * a[1, 1] - a[0, 1] * a[1, 0]) / det;
            for (int i = 0; i < 3; i++)
                r.T[i] = -(r.A[i, 0] * T[0] + r.A[i, 1] * T[1] + r.A[i, 2] * T[2]);
            return r;
        }
    }

    public static partial class Globals
    {
        public static double DegreesToRadians(double degrees) { return degrees * Math.PI / 180.0; }
        public static double RadiansToDegrees(double radians) { return radians * 180.0 / Math.PI; }
    }

    /// <summary>Length units: how lengths are written.</summary>
    public partial class LUnits
    {
        public enum LUnitType { luScientific = 1, luDecimal = 2, luEngineering = 3, luArchitectural = 4, luFractional = 5 }

        public LUnitType UType = LUnitType.luDecimal;
        public int Precision = 4;

        /// <summary>Decimal and scientific write the number; engineering and architectural take it in
        /// inches and write feet and inches; fractional writes inches with a 1/2^Precision fraction.</summary>
        public string FormatLength(double len)
        {
            int prec = Math.Max(0, Math.Min(Precision, 15));
            CultureInfo ci = CultureInfo.InvariantCulture;
            switch (UType)
            {
                case LUnitType.luScientific:
                    return len.ToString("E" + prec, ci);
                case LUnitType.luEngineering:
                    {
                        string sign = len < 0 ? "-" : "";
                        double a = Math.Abs(len);
                        double feet = Math.Floor(a / 12);
                        double inches = Math.Round(a - feet * 12, prec);
                        if (inches >= 12) { feet++; inches -= 12; }
                        return string.Format(ci, "{0}{1}'-{2}\"", sign, feet, inches.ToString("F" + prec, ci));
                    }
                case LUnitType.luArchitectural:
                    {
                        string sign = len < 0 ? "-" : "";
                        double a = Math.Abs(len);
                        double feet = Math.Floor(a / 12);
                        return string.Format(ci, "{0}{1}'-{2}\"", sign, feet, Fraction(a - feet * 12, prec));
                    }
                case LUnitType.luFractional:
                    return (len < 0 ? "-" : "") + Fraction(Math.Abs(len), prec);
                default:
                    return len.ToString("F" + prec, ci);
            }
        }

        static string Fraction(double v, int prec)
        {
            int den = 1 << Math.Min(prec, 8);
            long whole = (long)Math.Floor(v);
            long num = (long)Math.Round((v - whole) * den);
            if (num == den) { whole++; num = 0; }
            if (num == 0) return whole.ToString(CultureInfo.InvariantCulture);
            while (num % 2 == 0) { num /= 2; den /= 2; }
            return string.Format(CultureInfo.InvariantCulture, "{0} {1}/{2}", whole, num, den);
        }
    }

    /// <summary>Angle units of a document.</summary>
    public partial class AUnits
    {
    }

    [Flags]
    public enum OsnapMode
    {
        None = 0,
        END = 1,
        MID = 2,
        CEN = 4,
        Point = 8,
        QUA = 16,
        INS = 32,
        PER = 64,
        TANG = 128,
        NEA = 256,
        INTERSECTION = 512,
        DISABLE = 0x40000000,
    }

    public partial class OsnapPoints
    {
        public enum OsnapCrossPointsAddenum { None = 0, Auto = 1, Always = 2 }
    }

    public partial class Int32Array : List<int>
    {
        public void AddItem(int i) { Add(i); }
    }
}

namespace VectorDraw.Generics
{
    public partial class vdArray<T> : System.Collections.Generic.List<T>
    {
        public void AddItem(T item) { Add(item); }
    }
}
