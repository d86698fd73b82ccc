/*
 * Tests for the view and tool items of the Walls sheet's document control. Small helpers open the
 * sheet, feed command input as strings, look bar items up by name and read the sheet's stored
 * columns from the project's Sheets table. Dialogs are answered through TestProject.Answer, which
 * takes a result, the click to run and an optional callback that edits the dialog first.
 * DuplicateStoppedBy runs its own message loop with two timers so it can click an item while a job
 * is still waiting for points.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using bririzoLib;
using DevExpress.XtraBars;
using ILVSLib;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using Xunit;

namespace renleVio.Tests
{
    public class ViewToolsTests
    {
        /// <summary>
        /// Used to reach non-public instance members by reflection: Control.OnKeyDown and the
        /// message form's msgbox_text.
        /// </summary>
        const System.Reflection.BindingFlags Hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;

        static DocCtrl Walls(TestProject t)
        {
            t.Open("Walls");
            return t.Doc("Walls");
        }

        /// <summary>
        /// The column defaults to the saved drawing (SheetDoc); tests pass SheetFlags to check
        /// stored layer visibility.
        /// </summary>
        static string SheetText(TestProject t, string column = "SheetDoc")
        {
            return t.Proj.Sheets.Select(string.Format("SheetGID = '{0}'", t.SheetGID("Walls")))[0][column].ToString();
        }

        static BarItem Item(DocCtrl d, string name)
        {
            return d.bmDoc.Items.Cast<BarItem>().Single(i => i.Name == name);
        }

        /// <summary>
        /// Each string goes in as one command input line. Tests send the points before clicking the
        /// item that uses them, and an empty string ends a point list.
        /// </summary>
        static void Input(vdDocument doc, params string[] lines)
        {
            foreach (string s in lines) doc.SendCommandActionString(s);
        }

        [Fact]
        public void ZoomsAndF3()
        {
            using (var t = new TestProject())
            {
                DocCtrl d = Walls(t);
                vdDocument doc = d.vdDoc;
                double size = doc.ViewSize;
                d.bbiZoomIn.PerformClick();
                // Zoom in halves ViewSize and zoom out restores it, compared to 9 decimal places.
                Assert.Equal(size / 2, doc.ViewSize, 9);
                d.bbiZoomOut.PerformClick();
                Assert.Equal(size, doc.ViewSize, 9);

                // With corners (0,0) and (8,2) the window is centred at (4,1). Its 8-unit width
                // fills the control, so the view height is 8·Height/Width; a 800×600 client area
                // gives 6.
                Input(doc, "0,0", "8,2");
                d.bbiZoomWindow.PerformClick();
                Size s = d.vdfcDoc.BaseControl.ClientSize;
                Assert.True(doc.ViewCenter.IsEqual(new gPoint(4, 1, 0), 1e-9));
                Assert.Equal(8.0 * s.Height / s.Width, doc.ViewSize, 9);

                // F3 pressed on the drawing.
                OsnapMode mode = doc.osnapMode;
                // OnKeyDown is protected, so F3 is raised by reflection on the drawing control.
                // The first press disables object snaps and the second restores the previous mode.
                Action f3 = () => typeof(Control).GetMethod("OnKeyDown", Hidden).Invoke(d.vdfcDoc.BaseControl, new object[] { new KeyEventArgs(Keys.F3) });
                f3();
                Assert.Equal(OsnapMode.DISABLE, doc.osnapMode);
                f3();
                Assert.Equal(mode, doc.osnapMode);
            }
        }

        /// <summary>Width in pixels of the red view rectangle of the zoom and pan picture.</summary>
        static int RectWidth(DocCtrl d)
        {
            // Checks every pixel for exact red and returns the span between the leftmost and
            // rightmost red columns; red at columns 10 to 50 gives 40. With no red pixel the
            // result is -1 minus the width.
            Bitmap b = (Bitmap)d.pbAerialView.Image;
            int min = b.Width, max = -1;
            for (int x = 0; x < b.Width; x++)
                for (int y = 0; y < b.Height; y++)
                    if (b.GetPixel(x, y).ToArgb() == Color.Red.ToArgb()) { min = Math.Min(min, x); max = Math.Max(max, x); }
            return max - min;
        }

        [Fact]
        public void ZoomAndPanPanelFollowsTheView()
        {
            using (var t = new TestProject())
            {
                DocCtrl d = Walls(t);
                d.vdDoc.ZoomExtents();
                double fit = d.vdDoc.ViewSize;
                d.bbiShowZoomAndPan.PerformClick();
                // A value of 200 means twice the fitted zoom, so ViewSize halves.
                d.beiZoomAndPan.EditValue = 200;
                Assert.Equal(fit / 2, d.vdDoc.ViewSize, 9);
                int w = RectWidth(d);
                d.bbiZoomIn.PerformClick();
                // Zooming in halves the view, so the red rectangle should halve too; up to 3
                // pixels of difference are allowed for rounding.
                Assert.InRange(RectWidth(d) * 2 - w, -3, 3);
            }
        }

        [Fact]
        public void OsnapsDialogSetsTheModeOnOk()
        {
            using (var t = new TestProject())
            {
                DocCtrl d = Walls(t);
                OsnapMode mode = d.vdDoc.osnapMode;
                // Leaves only the box named ceMID checked. With Cancel the mode is kept, and with
                // OK it becomes MID alone.
                Action<Form> midOnly = f => { foreach (CheckBox cb in f.Controls.OfType<CheckBox>()) cb.Checked = cb.Name == "ceMID"; };
                TestProject.Answer(DialogResult.Cancel, () => d.bbiOsnaps.PerformClick(), midOnly);
                Assert.Equal(mode, d.vdDoc.osnapMode);
                TestProject.Answer(DialogResult.OK, () => d.bbiOsnaps.PerformClick(), midOnly);
                Assert.Equal(OsnapMode.MID, d.vdDoc.osnapMode);
            }
        }

        [Fact]
        public void LayerUncheckedInTheLayersDialogIsFrozenAndKeptHidden()
        {
            using (var t = new TestProject())
            {
                DocCtrl d = Walls(t);
                TestProject.Answer(DialogResult.OK, () => d.bbiLayers.PerformClick(), f =>
                {
                    var l = (CheckedListBox)f.Controls.Find("clbLayers", true)[0];
                    // Unchecking North wall and pressing OK freezes the layer and records
                    // Hidden=North wall in the sheet's SheetFlags.
                    l.SetItemChecked(l.Items.IndexOf("North wall"), false);
                });
                Assert.True(d.vdDoc.Layers.FindName("North wall").Frozen);
                Assert.Contains("Hidden=North wall", SheetText(t, "SheetFlags"));
            }
        }

        [Fact]
        public void BlackAndWhiteGraysTheDrawingAndColourReloads()
        {
            using (var t = new TestProject())
            {
                DocCtrl d = Walls(t);
                d.bbiBW.PerformClick();
                vdDocument doc = d.vdDoc;
                // Black and white gives a white background and turns every figure of the main
                // drawing's block gray, while measurement figures keep ByLayer colour. A second
                // click returns the main drawing's figures to ByLayer.
                Assert.Equal(Color.White.ToArgb(), doc.Palette.Background.ToArgb());
                Assert.All(vdDocumentExt.MainDrawing(doc).Block.Entities.Cast<vdFigure>(), f => Assert.Equal(Color.Gray.ToArgb(), f.PenColor.SystemColor.ToArgb()));
                Assert.All(doc.Model.Entities.Cast<vdFigure>().Where(f => f.Layer.IsMeasurementLayer()), f => Assert.True(f.PenColor.ByLayer));

                d.bbiBW.PerformClick();
                Assert.All(vdDocumentExt.MainDrawing(d.vdDoc).Block.Entities.Cast<vdFigure>(), f => Assert.True(f.PenColor.ByLayer));
            }
        }

        [Fact]
        public void PrintAndPlotWriteOneListingEach()
        {
            // start: true starts the main form, whose DocsContainer tabs give the number of sheets
            // that Print all covers.
            using (var t = new TestProject(start: true))
                try
                {
                    string dir = Path.Combine(Path.GetDirectoryName(t.FileName), "print");
                    Environment.SetEnvironmentVariable("VD_PRINT_DIR", dir);
                    DocCtrl d = Walls(t);
                    // Returns the cumulative file count after each click. With 3 sheet tabs: print
                    // current gives 1, print all gives 4, plot current gives 5.
                    Func<BarItem, int> print = i => { i.PerformClick(); return Directory.GetFiles(dir).Length; };
                    Assert.Equal(1, print(d.bbiPrintCurrent));
                    int sheets = t.MainFrm.DocsContainer.TabPages.Count;
                    Assert.Equal(1 + sheets, print(d.bbiPrintAll));
                    Assert.Equal(2 + sheets, print(d.bbiPlotCurrent));
                }
                finally { Environment.SetEnvironmentVariable("VD_PRINT_DIR", null); }
        }

        [Fact]
        public void ExportHoldsUnsavedChangesButNotFrozenMeasurements()
        {
            using (var t = new TestProject())
            {
                DocCtrl d = Walls(t);
                // An unsaved line and a frozen North wall layer: the export must include the line
                // but not the frozen layer.
                var line = new vdLine(d.vdDoc, new gPoint(20, 20), new gPoint(30, 30));
                line.setDocumentDefaults();
                d.vdDoc.Model.Entities.AddItem(line);
                d.vdDoc.Layers.FindName("North wall").SetFrozen(true, false, true);
                string file = Path.Combine(Path.GetDirectoryName(t.FileName), "Export.xml");

                // Cancelling the dialog writes no file.
                TestProject.Answer(DialogResult.Cancel, () => d.bbiExport.PerformClick());
                Assert.False(File.Exists(file));
                TestProject.Answer(DialogResult.OK, () => d.bbiExport.PerformClick(), f =>
                {
                    // The combo box showing "Walls" receives the target path, then the dialog's
                    // accept button is pressed.
                    f.Controls.OfType<ComboBox>().First(c => c.Text == "Walls").Text = file;
                    ((IButtonControl)f.AcceptButton).PerformClick();
                });
                var exp = new vdDocument();
                exp.Open(file);
                Assert.Contains(exp.Model.Entities.OfType<vdLine>(), l => l.EndPoint.IsEqual(new gPoint(30, 30, 0), 1e-9));
                Assert.Null(exp.Layers.FindName("North wall"));
                Assert.NotNull(exp.Layers.FindName("Partition"));
            }
        }

        /// <summary>
        /// Sends the input, clicks the item, answers the message form with OK and reads its private
        /// msgbox_text. The result is null when no message form was answered.
        /// </summary>
        static string Info(BarItem item, vdDocument doc, params string[] input)
        {
            Input(doc, input);
            string text = null;
            TestProject.Answer(DialogResult.OK, () => item.PerformClick(), f =>
                text = (string)f.GetType().GetField("msgbox_text", Hidden).GetValue(f));
            return text;
        }

        [Fact]
        public void MeasurementInfoShowsLengthAndArea()
        {
            using (var t = new TestProject())
            {
                DocCtrl d = Walls(t);
                int figures = d.vdDoc.Model.Entities.Count;
                // (0,0) to (3,4) measures 5. The 2×2 square has area 4. A single point produces no
                // message, and measuring adds no figures to the model.
                Assert.Equal("Length: 5.00 m", Info(Item(d, "bbiMsrmntInfoLinear"), d.vdDoc, "0,0", "3,4", ""));
                Assert.Equal("Area: 4.00 m²", Info(Item(d, "bbiMsrmntInfoArea"), d.vdDoc, "0,0", "2,0", "2,2", "0,2", ""));
                Assert.Null(Info(Item(d, "bbiMsrmntInfoLinear"), d.vdDoc, "0,0", ""));
                Assert.Equal(figures, d.vdDoc.Model.Entities.Count);
            }
        }

        [Fact]
        public void DrawingGridAddsItsLinesAndSavesTheSheet()
        {
            using (var t = new TestProject())
            {
                DocCtrl d = Walls(t);
                int figures = d.vdDoc.Model.Entities.Count;
                // Cancelling the grid dialog adds nothing.
                TestProject.Answer(DialogResult.Cancel, () => Item(d, "bbiDrawingGrid").PerformClick());
                Assert.Equal(figures, d.vdDoc.Model.Entities.Count);

                // A 30×20 window with steps of 10 gives 4 vertical lines (x = 0, 10, 20, 30) and 3
                // horizontal lines (y = 0, 10, 20), so 7 lines on Mesh. No rectangle is left
                // behind, and the saved sheet already holds them.
                Input(d.vdDoc, "0,0", "30,20");
                TestProject.Answer(DialogResult.OK, () => Item(d, "bbiDrawingGrid").PerformClick(), f =>
                {
                    foreach (NumericUpDown step in f.Controls.OfType<NumericUpDown>()) step.Value = 10;
                });
                Assert.Equal(7, d.vdDoc.Model.Entities.Cast<vdFigure>().Count(f => f is vdLine && f.Layer.Name == "Mesh"));
                Assert.Empty(d.vdDoc.Model.Entities.OfType<vdRect>());
                var saved = new vdDocument();
                saved.LoadFromString(SheetText(t));
                Assert.Equal(figures + 7, saved.Model.Entities.Count);
            }
        }

        [Fact]
        public void PropertiesWindowFollowsDeveloperMode()
        {
            // Both DevMode values are tried. finally resets it to false so later tests are not
            // affected.
            foreach (bool dev in new[] { true, false })
                try
                {
                    ilLIB.DevMode = dev;
                    using (var t = new TestProject())
                    {
                        DocCtrl d = Walls(t);
                        Assert.Equal(dev, d.bbiShowPropsWdw.Down);
                        Assert.Equal(dev ? BarItemVisibility.Always : BarItemVisibility.Never, d.bbiShowPropsWdw.Visibility);
                        Assert.Equal(dev, d.vdfcDoc.vdGrid.Visible);
                    }
                }
                finally { ilLIB.DevMode = false; }
        }

        /// <summary>
        /// A duplicate of North wall started inside the running message loop (a user at the
        /// screen); at its second destination item is clicked: whether item was enabled then and
        /// whether the job stopped.
        /// </summary>
        static bool[] DuplicateStoppedBy(DocCtrl d, BarItem item)
        {
            // enabled and stopped are filled in on the second drive tick; ticks counts the drive
            // timer's ticks.
            bool enabled = false, stopped = false;
            int ticks = 0;
            using (var f = new Form())
            using (var start = new Timer { Interval = 50 })
            using (var drive = new Timer { Interval = 50 })
            {
                // The start timer fires once inside Application.Run. It starts the drive timer
                // before DuplicateMsrmnt, whose point requests the drive ticks then answer.
                // Closing the form after the job returns ends the loop.
                start.Tick += (s, e) =>
                {
                    start.Stop();
                    drive.Start();
                    d.DuplicateMsrmnt(new Guid(MsrmntJobsTests.NorthWall));
                    f.Close();
                };
                // A job left running after the click is cancelled, so the test fails instead of hanging.
                drive.Tick += (s, e) =>
                {
                    // The first tick gives the first destination point, so the item is clicked
                    // while the job waits for the second one.
                    if (++ticks == 1) d.vdDoc.SendCommandActionString("0,0");
                    else if (ticks == 2)
                    {
                        enabled = item.Enabled;
                        item.PerformClick();
                        // The job counts as stopped when the document is no longer in a command
                        // action right after the click.
                        stopped = !d.vdDoc.InAction();
                    }
                    else d.vdDoc.SendCommandActionString("");
                };
                // The first timer is started only once the form is shown, so its tick runs inside
                // the form's message loop.
                f.Shown += (s, e) => start.Start();
                Application.Run(f);
            }
            return new[] { enabled, stopped };
        }

        [Fact]
        public void RecordingAndTerminateJobStopARunningJob()
        {
            using (var t = new TestProject())
            {
                DocCtrl d = Walls(t);
                // Both Recording and Terminate job must be enabled during the job and must end it.
                Assert.Equal(new[] { true, true }, DuplicateStoppedBy(d, d.bbiRecording));
                Assert.Equal(new[] { true, true }, DuplicateStoppedBy(d, d.bbiTerminateJob));
            }
        }
    }
}
