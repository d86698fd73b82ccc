using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using bririzoDrawings;
using bririzoLib;
using DevExpress.XtraEditors;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace renleVio
{
    /// <summary>
    /// Compares the sheet's drawing (the original) with another version of it (the modified) for
    /// the mediator's SetOverlay: what both hold is unchanged (gray), what only the original holds
    /// removed (red), what only the modified holds added (green).
    /// </summary>
    public static class DrawingsComparer
    {
        public static readonly Color Unchanged = Color.Gray, Removed = Color.Red, Added = Color.Lime;

        /// <summary>
        /// Loads the other drawing placed as calibrated (its origin on the origin of the sheet's
        /// drawing), loads the sheet's drawing placed as on the sheet, compares them, fills the
        /// comparison form and lays the overlay over the sheet. False, after a message, when the
        /// other drawing cannot be loaded.
        /// </summary>
        public static bool SetOverlay(IProjectDomainExt proj, SetOverlayPrms prms)
        {
            IDrawingsComparisonParams p = prms.parameters;
            vdDocument original = new vdDocument(), modified = new vdDocument(), overlay = new vdDocument();
            try
            {
                proj.ProjectDrawingsManagement.LoadDoc(modified, Guid.Empty, p.DrawingPath, p.PageNo);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(string.Format(ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("DrawingCannotBeLoaded"), p.DrawingPath, ex.Message),
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            // The picked origin lands on the origin of the sheet's drawing, as the sheet places it.
            vdInsert main = vdDocumentExt.MainDrawing(prms.sheetDoc);
            gPoint origin = vdInsertExt.BlockToWorld(main, new gPoint(p.DrawingProps.OriginX, p.DrawingProps.OriginY, 0));
            Place(modified, p.ScaleX, p.ScaleY, p.Rotation, new gPoint(origin.x - p.OriginX, origin.y - p.OriginY), null);
            proj.ProjectDrawingsManagement.LoadDoc(original, prms.docGID, "", 1);
            Place(original, main.Xscale, main.Yscale, Globals.RadiansToDegrees(main.Rotation), main.InsertionPoint, main.Block.Origin);

            // Pictures are compared only when asked and both drawings are one.
            vdDocument compared = original;
            if (p.CompareImages && vdDocumentExt.GetImageDrawing(original) != null && vdDocumentExt.GetImageDrawing(modified) != null)
            {
                compared = new vdDocument();
                vdDocumentExt.DuplicateDocument(original, compared);
                CompareImages(vdDocumentExt.GetImageDrawing(compared), vdDocumentExt.GetImageDrawing(modified), p.ImageFixedHeight, p.ImageComparisonSensitivity);
            }
            else CompareFigures(original, modified, p.VectorComparisonSensitivity);

            LayOver(overlay, compared, modified);
            LayOver(prms.sheetDoc, compared, modified);
            prms.drawingsCompareForm.Original = original;
            prms.drawingsCompareForm.Modified = modified;
            prms.drawingsCompareForm.Overlay = overlay;
            return true;
        }

        /// <summary>
        /// Wraps the loaded drawing as the main drawing of doc and places it.
        /// </summary>
        static void Place(vdDocument doc, double scaleX, double scaleY, double rotationDeg, gPoint insertionPoint, gPoint blockOrigin)
        {
            if (doc.ActiveLayOut != doc.Model) doc.ActiveLayOut = doc.Model;
            vdDocumentExt.DocToInsert(doc, "Drawing").Block.SetXProp(vdDocumentExt.XRefIsMainProp, 1);
            vdDocumentExt.AdjustDrawing(doc, scaleX, scaleY, rotationDeg, insertionPoint, blockOrigin, false);
        }

        /// <summary>
        /// Colours the figures of both main drawings. A figure of the original is unchanged when a
        /// figure of the modified of the same kind has its points (either way round) within a
        /// tolerance: the larger side of the original times 10 to the power -sensitivity, so 0
        /// matches any figure of the kind and 9 asks for nearly the same point.
        /// </summary>
        static void CompareFigures(vdDocument original, vdDocument modified, int sensitivity)
        {
            vdInsert a = vdDocumentExt.MainDrawing(original), b = vdDocumentExt.MainDrawing(modified);
            Box box = a.BoundingBox;
            double tol = Math.Max(box.Width, box.Height) * Math.Pow(10, -sensitivity);
            List<vdFigure> left = b.Block.Entities.Where(f => !f.Deleted).ToList();
            foreach (vdFigure fig in a.Block.Entities.Where(f => !f.Deleted))
            {
                gPoint[] pts = Points(a, fig);
                vdFigure same = left.FirstOrDefault(f => f.GetType() == fig.GetType() && Match(pts, Points(b, f), tol));
                fig.PenColor = new vdColor(same == null ? Removed : Unchanged);
                if (same == null) continue;
                same.PenColor = new vdColor(Unchanged);
                left.Remove(same);
            }
            foreach (vdFigure fig in left) fig.PenColor = new vdColor(Added);
        }

        static bool Match(gPoint[] x, gPoint[] y, double tol)
        {
            int n = x.Length;
            return n == y.Length && (Enumerable.Range(0, n).All(i => x[i].Distance2D(y[i]) <= tol)
                || Enumerable.Range(0, n).All(i => x[i].Distance2D(y[n - 1 - i]) <= tol));
        }

        /// <summary>
        /// The figure's points in world coordinates: the ends of a line, the vertexes of a
        /// polyline, the corners of the box of any other figure.
        /// </summary>
        static gPoint[] Points(vdInsert ins, vdFigure fig)
        {
            vdLine line = fig as vdLine;
            vdPolyline pline = fig as vdPolyline;
            IEnumerable<gPoint> pts = line != null ? new[] { line.StartPoint, line.EndPoint }
                : pline != null ? pline.VertexList.Cast<gPoint>() : new[] { fig.BoundingBox.Min, fig.BoundingBox.Max };
            gPoint o = ins.Block.Origin;
            double c = Math.Cos(ins.Rotation), s = Math.Sin(ins.Rotation);
            return pts.Select(pt =>
            {
                double x = (pt.x - o.x) * ins.Xscale, y = (pt.y - o.y) * ins.Yscale;
                return new gPoint(x * c - y * s + ins.InsertionPoint.x, x * s + y * c + ins.InsertionPoint.y, pt.z);
            }).ToArray();
        }

        /// <summary>
        /// Scales both pictures to height pixels (the other one to the size of the first) and
        /// compares them pixel by pixel: a pixel whose colour differs by more than sensitivity in
        /// a channel turns red where the original is darker (removed), green where the other is
        /// (added); a dark pixel alike in both turns gray. The result becomes the picture of image.
        /// </summary>
        static void CompareImages(vdImage image, vdImage other, int height, int sensitivity)
        {
            using (Bitmap a = Scaled(image.ImageDefinition.FileName, height, 0))
            using (Bitmap b = Scaled(other.ImageDefinition.FileName, height, a.Width))
            {
                for (int y = 0; y < a.Height; y++)
                    for (int x = 0; x < a.Width; x++)
                    {
                        Color ca = a.GetPixel(x, y), cb = b.GetPixel(x, y);
                        if (Math.Max(Math.Abs(ca.R - cb.R), Math.Max(Math.Abs(ca.G - cb.G), Math.Abs(ca.B - cb.B))) > sensitivity)
                            a.SetPixel(x, y, ca.GetBrightness() < cb.GetBrightness() ? Removed : Added);
                        else if (ca.GetBrightness() < 0.5) a.SetPixel(x, y, Unchanged);
                    }
                string file = Path.Combine(Path.GetTempPath(), "renleVio." + Guid.NewGuid().ToString("N") + ".png");
                a.Save(file, ImageFormat.Png);
                image.ImageDefinition = new vdImageDef { FileName = file, Width = a.Width, Height = a.Height };
            }
        }

        static Bitmap Scaled(string file, int height, int width)
        {
            using (Image img = Image.FromFile(file))
                return new Bitmap(img, width > 0 ? width : Math.Max(1, img.Width * height / img.Height), height);
        }

        /// <summary>
        /// Lays the compared drawing and the added figures of the modified one over doc, each as
        /// an insert placed as its main drawing.
        /// </summary>
        static void LayOver(vdDocument doc, vdDocument compared, vdDocument modified)
        {
            doc.FreezeModifyEvents.Push(true);
            try
            {
                CopyDrawing(compared, doc, "Compared", null);
                CopyDrawing(modified, doc, "Added", Added);
            }
            finally { doc.FreezeModifyEvents.Pop(); }
        }

        /// <summary>
        /// A copy of the main drawing of source (only its figures of colour only, when given) as a
        /// block of doc, placed as in source, on layer 0.
        /// </summary>
        static void CopyDrawing(vdDocument source, vdDocument doc, string blockName, Color? only)
        {
            vdDocument copy = new vdDocument();
            vdDocumentExt.DuplicateDocument(source, copy);
            vdInsert from = vdDocumentExt.MainDrawing(copy);
            vdBlock blk = doc.Blocks.Add(blockName);
            blk.Origin = new gPoint(from.Block.Origin);
            foreach (vdFigure fig in from.Block.Entities)
                if (!fig.Deleted && (only == null || fig.PenColor.SystemColor.ToArgb() == only.Value.ToArgb()))
                {
                    fig.Layer = vdDocumentExt.Layer0(doc);
                    fig.SetUnRegisterDocument(doc);
                    blk.Entities.AddItem(fig);
                }
            blk.Update();
            vdInsert ins = new vdInsert(doc);
            ins.setDocumentDefaults();
            ins.Layer = vdDocumentExt.Layer0(doc);
            ins.Block = blk;
            ins.InsertionPoint = new gPoint(from.InsertionPoint);
            ins.Xscale = from.Xscale;
            ins.Yscale = from.Yscale;
            ins.Rotation = from.Rotation;
            // The store leaves it out of the sheet (ProjectDrawingsManagement.DocToDB).
            ins.SetXProp(vdDocumentExt.OverlayProp, 1);
            doc.Model.Entities.AddItem(ins);
        }
    }
}
