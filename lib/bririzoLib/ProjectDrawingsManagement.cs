using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using bririzoDrawings;
using Docnet.Core;
using Docnet.Core.Converters;
using Docnet.Core.Models;
using Docnet.Core.Readers;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace bririzoLib
{
    /// <summary>
    /// Loads and stores the sheets and drawings of a project. A sheet's document is the text in
    /// its Sheets.SheetDoc; a sheet never saved is built from its drawing (the drawing file, path
    /// relative to the project folder, wrapped as the block of the main insert).
    /// </summary>
    public class ProjectDrawingsManagement
    {
        readonly IProjectDomainExt m_Proj;

        public ProjectDrawingsManagement(IProjectDomainExt proj)
        {
            m_Proj = proj;
            m_Drawings = new ProjectDrawings();
        }

        /// <summary>
        /// The drawings' document settings.
        /// </summary>
        public ProjectDrawings m_Drawings;

        DataTable Drawings { get { return m_Proj.ProjData.Tables["Drawings"]; } }
        DataTable Measurements { get { return m_Proj.ProjData.Tables["Measurements"]; } }

        DataRow SheetRow(string sheetGID)
        {
            Guid gid;
            if (!Guid.TryParse(sheetGID, out gid)) return null;
            DataRow[] rows = m_Proj.Sheets.Select(string.Format("SheetGID = '{0}'", gid));
            return rows.Length > 0 ? rows[0] : null;
        }

        DataRow DrawingRow(Guid drawingGID)
        {
            DataRow[] rows = Drawings.Select(string.Format("DrawingGID = '{0}'", drawingGID));
            return rows.Length > 0 ? rows[0] : null;
        }

        string DrawingPath(DataRow drawingRow)
        {
            return Path.Combine(m_Proj.ProjFolder ?? "", drawingRow["DRNGOriginalPath"].ToString());
        }

        /// <summary>
        /// Loads the sheet into doc: its saved document, or (never saved, or fromDrawing) a document
        /// built from its drawing. The document loads in colour, and keeps the drawing's GID and
        /// type and the sheet's GID (vdDocumentExt.DrawingGID). With regen its figures are regenerated. Returns the
        /// sheet's row, or null when the sheet is not in the project.
        /// </summary>
        public DataRow SheetFromDB(vdDocument doc, string sheetGID, bool fromDrawing = false, bool regen = true)
        {
            DataRow row = SheetRow(sheetGID);
            if (row == null) return null;
            Guid drawingGID = new Guid(row["DrawingGID"].ToString());
            DataRow drawingRow = DrawingRow(drawingGID);

            string sheetDoc = row["SheetDoc"] == DBNull.Value ? "" : row["SheetDoc"].ToString();
            if (sheetDoc != "" && !fromDrawing)
                doc.LoadFromString(sheetDoc);
            else
            {
                if (drawingRow == null) throw new InvalidOperationException(string.Format("Drawing {0} of sheet {1} not found", drawingGID, sheetGID));
                LoadDrawingFile(doc, DrawingPath(drawingRow), 1);
                vdInsert main = vdDocumentExt.DocToInsert(doc, "Drawing");
                main.Block.SetXProp(vdDocumentExt.XRefIsMainProp, 1);
                main.Block.SetXProp(vdDocumentExt.DrawingGIDProp, drawingGID.ToString());
                doc.ActiveLayer = vdDocumentExt.Layer0(doc);
            }
            SheetFlags.RestoreColors(doc);
            doc.SetXProp(vdDocumentExt.DrawingGIDProp, drawingGID.ToString());
            doc.SetXProp(vdDocumentExt.SheetGIDProp, row["SheetGID"].ToString());
            if (drawingRow != null) doc.SetXProp(vdDocumentExt.DrawingTypeProp, Convert.ToInt32(drawingRow["DRNGType"]));
            // The main drawing takes its drawing properties' scale and rotation.
            IDrawingProperties props = vdDocumentExt.DrawingPropsOfSheet(doc, m_Proj);
            vdDocumentExt.AdjustDrawing(doc, props.ScaleX(doc), props.ScaleY(doc), props.RotationAngle, null, null, false);
            if (regen) doc.CommandAction.RegenAll();
            return row;
        }

        /// <summary>
        /// Writes doc (with its osnap mode) as the saved document of the sheet, in sheetRow or in
        /// the sheet's row of the project; the overlay of a comparison is left out.
        /// </summary>
        public void DocToDB(Guid sheetGID, vdDocument doc, DataRow sheetRow)
        {
            DataRow row = sheetRow ?? SheetRow(sheetGID.ToString());
            if (row == null) throw new InvalidOperationException(string.Format("Sheet {0} not found", sheetGID));
            if (doc.osnapMode != VectorDraw.Geometry.OsnapMode.DISABLE) doc.SetXProp(vdDocumentExt.OsnapModeProp, (int)doc.osnapMode);
            string text = doc.SaveToString();
            if (doc.Model.Entities.Any(f => f.GetXProp(vdDocumentExt.OverlayProp) != null))
            {
                vdDocument copy = new vdDocument();
                copy.LoadFromString(text);
                foreach (vdInsert ins in copy.Model.Entities.OfType<vdInsert>().Where(f => f.GetXProp(vdDocumentExt.OverlayProp) != null))
                    ins.Deleted = ins.Block.Deleted = true;
                text = copy.SaveToString();
            }
            row["SheetDoc"] = text;
        }

        /// <summary>
        /// The drawing's row (in a table of its own); with fullPath its DRNGOriginalPath is made a
        /// full path.
        /// </summary>
        public DataTable LoadDoc(Guid drawingGID, bool fullPath)
        {
            DataTable res = Drawings.Clone();
            DataRow row = DrawingRow(drawingGID);
            if (row != null)
            {
                res.ImportRow(row);
                if (fullPath) res.Rows[0]["DRNGOriginalPath"] = DrawingPath(row);
            }
            return res;
        }

        /// <summary>
        /// Loads a drawing into doc: the file at path, or the project drawing drawingGID when path
        /// is empty; pageNo is the page of a PDF file.
        /// </summary>
        public void LoadDoc(vdDocument doc, Guid drawingGID, string path, int pageNo)
        {
            if (string.IsNullOrEmpty(path))
            {
                DataRow row = DrawingRow(drawingGID);
                if (row == null) throw new InvalidOperationException(string.Format("Drawing {0} not found", drawingGID));
                path = DrawingPath(row);
            }
            LoadDrawingFile(doc, path, pageNo);
        }

        /// <summary>
        /// A drawing file into doc: stand-in documents are opened, an image becomes one image
        /// figure of its size at the origin, and so does page pageNo of a PDF file.
        /// </summary>
        static void LoadDrawingFile(vdDocument doc, string path, int pageNo)
        {
            switch (bririzoLibExt.GetFileType(path))
            {
                case DrawingFilesTypes.flVector:
                    doc.Open(path);
                    break;
                case DrawingFilesTypes.flPDF:
                    path = PdfPageToImage(path, pageNo);
                    goto case DrawingFilesTypes.flImage;
                case DrawingFilesTypes.flImage:
                    doc.LoadFromString(new vdDocument().SaveToString());
                    vdImage img = new vdImage(doc);
                    img.setDocumentDefaults();
                    using (System.Drawing.Image bmp = System.Drawing.Image.FromFile(path))
                    {
                        img.ImageDefinition.FileName = path;
                        img.ImageDefinition.Width = bmp.Width;
                        img.ImageDefinition.Height = bmp.Height;
                        img.Width = bmp.Width;
                        img.Height = bmp.Height;
                    }
                    img.InsertionPoint = new VectorDraw.Geometry.gPoint(0, 0, 0);
                    doc.Model.Entities.AddItem(img);
                    doc.FileName = path;
                    break;
            }
        }

        /// <summary>
        /// Renders page pageNo (from 1) of the PDF file at twice its size in points, on white, to
        /// a PNG file in the temp folder; returns the PNG's path.
        /// </summary>
        static string PdfPageToImage(string path, int pageNo)
        {
            string png = Path.Combine(Path.GetTempPath(), "renleVio." + Guid.NewGuid().ToString("N") + ".png");
            using (IDocReader reader = DocLib.Instance.GetDocReader(path, new PageDimensions(2d)))
            using (IPageReader page = reader.GetPageReader(pageNo - 1))
            using (Bitmap bmp = new Bitmap(page.GetPageWidth(), page.GetPageHeight(), PixelFormat.Format32bppArgb))
            {
                // Both are B-G-R-A, 4 bytes a pixel, row after row.
                byte[] bgra = page.GetImage(new NaiveTransparencyRemover(255, 255, 255));
                BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, bmp.PixelFormat);
                Marshal.Copy(bgra, 0, data.Scan0, bgra.Length);
                bmp.UnlockBits(data);
                bmp.Save(png, ImageFormat.Png);
            }
            return png;
        }

        /// <summary>
        /// Writes a sheet to a drawing file: doc, or the sheet sheetGID loaded when doc is null,
        /// without the figures of the layers named in layersToSkip (frozen measurements).
        /// </summary>
        public void ExportSheet(vdDocument doc, Guid sheetGID, string fileName, List<string> layersToSkip = null)
        {
            vdDocument exp = new vdDocument();
            if (doc != null) exp.LoadFromString(doc.SaveToString());
            else if (SheetFromDB(exp, sheetGID.ToString(), false, false) == null)
                throw new InvalidOperationException(string.Format("Sheet {0} not found", sheetGID));
            if (layersToSkip != null)
                foreach (string name in layersToSkip)
                {
                    vdLayer lr = exp.Layers.FindName(name);
                    if (lr != null) lr.Delete();
                }
            exp.ClearEraseItems();
            exp.SaveAs(fileName);
        }

        /// <summary>
        /// True when the measurement layer's measurement is one of the project's (its row is in
        /// Measurements); layers of measurements owned elsewhere are not shown.
        /// </summary>
        public bool BelongsToOwner2dOrRebars(vdLayer lr)
        {
            string gid = lr.MeasurementGID();
            if (gid == "" || Measurements == null) return false;
            Guid g;
            if (!Guid.TryParse(gid, out g)) return false;
            return Measurements.Select(string.Format("MSRMNTGID = '{0}'", g)).Length > 0;
        }
    }

    /// <summary>
    /// Document settings of the project's drawings.
    /// </summary>
    public class ProjectDrawings
    {
        /// <summary>
        /// An editable document may be changed and saved; otherwise it is read only.
        /// </summary>
        public void SetDocMode(vdDocument doc, bool editable)
        {
            doc.FileProperties.FilePermissions = editable
                ? vdFileProperties.FilePermissionsEnum.Full
                : vdFileProperties.FilePermissionsEnum.ReadOnly;
        }
    }
}
