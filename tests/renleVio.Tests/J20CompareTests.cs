using System;
using System.Drawing;
using System.IO;
using System.Linq;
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
    public class J20CompareTests
    {
        [Fact]
        public void CompareWithTheSecondVersionShowsTheMovedLineAndUpRestoresTheLayers()
        {
            using (var t = new TestProject())
            {
                t.Open("Walls");
                DocCtrl doc = t.Doc("Walls");
                doc.HSLayer(doc.vdDoc.Layers.FindName("Partition"), true);
                string plan2 = Path.Combine(t.Proj.ProjFolder, "Plan2.xml");
                TestProject.Answer(DialogResult.OK, () => doc.bbiCompare.PerformClick(), f =>
                {
                    var select = f as SelectDrawingToCompareFrm;
                    if (select != null) select.DrawingComparisonParameters.DrawingPath = plan2;
                });
                Assert.True(doc.bbiCompare.Down);
                Assert.NotNull(doc.vdDoc.Blocks.FindName("Added"));

                IDrawingsCompareFrm form = null;
                TestProject.Answer(DialogResult.OK, () => doc.bbiBinoculars__ShowDrawingsComparison.PerformClick(), f => form = f as IDrawingsCompareFrm);
                Assert.NotNull(form);
                var removed = Figures(form.Overlay, DrawingsComparer.Removed).Cast<vdLine>().Single();
                var added = Figures(form.Overlay, DrawingsComparer.Added).Cast<vdLine>().Single();
                Assert.Equal(new[] { 4d, 6d }, new[] { removed.StartPoint.x, added.StartPoint.x });
                Assert.Equal(4, Figures(form.Overlay, DrawingsComparer.Unchanged).Length);
                Assert.Single(Figures(form.Original, DrawingsComparer.Removed));
                Assert.Single(Figures(form.Modified, DrawingsComparer.Added));

                doc.bbiCompare.PerformClick();
                Assert.False(doc.bbiCompare.Down);
                Assert.Null(doc.vdDoc.Blocks.FindName("Added"));
                Assert.True(doc.vdDoc.Layers.FindName("Partition").Frozen);
                Assert.False(doc.vdDoc.Layers.FindName("North wall").Frozen);
            }
        }

        static VectorDraw.Professional.vdPrimaries.vdFigure[] Figures(vdDocument doc, Color color)
        {
            return doc.Blocks.SelectMany(b => b.Entities).Where(f => f.PenColor.SystemColor.ToArgb() == color.ToArgb()).ToArray();
        }

        [Fact]
        public void SetScaleSplitsTheLengthAlongTheLine()
        {
            var p = new DrawingsComparisonParams();
            p.SetScale(10, new gPoint(0, 0), new gPoint(3, 4));
            Assert.Equal(new[] { 2d, 2d }, new[] { p.ScaleX, p.ScaleY });
            // A horizontal line has no Y part: Y takes the X scale.
            p.SetScale(5, new gPoint(0, 0), new gPoint(10, 0));
            Assert.Equal(new[] { 0.5, 0.5 }, new[] { p.ScaleX, p.ScaleY });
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
                Assert.False(images.Checked);
                // Under Mono a check box tells of a click (CheckState) only once shown.
                form.Show();
                slider.Value = 10;
                images.CheckState = CheckState.Checked;
                Assert.Equal(9, form.DrawingComparisonParameters.VectorComparisonSensitivity);
                Assert.Equal(8, slider.Value);
                slider.Value = 10;
                images.CheckState = CheckState.Unchecked;
                // The image value would be 0 at the slider's maximum: it is kept at 1.
                Assert.Equal(1, form.DrawingComparisonParameters.ImageComparisonSensitivity);
                Assert.Equal(10, slider.Value);
                images.CheckState = CheckState.Checked;
                Assert.Equal(10, slider.Value);
                form.Close();

                // A picture or a PDF is compared as an image only.
                var pdf = new SelectDrawingToCompareFrm(Guid.Empty, t.Proj, t.Doc("Walls").vdDoc, "Plan.pdf");
                var pdfImages = (CheckBox)pdf.Controls.Find("ceImageComparison", true)[0];
                Assert.True(pdfImages.Checked);
                Assert.False(pdfImages.Enabled);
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
                p.SetScale(10, new gPoint(0, 0), new gPoint(3, 4));
                form.Show();
                Application.DoEvents();
                var calibrate = ((DevExpress.XtraEditors.DropDownButton)form.Controls.Find("ddbCalibrate", true)[0]).DropDownControl;
                var setScale = (DevExpress.XtraBars.BarSubItem)calibrate.ItemLinks.Single(l => l.Item.Name == "bbiSetScale").Item;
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
                Assert.Single(TestProject.Answer(DialogResult.OK, () => res = t.Proj.MdtrExec(ProjMdtrActions.SetOverlay, prms, false)));
                Assert.Equal(false, res);
                Assert.Null(prms.drawingsCompareForm.Overlay);
            }
        }

        static IDrawingsCompareFrm Overlay(TestProject t, vdDocument sheet, DrawingsComparisonParams p)
        {
            var prms = new SetOverlayPrms { sheetDoc = sheet, docGID = new Guid(vdDocumentExt.DrawingGID(sheet)), parameters = p, drawingsCompareForm = new DrawingsCompareFrm(Guid.Empty) };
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
                vdDocumentExt.AdjustDrawing(sheet, 2, 3, 0, new gPoint(10, 20), new gPoint(0, 0), false);
                // The drawing's origin (1,1) shows at (12,23); the other file, scaled alike, has it at (2,3).
                var p = new DrawingsComparisonParams { DrawingPath = Path.Combine(t.Proj.ProjFolder, "Plan.xml"), PageNo = 1, ScaleX = 2, ScaleY = 3, OriginX = 2, OriginY = 3 };
                p.DrawingProps.OriginX = p.DrawingProps.OriginY = 1;
                vdDocument o = Overlay(t, sheet, p).Overlay;
                Func<Color, int> n = c => Figures(o, c).Length;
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
                        if (i == 1) g.FillRectangle(Brushes.Black, 20, 10, 4, 4);
                        bmp.Save(Path.Combine(folder, i + ".png"));
                    }
                // The sheet is built from its drawing, now the first picture.
                t.Proj.ProjData.Tables["Drawings"].Rows[0]["DRNGOriginalPath"] = "0.png";
                var sheet = new vdDocument();
                t.Proj.ProjectDrawingsManagement.SheetFromDB(sheet, t.SheetGID("Walls"), true);
                var p = new DrawingsComparisonParams { DrawingPath = Path.Combine(folder, "1.png"), CompareImages = true, ImageFixedHeight = 60 };
                var image = Overlay(t, sheet, p).Overlay.Blocks.FindName("Compared").Entities.OfType<vdImage>().Single();
                using (var bmp = new Bitmap(image.ImageDefinition.FileName))
                {
                    Assert.Equal(new[] { 80, 60 }, new[] { bmp.Width, bmp.Height });
                    Assert.Equal(DrawingsComparer.Unchanged.ToArgb(), bmp.GetPixel(10, 2).ToArgb());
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
