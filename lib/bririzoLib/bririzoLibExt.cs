using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using VectorDraw.Professional.ActionUtilities;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace bririzoLib
{
    /// <summary>
    /// General helpers of the drawing modules: files, printing.
    /// </summary>
    public static class bririzoLibExt
    {
        /// <summary>
        /// Sets a layer shown (hide false) or hidden.
        /// </summary>
        public delegate void LayerVisibilitySet(vdLayer lr, bool hide);

        static readonly string[] s_ImageExtensions = { ".bmp", ".jpg", ".jpeg", ".png", ".gif", ".tif", ".tiff" };

        /// <summary>
        /// The kind of a drawing file by its extension: image, PDF or (anything else) vector.
        /// </summary>
        public static DrawingFilesTypes GetFileType(string fileName)
        {
            string ext = Path.GetExtension(fileName ?? "").ToLowerInvariant();
            if (ext == ".pdf") return DrawingFilesTypes.flPDF;
            if (Array.IndexOf(s_ImageExtensions, ext) >= 0) return DrawingFilesTypes.flImage;
            return DrawingFilesTypes.flVector;
        }

        public static bool FileIsPDF(string fileName)
        {
            return GetFileType(fileName) == DrawingFilesTypes.flPDF;
        }

        /// <summary>
        /// Asks the user for a drawing file: to open (forOpen) or to save as, starting from
        /// fileName. "" when the user cancels. With overwritePrompt an existing file to save over
        /// is confirmed first.
        /// </summary>
        public static string GetDocName(this string fileName, bool forOpen, IWin32Window owner, bool overwritePrompt)
        {
            using (FileDialog dlg = forOpen ? (FileDialog)new OpenFileDialog() : new SaveFileDialog() { OverwritePrompt = overwritePrompt })
            {
                dlg.Filter = "Drawings (*.xml;*.pdf;*.bmp;*.jpg;*.jpeg;*.png;*.gif;*.tif;*.tiff)|*.xml;*.pdf;*.bmp;*.jpg;*.jpeg;*.png;*.gif;*.tif;*.tiff|All files (*.*)|*.*";
                dlg.FileName = Path.GetFileName(fileName ?? "");
                if (!forOpen && Path.GetExtension(dlg.FileName) == "") dlg.DefaultExt = "xml";
                return dlg.ShowDialog(owner) == DialogResult.OK ? dlg.FileName : "";
            }
        }

        /// <summary>
        /// Prints the documents, one after the other, on the printer.
        /// </summary>
        public static void DoPrint(List<vdDocument> docs)
        {
            foreach (vdDocument doc in docs)
                if (doc != null) vdCommandAction.PrintEx(doc);
        }
    }
}
