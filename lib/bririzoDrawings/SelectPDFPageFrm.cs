/*
 * GetPDFPage counts the file's pages and shows the dialog only when there are several. The dialog
 * shows the file name and a number box from 1 to the page count. The caller gets the chosen page,
 * or 0 on cancel.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Docnet.Core;
using Docnet.Core.Models;
using ILVSLib;

namespace bririzoDrawings
{
    /// <summary>
    /// Asks which page of a PDF file to use.
    /// </summary>
    public class SelectPDFPageFrm : ilFormDialog
    {
        NumericUpDown sePage;

        public SelectPDFPageFrm(Guid operationId, string path, int pageCount)
            : base(operationId)
        {
            Name = "SelectPDFPageFrm";
            Text = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("SelectPDFPage");
            ClientSize = new Size(360, 80 + pcDialog.Height);
            Controls.Add(new Label() { Name = "lblFile", Text = Path.GetFileName(path), Location = new Point(16, 12), AutoSize = true });
            // Maximum is kept at least 1 so it never falls below Minimum when the count is 0.
            sePage = new NumericUpDown() { Name = "sePage", Location = new Point(16, 40), Width = 120, Minimum = 1, Maximum = Math.Max(1, pageCount), Value = 1 };
            Controls.Add(sePage);
            Controls.Add(new Label() { Name = "lblPages", Text = "/ " + pageCount, Location = new Point(144, 44), AutoSize = true });
        }

        /// <summary>
        /// The page number counts from 1; ProjectDrawingsManagement.PdfPageToImage subtracts 1 for
        /// the reader.
        /// </summary>
        public int PageNo { get { return (int)sePage.Value; } }

        /// <summary>
        /// The page the user picks (1 when the file has one page); 0 when cancelled.
        /// </summary>
        public static int GetPDFPage(string path)
        {
            int pages = PageCount(path);
            // Files with zero or one page return 1 without a dialog, so 0 always means cancelled.
            if (pages <= 1) return 1;
            using (SelectPDFPageFrm f = new SelectPDFPageFrm(Guid.Empty, path, pages))
                return f.ShowDialog() == DialogResult.OK ? f.PageNo : 0;
        }

        static int PageCount(string path)
        {
            using (var reader = DocLib.Instance.GetDocReader(path, new PageDimensions(1d)))
                return reader.GetPageCount();
        }
    }
}
