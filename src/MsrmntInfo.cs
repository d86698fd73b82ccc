using System;
using System.Windows.Forms;
using VectorDraw.Geometry;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using bririzoDrawings;
using bririzoLib;

namespace renleVio
{
    /// <summary>
    /// Measurement info: the user traces a polyline (points, arcs, undo as in the polyline command)
    /// and gets its length ("LINEAR") or the area it closes ("AREA"). The trace is removed
    /// afterwards; nothing is stored.
    /// </summary>
    public class MsrmntInfo : IDrngAction
    {
        IDrngControl m_Ctrl;

        public MsrmntInfo(IDrngControl ctrl)
        {
            m_Ctrl = ctrl;
        }

        vdDocument Doc { get { return m_Ctrl.vdDoc; } }

        /// <summary>
        /// prms is "LINEAR" or "AREA".
        /// </summary>
        public void Execute(string prms)
        {
            bool isArea = string.Compare(prms, "AREA", true) == 0;
            vdPolyline pl = null;
            try
            {
                m_Ctrl.SetAuxAction(true);
                m_Ctrl.SetToolTip(ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc(isArea ? "DefineArea" : "DefineLength"));
                // A cancelled trace shows nothing.
                if (!Doc.CommandAction.CmdPolyLine()) return;
                pl = Doc.ActiveLayOut.Entities.Last as vdPolyline;
                if (pl == null) return;

                IDrawingProperties props = vdDocumentExt.DrawingPropsOfSheet(Doc, m_Ctrl.Proj);
                string msg = isArea
                    ? InfoText("Area", FormatArea(PolylineArea(pl), props))
                    : InfoText("Length", FormatLength(PolylineLength(pl, false), props));
                DevExpress.XtraEditors.XtraMessageBox.Show(msg, ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("MsrmntInfo"),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                // The trace is only an input: it is removed whatever happened.
                if (pl != null)
                {
                    pl.Deleted = true;
                    Doc.ClearEraseItems();
                }
                m_Ctrl.SetAuxAction(false);
                m_Ctrl.ResetToolTip();
                m_Ctrl.DocDraw();
            }
        }

        /// <summary>
        /// A right click ends the trace (as an empty line does); left clicks are the trace's points.
        /// </summary>
        public void HandleMouseDown(MouseEventArgs e, ref bool cancel)
        {
            if (e.Button == MouseButtons.Right)
            {
                Doc.SendCommandActionString("");
                cancel = true;
            }
        }

        #region geometry
        /// <summary>
        /// Length of the polyline; closed (or with close) the closing segment counts too.
        /// </summary>
        public static double PolylineLength(vdPolyline pl, bool close)
        {
            Vertexes vs = pl.VertexList;
            int n = vs.Count;
            if (n < 2) return 0;
            int segs = (close || pl.Flag == VdConstPlineFlag.PlFlagCLOSE) ? n : n - 1;
            double len = 0;
            for (int i = 0; i < segs; i++)
            {
                Vertex a = vs[i];
                gPoint b = vs[(i + 1) % n];
                double chord = a.Distance2D(b);
                if (a.Bulge == 0 || chord == 0) { len += chord; continue; }
                // An arc segment: the included angle is 4 * atan(bulge).
                double theta = 4 * Math.Atan(a.Bulge);
                double r = chord / (2 * Math.Abs(Math.Sin(theta / 2)));
                len += r * Math.Abs(theta);
            }
            return len;
        }

        /// <summary>
        /// Area the polyline closes (its last point joined to the first), arcs included.
        /// </summary>
        public static double PolylineArea(vdPolyline pl)
        {
            Vertexes vs = pl.VertexList;
            int n = vs.Count;
            if (n < 2) return 0;
            double area = 0;
            for (int i = 0; i < n; i++)
            {
                Vertex a = vs[i];
                gPoint b = vs[(i + 1) % n];
                area += (a.x * b.y - b.x * a.y) / 2;
                // The closing segment of an open trace is straight.
                if (a.Bulge == 0 || (i == n - 1 && pl.Flag != VdConstPlineFlag.PlFlagCLOSE)) continue;
                double chord = a.Distance2D(b);
                if (chord == 0) continue;
                double theta = 4 * Math.Atan(a.Bulge);
                double r = chord / (2 * Math.Sin(theta / 2));
                // The circular segment between chord and arc, signed like the bulge.
                area += r * r / 2 * (theta - Math.Sin(theta));
            }
            return Math.Abs(area);
        }

        /// <summary>
        /// "caption: value", the caption asked by its key.
        /// </summary>
        public static string InfoText(string captionKey, string value)
        {
            return ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc(captionKey) + ": " + value;
        }

        public static string FormatLength(double len, IDrawingProperties props)
        {
            LUnits u = new LUnits();
            u.UType = (LUnits.LUnitType)props.UnitsType;
            u.Precision = props.DecimalsNo;
            string s = u.FormatLength(len);
            return u.UType == LUnits.LUnitType.luDecimal ? s + " " + props.Unit : s;
        }

        public static string FormatArea(double area, IDrawingProperties props)
        {
            int dec = Math.Max(0, Math.Min(props.DecimalsNo, 15));
            return area.ToString("F" + dec, System.Globalization.CultureInfo.InvariantCulture) + " " + props.Unit + "²";
        }
        #endregion
    }
}
