/*
 * Tests the drawing comparison on a test project: the compare button with its overlay and the
 * layers it restores, the parameters form with its sensitivity, scale and PDF page choices, the
 * calibration dialog, and the comparer's results for vector drawings, PDF pages and pictures.
 * Dialogs are answered through TestProject.Answer, with callbacks that fill or click controls
 * found by name. Steps that close a modal dialog go through BeginInvoke, so they run once that
 * dialog's own message loop is going. Results are read by pen colour: DrawingsComparer's
 * Unchanged, Removed and Added colours mark the figures in the overlay's blocks, and Figures
 * collects them. The PDFs used are the project's Plan.pdf and a two-page file written here with an
 * object stream and a cross-reference stream.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using bririzoDrawings;
using bririzoLib;
using bririzoMediatorLib;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using Xunit;

namespace renleVio.Tests
{
    public class CompareTests
    {
        [Fact]
        public void CompareWithTheSecondVersionShowsTheMovedLineAndUpRestoresTheLayers()
        {
            using (var t = new TestProject())
            {
                t.Open("Walls");
                DocCtrl doc = t.Doc("Walls");
                // The Partition layer is set through HSLayer before the compare, so the end of the
                // test can show that this state comes back after the compare ends.
                doc.HSLayer(doc.vdDoc.Layers.FindName("Partition"), true);
                CompareWithPlan2(t, doc);
                // While the compare is on, the sheet itself holds an extra block named Added,
                // which must be gone again once the compare ends.
                Assert.NotNull(doc.vdDoc.Blocks.FindName("Added"));

                IDrawingsCompareFrm form = null;
                TestProject.Answer(DialogResult.OK, () => doc.bbiBinoculars__ShowDrawingsComparison.PerformClick(), f => form = f as IDrawingsCompareFrm);
                Assert.NotNull(form);
                // Plan2 moves one line: the line at x 4 shows as removed and the one at x 6 as
                // added, and the other 4 figures are unchanged. Single also proves that each of
                // these colours marks exactly one line.
                var removed = Figures(form.Overlay, DrawingsComparer.Removed).Cast<vdLine>().Single();
                var added = Figures(form.Overlay, DrawingsComparer.Added).Cast<vdLine>().Single();
                Assert.Equal(new[] { 4d, 6d }, new[] { removed.StartPoint.x, added.StartPoint.x });
                Assert.Equal(4, Figures(form.Overlay, DrawingsComparer.Unchanged).Length);
                // The original and modified documents of the form carry only their own side of the
                // change: the removed line in one, the added line in the other.
                Assert.Single(Figures(form.Original, DrawingsComparer.Removed));
                Assert.Single(Figures(form.Modified, DrawingsComparer.Added));

                // A second click lifts the compare button. That drops the Added block and brings
                // back the layer states from before the compare: Partition frozen and North wall
                // not.
                doc.bbiCompare.PerformClick();
                Assert.False(doc.bbiCompare.Down);
                Assert.Null(doc.vdDoc.Blocks.FindName("Added"));
                Assert.True(doc.vdDoc.Layers.FindName("Partition").Frozen);
                Assert.False(doc.vdDoc.Layers.FindName("North wall").Frozen);
            }
        }

        static void CompareWithPlan2(TestProject t, DocCtrl doc)
        {
            string plan2 = Path.Combine(t.Proj.ProjFolder, "Plan2.xml");
            // The callback acts only on the drawing selection form and points it at Plan2.xml. Any
            // other dialog is answered OK and nothing more.
            TestProject.Answer(DialogResult.OK, () => doc.bbiCompare.PerformClick(), f =>
            {
                var select = f as SelectDrawingToCompareFrm;
                if (select != null) select.DrawingComparisonParameters.DrawingPath = plan2;
            });
            // A down compare button is the sign that the compare started. The tests that follow
            // rely on this state.
            Assert.True(doc.bbiCompare.Down);
        }

        [Fact]
        public void ClosingWhileComparingStoresTheSheetWithoutTheOverlay()
        {
            using (var t = new TestProject())
            {
                t.Open("Walls");
                DocCtrl doc = t.Doc("Walls");
                // The figure count is taken before the compare, so the stored sheet can be checked
                // against the drawing without the overlay.
                int figures = doc.vdDoc.Model.Entities.Count;
                CompareWithPlan2(t, doc);
                t.MainFrm.Close();
                var stored = new vdDocument();
                // The sheet is read back from the project file, not from memory, so this shows
                // what closing the main form wrote while the compare was still on.
                new ProjectDomain(t.FileName).ProjectDrawingsManagement.SheetFromDB(stored, t.SheetGID("Walls"), false, false);
                Assert.Equal(figures, stored.Model.Entities.Count);
                Assert.Null(stored.Blocks.FindName("Added"));
            }
        }

        static VectorDraw.Professional.vdPrimaries.vdFigure[] Figures(vdDocument doc, Color color)
        {
            // Only figures inside blocks are searched, not the model, and colours are matched by
            // ARGB value. So the result is the comparer's colour marks in the overlay's blocks.
            return doc.Blocks.SelectMany(b => b.Entities).Where(f => f.PenColor.SystemColor.ToArgb() == color.ToArgb()).ToArray();
        }

        [Fact]
        public void SetScaleSplitsTheLengthAlongTheLine()
        {
            var p = new DrawingsComparisonParams();
            // The points lie 5 apart (a 3-4-5 triangle), and the asserted 2 on both axes equals 10
            // / 5.
            p.SetScale(10, new gPoint(0, 0), new gPoint(3, 4));
            Assert.Equal(new[] { 2d, 2d }, new[] { p.ScaleX, p.ScaleY });
            // A horizontal line has no Y part: Y takes the X scale.
            p.SetScale(5, new gPoint(0, 0), new gPoint(10, 0));
            Assert.Equal(new[] { 0.5, 0.5 }, new[] { p.ScaleX, p.ScaleY });
            // A length of 0 gives 0 on both axes, with no division error.
            p.SetScale(0, new gPoint(0, 0), new gPoint(3, 4));
            Assert.Equal(new[] { 0d, 0d }, new[] { p.ScaleX, p.ScaleY });
        }

        [Fact]
        public void SensitivityOfEachModeIsKeptAndRestored()
        {
            using (var t = new TestProject())
            {
                t.Open("Walls");
                var form = new SelectDrawingToCompareFrm(Guid.Empty, t.Proj, t.Doc("Walls").vdDoc, "Plan.xml");
                var slider = (TrackBar)form.Controls.Find("tbcSensitivity", true)[0];
                var images = (CheckBox)form.Controls.Find("ceImageComparison", true)[0];
                // A vector drawing (Plan.xml) starts in vector mode, with the image check box
                // clear.
                Assert.False(images.Checked);
                // Under Mono a check box tells of a click (CheckState) only once shown.
                form.Show();
                slider.Value = 10;
                images.CheckState = CheckState.Checked;
                // Switching to images keeps the slider's 10 as vector sensitivity 9. The slider
                // then shows 8 for the image mode.
                Assert.Equal(9, form.DrawingComparisonParameters.VectorComparisonSensitivity);
                Assert.Equal(8, slider.Value);
                slider.Value = 10;
                images.CheckState = CheckState.Unchecked;
                // The image value would be 0 at the slider's maximum: it is kept at 1.
                Assert.Equal(1, form.DrawingComparisonParameters.ImageComparisonSensitivity);
                // Back in vector mode, the slider shows the 10 left there earlier.
                Assert.Equal(10, slider.Value);
                images.CheckState = CheckState.Checked;
                // Checking images again shows 10, the slider position for the image value 1 kept
                // above.
                Assert.Equal(10, slider.Value);
                form.Close();

                // A picture or a PDF is compared as an image only.
                var pdf = new SelectDrawingToCompareFrm(Guid.Empty, t.Proj, t.Doc("Walls").vdDoc, "Plan.pdf");
                var pdfImages = (CheckBox)pdf.Controls.Find("ceImageComparison", true)[0];
                Assert.True(pdfImages.Checked);
                // For a PDF the image check box is both checked and disabled, so the user cannot
                // switch to vector comparison.
                Assert.False(pdfImages.Enabled);

                // The same form reused for a vector drawing lets the user choose, and for a PDF again forces images.
                Action<string> reuse = name => TestProject.Answer(DialogResult.Cancel,
                    () => SelectDrawingToCompareFrm.SelectDrawingToCompare(t.Proj, t.Doc("Walls").vdDoc, ref pdf, name, 768));
                reuse("Plan.xml");
                Assert.True(pdfImages.Enabled);
                // The box is cleared by hand to prove that the next call, for a PDF, checks it
                // again and does not just keep it.
                pdfImages.Checked = false;
                reuse("Plan.pdf");
                Assert.True(pdfImages.Checked);
                Assert.False(pdfImages.Enabled);
            }
        }

        [Fact]
        public void ACancelledPdfPageKeepsTheEarlierDrawingAndCalibration()
        {
            using (var t = new TestProject())
            {
                t.Open("Walls");
                string pdf = Path.Combine(t.Proj.ProjFolder, "Two.pdf");
                WriteTwoPagePdf(pdf);
                var form = new SelectDrawingToCompareFrm(Guid.Empty, t.Proj, t.Doc("Walls").vdDoc, "Plan.pdf");
                form.Show();
                var p = form.DrawingComparisonParameters;
                p.DrawingPath = pdf;
                // Scale 2 (10 over a 5 long line) and origin x 2 are set before the file choice,
                // so the test can show they survive the cancelled page dialog.
                p.SetScale(10, new gPoint(0, 0), new gPoint(3, 4));
                p.OriginX = 2;
                // The file is picked, then the page dialog is cancelled.
                TestProject.Answer(DialogResult.None, () => ((Button)form.Controls.Find("sbSelectFromFolder", true)[0]).PerformClick(), f =>
                {
                    // Cancelling the page dialog is posted with BeginInvoke, so it runs inside
                    // that dialog's modal loop and does not set the result before the dialog is
                    // shown.
                    if (f is SelectPDFPageFrm) f.BeginInvoke((MethodInvoker)(() => f.DialogResult = DialogResult.Cancel));
                    else
                    {
                        // The file dialog is the form whose combo box is still empty. It gets the
                        // path typed in, and its accept button is clicked once its loop runs.
                        f.Controls.OfType<ComboBox>().First(c => c.Text == "").Text = pdf;
                        f.BeginInvoke((MethodInvoker)((IButtonControl)f.AcceptButton).PerformClick);
                    }
                });
                // The parameters are read again from the form, because the form may hold a new
                // object after the dialogs. The path, page 1, scale 2 and origin 2 must all be as
                // they were before.
                p = form.DrawingComparisonParameters;
                Assert.Equal(new object[] { pdf, 1, 2d, 2d }, new object[] { p.DrawingPath, p.PageNo, p.ScaleX, p.OriginX });
                form.Close();
            }
        }

        [Fact]
        public void OrthoGoesOnAtTheFirstClickAndOffKeepsTheOsnaps()
        {
            using (var t = new TestProject())
            {
                var p = new DrawingsComparisonParams { DrawingPath = Path.Combine(t.Proj.ProjFolder, "Plan.xml"), PageNo = 1 };
                var states = new List<string>();
                // The calibration form opens for picking an origin. The callback clicks Ortho
                // twice on it and records ortho and osnap mode after each click.
                TestProject.Answer(DialogResult.Cancel, () => new CalibrateDrawingForCompareFrm(t.Proj, p).PerformOp(DrawingOps.doGetOrigin), f =>
                {
                    var doc = ((vdControls.vdFramedControl)f.Controls.Find("vdfcOp", true)[0]).BaseControl.ActiveDocument;
                    var ortho = ((ToolStrip)f.Controls.Find("Tools", true)[0]).Items.Cast<ToolStripItem>().Single(i => i.Text == "Ortho");
                    for (int i = 0; i < 2; i++) { ortho.PerformClick(); states.Add(doc.OrthoMode + " " + doc.osnapMode); }
                });
                string osnaps = " " + vdDocumentExt.DefaultOsnapMode;
                // The first click turns ortho on and the second turns it off, and the osnap mode
                // stays the default both times.
                Assert.Equal(new[] { "True" + osnaps, "False" + osnaps }, states);
            }
        }

        static DevExpress.XtraBars.BarSubItem ShownScaleList(SelectDrawingToCompareFrm form)
        {
            form.Show();
            // DoEvents lets the shown form handle its pending messages before the drop-down menu
            // items are looked up by name.
            Application.DoEvents();
            var calibrate = ((DevExpress.XtraEditors.DropDownButton)form.Controls.Find("ddbCalibrate", true)[0]).DropDownControl;
            return (DevExpress.XtraBars.BarSubItem)calibrate.ItemLinks.Single(l => l.Item.Name == "bbiSetScale").Item;
        }

        [Fact]
        public void ANamedScalePlacesTheOtherDrawing()
        {
            using (var t = new TestProject())
            {
                t.Open("Walls");
                vdDocument sheet = t.Doc("Walls").vdDoc;
                var form = new SelectDrawingToCompareFrm(Guid.Empty, t.Proj, sheet, "Plan.xml");
                var p = form.DrawingComparisonParameters;
                p.DrawingPath = Path.Combine(t.Proj.ProjFolder, "Plan.xml");
                // Picking the named scale 1:5 from the list sets the parameters. The overlay built
                // from them then places the other drawing with an X scale of 5.
                ShownScaleList(form).ItemLinks.Single(l => l.Item.Caption == "1:5").Item.PerformClick();
                form.Close();
                Assert.Equal(5, vdDocumentExt.MainDrawing(Overlay(t, sheet, p).Modified).Xscale);
            }
        }

        [Fact]
        public void CalibrationLeftWithoutUpdateKeepsTheEarlierScaleAndPoints()
        {
            using (var t = new TestProject())
            {
                t.Open("Walls");
                var form = new SelectDrawingToCompareFrm(Guid.Empty, t.Proj, t.Doc("Walls").vdDoc, "Plan.xml");
                var p = form.DrawingComparisonParameters;
                p.DrawingPath = Path.Combine(t.Proj.ProjFolder, "Plan2.xml");
                // The earlier calibration (length 10 over (0,0)-(3,4), so scale 2) is what must
                // remain after leaving without update.
                p.SetScale(10, new gPoint(0, 0), new gPoint(3, 4));
                var setScale = ShownScaleList(form);
                // step tracks the callback's progress: 0 before the points are sent, 1 while
                // waiting for the new scale, 2 after Exit is posted.
                int step = 0;
                double pickedScale = 0;
                // The points and the length are given, then the dialog is left by Exit.
                TestProject.Answer(DialogResult.None, () => setScale.ItemLinks[0].Item.PerformClick(), f =>
                {
                    if (f is ScaleFrm)
                    {
                        ((NumericUpDown)f.Controls.Find("seScaleLength", true)[0]).Value = 5;
                        f.BeginInvoke((MethodInvoker)(() => f.DialogResult = DialogResult.OK));
                    }
                    else if (step == 0)
                    {
                        var op = ((vdControls.vdFramedControl)f.Controls.Find("vdfcOp", true)[0]).BaseControl.ActiveDocument;
                        op.SendCommandActionString("0,0");
                        // The two points (0,0) and (6,8) lie 10 apart.
                        op.SendCommandActionString("6,8");
                        step = 1;
                    }
                    else if (step == 1 && p.ScaleX != 2)
                    {
                        pickedScale = p.ScaleX;
                        var exit = ((ToolStrip)f.Controls.Find("Tools", true)[0]).Items.Cast<ToolStripItem>().Single(i => i.Text == "Exit");
                        f.BeginInvoke((MethodInvoker)exit.PerformClick);
                        step = 2;
                    }
                });
                Assert.Equal(2, step);
                Assert.Equal(0.5, pickedScale);
                // After Exit without update, the length 10, scale 2 and end point (3,4) from
                // before the calibration are back, although 0.5 was picked along the way.
                Assert.Equal(new[] { 10d, 2d, 2d, 3d, 4d }, new[] { p.ScaleLength, p.ScaleX, p.ScaleY, p.EndPt.x, p.EndPt.y });
                form.Close();
            }
        }

        [Fact]
        public void APdfPageLoadsAsOneImage()
        {
            using (var t = new TestProject())
            {
                var doc = new vdDocument();
                t.Proj.ProjectDrawingsManagement.LoadDoc(doc, Guid.Empty, Path.Combine(t.Proj.ProjFolder, "Plan.pdf"), 1);
                var image = (vdImage)doc.Model.Entities.Cast<VectorDraw.Professional.vdPrimaries.vdFigure>().Single();
                // Page 1 of Plan.pdf becomes a single image figure of 560 by 400 pixels.
                Assert.Equal(new[] { 560, 400 }, new[] { image.ImageDefinition.Width, image.ImageDefinition.Height });
                using (var bmp = new Bitmap(image.ImageDefinition.FileName))
                {
                    // The partition at x 120 points, twice as large; white around.
                    Assert.True(bmp.GetPixel(240, 200).GetBrightness() < 0.5);
                    Assert.True(bmp.GetPixel(10, 10).GetBrightness() > 0.9);
                }
            }
        }

        [Fact]
        public void APdfOfTwoPagesInObjectStreamsAsksForThePage()
        {
            using (var t = new TestProject())
            {
                string pdf = Path.Combine(t.Proj.ProjFolder, "Two.pdf");
                WriteTwoPagePdf(pdf);
                int page = 0;
                Assert.Single(TestProject.Answer(DialogResult.OK, () => page = SelectPDFPageFrm.GetPDFPage(pdf),
                    f => ((NumericUpDown)f.Controls.Find("sePage", true)[0]).Value = 2));
                Assert.Equal(2, page);
            }
        }

        /// <summary>
        /// Two pages whose objects lie in a compressed object stream, found through a
        /// cross-reference stream, as most PDF writers make them.
        /// </summary>
        static void WriteTwoPagePdf(string file)
        {
            string[] objs = { "<</Type/Catalog/Pages 2 0 R>>", "<</Type/Pages/Kids[3 0 R 4 0 R]/Count 2>>",
                "<</Type/Page/Parent 2 0 R/MediaBox[0 0 200 100]>>", "<</Type/Page/Parent 2 0 R/MediaBox[0 0 200 100]>>" };
            string header = "", body = "";
            // The object stream starts with pairs of object number and offset within the bodies.
            // For example, the first two pairs are "1 0 2 30", because the catalog text is 29
            // characters long and a space follows it. /First below is the header's length.
            for (int i = 0; i < objs.Length; i++) { header += (i + 1) + " " + body.Length + " "; body += objs[i] + " "; }
            // PDF's FlateDecode filter expects zlib data, so the packed stream goes through Zlib.
            byte[] packed = Zlib(Encoding.ASCII.GetBytes(header + body));
            var pdf = new MemoryStream();
            Action<string> put = s => { byte[] b = Encoding.ASCII.GetBytes(s); pdf.Write(b, 0, b.Length); };
            put("%PDF-1.5\n");
            long objStm = pdf.Length;
            // Object 5 is the compressed object stream holding objects 1 to 4. Its offset is taken
            // before writing, for the cross-reference entry.
            put($"5 0 obj\n<</Type/ObjStm/N 4/First {header.Length}/Filter/FlateDecode/Length {packed.Length}>>\nstream\n");
            pdf.Write(packed, 0, packed.Length);
            put("\nendstream\nendobj\n");
            long xref = pdf.Length;
            // Entries of 1, 2 and 1 bytes: object 0 free, objects 1 to 4 in stream 5, objects 5 and 6 at their offsets.
            var x = new List<byte> { 0, 0, 0, 0 };
            for (int i = 0; i < 4; i++) x.AddRange(new byte[] { 2, 0, 5, (byte)i });
            // Offsets are stored in two bytes, high byte first, which holds only while the file
            // stays under 65536 bytes. The third byte is the generation, 0.
            foreach (long off in new[] { objStm, xref }) x.AddRange(new byte[] { 1, (byte)(off >> 8), (byte)off, 0 });
            // Size 7 covers objects 0 to 6, and W[1 2 1] gives the byte widths of each entry's
            // three fields, as used above.
            put($"6 0 obj\n<</Type/XRef/Size 7/W[1 2 1]/Root 1 0 R/Length {x.Count}>>\nstream\n");
            pdf.Write(x.ToArray(), 0, x.Count);
            // startxref points at object 6, the cross-reference stream, which a reader then
            // follows to find the pages.
            put($"\nendstream\nendobj\nstartxref\n{xref}\n%%EOF\n");
            File.WriteAllBytes(file, pdf.ToArray());
        }

        static byte[] Zlib(byte[] data)
        {
            var ms = new MemoryStream();
            // DeflateStream writes raw deflate data, so the zlib header goes first. leaveOpen true
            // keeps the memory stream usable after the deflater is disposed, which also flushes
            // its last block.
            ms.Write(new byte[] { 0x78, 0x9C }, 0, 2);
            using (var d = new DeflateStream(ms, CompressionMode.Compress, true)) d.Write(data, 0, data.Length);
            uint a = 1, b = 0;
            // This is the Adler-32 sum of the uncompressed bytes (modulus 65521). It is appended
            // high byte first, as zlib requires.
            foreach (byte c in data) { a = (a + c) % 65521; b = (b + a) % 65521; }
            ms.Write(new[] { (byte)(b >> 8), (byte)b, (byte)(a >> 8), (byte)a }, 0, 4);
            return ms.ToArray();
        }

        [Fact]
        public void AnUnreadableFileMakesSetOverlayReturnFalse()
        {
            using (var t = new TestProject())
            {
                t.Open("Walls");
                DocCtrl doc = t.Doc("Walls");
                object res = null;
                var prms = new SetOverlayPrms
                {
                    sheetDoc = doc.vdDoc,
                    docGID = new Guid(vdDocumentExt.DrawingGID(doc.vdDoc)),
                    parameters = new DrawingsComparisonParams { DrawingPath = Path.Combine(t.Proj.ProjFolder, "Missing.xml"), PageNo = 1 },
                    drawingsCompareForm = new DrawingsCompareFrm(Guid.Empty),
                    hostForm = doc
                };
                // Single checks that exactly one dialog is answered for the file that does not
                // exist.
                Assert.Single(TestProject.Answer(DialogResult.OK, () => res = t.Proj.MdtrExec(ProjMdtrActions.SetOverlay, prms, false)));
                Assert.Equal(false, res);
                // When SetOverlay fails, no overlay document is left on the compare form.
                Assert.Null(prms.drawingsCompareForm.Overlay);
            }
        }

        static IDrawingsCompareFrm Overlay(TestProject t, vdDocument sheet, DrawingsComparisonParams p)
        {
            var prms = new SetOverlayPrms { sheetDoc = sheet, docGID = new Guid(vdDocumentExt.DrawingGID(sheet)), parameters = p, drawingsCompareForm = new DrawingsCompareFrm(Guid.Empty) };
            // No host form is given here, and SetOverlay must succeed. The form is returned for
            // its Overlay, Original and Modified documents.
            Assert.True(DrawingsComparer.SetOverlay(t.Proj, prms));
            return prms.drawingsCompareForm;
        }

        [Fact]
        public void ItsOwnDrawingPlacedAsOnTheSheetIsUnchanged()
        {
            using (var t = new TestProject())
            {
                t.Open("Walls");
                vdDocument sheet = t.Doc("Walls").vdDoc;
                // The sheet's drawing is placed at scale 2 by 3 and offset (10,20), and the
                // comparison parameters below repeat that placement.
                vdDocumentExt.AdjustDrawing(sheet, 2, 3, 0, new gPoint(10, 20), new gPoint(0, 0), false);
                // The drawing's origin (1,1) shows at (12,23); the other file, scaled alike, has it at (2,3).
                var p = new DrawingsComparisonParams { DrawingPath = Path.Combine(t.Proj.ProjFolder, "Plan.xml"), PageNo = 1, ScaleX = 2, ScaleY = 3, OriginX = 2, OriginY = 3 };
                p.DrawingProps.OriginX = p.DrawingProps.OriginY = 1;
                vdDocument o = Overlay(t, sheet, p).Overlay;
                Func<Color, int> n = c => Figures(o, c).Length;
                // With the same drawing placed the same way, all 5 figures match: none are removed
                // and none are added.
                Assert.Equal(new[] { 5, 0, 0 }, new[] { n(DrawingsComparer.Unchanged), n(DrawingsComparer.Removed), n(DrawingsComparer.Added) });
            }
        }

        [Fact]
        public void ImagesDifferOnlyAtTheSpot()
        {
            using (var t = new TestProject())
            {
                string folder = t.Proj.ProjFolder;
                for (int i = 0; i < 2; i++)
                    using (var bmp = new Bitmap(40, 30))
                    using (var g = Graphics.FromImage(bmp))
                    {
                        g.Clear(Color.White);
                        g.FillRectangle(Brushes.Black, 0, 0, 40, 3);
                        // The two pictures share a black bar along the top 3 rows. Only the second
                        // has a 4 by 4 black square at (20,10).
                        if (i == 1) g.FillRectangle(Brushes.Black, 20, 10, 4, 4);
                        bmp.Save(Path.Combine(folder, i + ".png"));
                    }
                // The sheet is built from its drawing, now the first picture.
                t.Proj.ProjData.Tables["Drawings"].Rows[0]["DRNGOriginalPath"] = "0.png";
                var sheet = new vdDocument();
                t.Proj.ProjectDrawingsManagement.SheetFromDB(sheet, t.SheetGID("Walls"), true);
                // An image fixed height of 60 doubles the 30 pixel high pictures, so the result is
                // 80 by 60.
                var p = new DrawingsComparisonParams { DrawingPath = Path.Combine(folder, "1.png"), CompareImages = true, ImageFixedHeight = 60 };
                var image = Overlay(t, sheet, p).Overlay.Blocks.FindName("Compared").Entities.OfType<vdImage>().Single();
                using (var bmp = new Bitmap(image.ImageDefinition.FileName))
                {
                    Assert.Equal(new[] { 80, 60 }, new[] { bmp.Width, bmp.Height });
                    // Pixel (10,2) maps to (5,1) in the pictures, inside the shared bar, so it is
                    // marked unchanged.
                    Assert.Equal(DrawingsComparer.Unchanged.ToArgb(), bmp.GetPixel(10, 2).ToArgb());
                    // Pixel (44,24) maps to (22,12), inside the square found only in the second
                    // picture, so it is marked added.
                    Assert.Equal(DrawingsComparer.Added.ToArgb(), bmp.GetPixel(44, 24).ToArgb());
                    for (int y = 0; y < 60; y++)
                        for (int x = 0; x < 80; x++)
                            // Only red and green pixels have R and G apart.
                            if (bmp.GetPixel(x, y).R != bmp.GetPixel(x, y).G) Assert.True(x >= 38 && x < 50 && y >= 18 && y < 30);
                }
            }
        }
    }
}
