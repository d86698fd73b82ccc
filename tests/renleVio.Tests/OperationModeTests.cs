/*
 * Drives the Walls sheet's DocCtrl as a user would, then checks grips, the project's Measurements
 * table, the actions list and undo. Mouse turns a world point into a pixel of the base control
 * from the view's centre and size. Raise calls the control's protected handler by reflection, so
 * no real input is needed. WindowSelect clears the layout's mouse location, types the far corner,
 * then presses at the near corner. Points formats a line's two ends so they can be compared as
 * text.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using bririzoLib;
using ILVSLib;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdPrimaries;
using Xunit;

namespace renleVio.Tests
{
    /// <summary>
    /// The operation mode of the Walls sheet: selection by the base control's mouse events, the
    /// Delete and Esc keys, and the bar and popup items.
    /// </summary>
    public class OperationModeTests
    {
        /// <summary>
        /// Calls the non-public instance method of Control named by method, with e as its only
        /// argument, so the control's own handlers run. A name that does not match makes GetMethod
        /// return null and Invoke throw.
        /// </summary>
        static void Raise(Control c, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
        }

        /// <summary>
        /// The mouse event at the pixel of the world point x,y of the sheet's view.
        /// </summary>
        static void Mouse(DocCtrl doc, string method, MouseButtons button, double x, double y)
        {
            Control c = doc.vdfcDoc.BaseControl;
            var vd = doc.vdDoc;
            // World units per pixel, with the view height fitted to the client height; for
            // example, a ViewSize of 20 over 400 pixels gives 0.05.
            double ps = vd.ViewSize / c.ClientSize.Height;
            // The column is counted from the client centre. With width 600, centre x 2 and ps
            // 0.05, x = 4 gives 300 + 2 / 0.05 = 340.
            int px = (int)Math.Round(c.ClientSize.Width / 2.0 + (x - vd.ViewCenter.x) / ps);
            // Pixel rows grow downward, so the world offset is subtracted. With height 400, centre
            // y 1 and ps 0.05, y = 4 gives 200 - 60 = 140.
            int py = (int)Math.Round(c.ClientSize.Height / 2.0 - (y - vd.ViewCenter.y) / ps);
            Raise(c, method, new MouseEventArgs(button, 1, px, py, 0));
        }

        /// <summary>
        /// A click on empty space at x1,y1 that comes with no mouse location (as before any mouse
        /// move), with the other corner typed.
        /// </summary>
        static void WindowSelect(DocCtrl doc, double x1, double y1, string corner)
        {
            Mouse(doc, "OnMouseMove", MouseButtons.None, x1, y1);
            // Sets the layout's non-public MouseLocation to null after the move, so the press that
            // follows sees no mouse location.
            typeof(vdLayout).GetProperty("MouseLocation", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(doc.vdDoc.ActiveLayOut, null);
            // The typed corner goes in before the press, and the press on empty space then
            // completes the window.
            doc.vdDoc.SendCommandActionString(corner);
            Mouse(doc, "OnMouseDown", MouseButtons.Left, x1, y1);
        }

        static string[] Points(vdFigure fig)
        {
            // The cast throws InvalidCastException for any figure that is not a vdLine.
            var line = (vdLine)fig;
            // The format "0.##" drops trailing zeros, so 2.50 prints as "2.5" and 3.0 as "3",
            // matching expected strings such as "5,0".
            return new[] { line.StartPoint, line.EndPoint }.Select(p => string.Format("{0:0.##},{1:0.##}", p.x, p.y)).ToArray();
        }

        [Fact]
        public void DeleteKeyDeletesAWindowSelectedMeasurementAndUndoBringsItBack()
        {
            using (var t = new TestProject())
            {
                t.Open("Walls");
                DocCtrl doc = t.Doc("Walls");
                var vd = doc.vdDoc;
                vdLayer northWall = vd.Layers.FindName("North wall");
                // Reads the stored SheetDoc text of Walls from the project's Sheets table. This
                // shows whether the deletion and the undo reached the stored sheet, not just the
                // drawing.
                Func<bool> saved = () => t.Proj.Sheets.Select("SheetTitle = 'Walls'")[0]["SheetDoc"].ToString().Contains("North wall");

                // The window from -3,5 to 11,7 must take in exactly the North wall layer's
                // figures, so the grips equal its reference objects.
                WindowSelect(doc, -3, 5, "11,7");
                Assert.Equal(northWall.GetReferenceObjects(), vd.GetGripsCollection(false));

                Raise(doc.vdfcDoc.BaseControl, "OnKeyDown", new KeyEventArgs(Keys.Delete));
                Assert.Empty(northWall.GetReferenceObjects());
                Assert.Empty(t.Proj.ProjData.Tables["Measurements"].Select("MSRMNTTitle = 'North wall'"));
                // The deletion is announced by two messages, START then END, around the work.
                Assert.Equal(new object[] { "START", "END" }, t.Sent<ProjectViewNotificationMessage>().Where(m => m.Code == ProjectViewNotificationCode.DeletingMeasurement).Select(m => m.Data));
                Assert.False(saved());
                // The whole deletion is a single action, so one undo click restores both figures,
                // the measurement row and the stored text.
                Assert.Equal(1, doc.m_ActionsList.Count);
                Assert.True(doc.bbiUndo.Enabled);

                doc.bbiUndo.PerformClick();
                Assert.Equal(2, northWall.GetReferenceObjects().Count);
                Assert.Single(t.Proj.ProjData.Tables["Measurements"].Select("MSRMNTTitle = 'North wall'"));
                Assert.True(saved());
            }
        }

        [Fact]
        public void PartialSelectionDeletesFiguresOneByOneUndoneTogether()
        {
            using (var t = new TestProject())
            {
                t.Open("Walls");
                DocCtrl doc = t.Doc("Walls");
                var vd = doc.vdDoc;
                vdLayer partition = vd.Layers.FindName("Partition");
                // The layer's last figure is kept so that undo can be checked to return that same
                // object.
                vdFigure slant = partition.GetReferenceObjects().Last();

                // This window covers only part of the partition: after Delete one figure and the
                // measurement row remain.
                WindowSelect(doc, 2.5, -3, "5.5,3.5");
                Raise(doc.vdfcDoc.BaseControl, "OnKeyDown", new KeyEventArgs(Keys.Delete));
                Assert.Single(partition.GetReferenceObjects());
                Assert.Single(t.Proj.ProjData.Tables["Measurements"].Select("MSRMNTTitle = 'Partition'"));

                doc.bbiUndo.PerformClick();
                Assert.Contains(slant, partition.GetReferenceObjects());
            }
        }

        [Fact]
        public void RotateAndMirrorItemsTransformTheSelectionAndUndo()
        {
            using (var t = new TestProject())
            {
                t.Open("Walls");
                DocCtrl doc = t.Doc("Walls");
                vdFigure slant = doc.vdDoc.Layers.FindName("Partition").GetReferenceObjects().Last();

                WindowSelect(doc, 2.5, -3, "5.5,3.5");
                Assert.True(doc.bbiRotate_Clockwise90.Enabled);
                doc.bbiRotate_Clockwise90.PerformClick();
                // The numbers fit a clockwise quarter turn about 4,1.5. For example, 5,0 becomes 4
                // + (0 - 1.5), 1.5 - (5 - 4), which is 2.5,0.5.
                Assert.Equal(new[] { "2.5,0.5", "5.5,2.5" }, Points(slant));
                doc.bbiMirrorHorizontally.PerformClick();
                // The horizontal mirror flips y about 1.5 (0.5 and 2.5 swap) and keeps x.
                Assert.Equal(new[] { "2.5,2.5", "5.5,0.5" }, Points(slant));
                // Each item adds one action, so two undo clicks are needed to return to the
                // original ends 5,0 and 3,3.
                Assert.Equal(2, doc.m_ActionsList.Count);

                doc.bbiUndo.PerformClick();
                doc.bbiUndo.PerformClick();
                Assert.Equal(new[] { "5,0", "3,3" }, Points(slant));
            }
        }

        [Fact]
        public void ALockedMeasurementsTooltipSaysLocked()
        {
            using (var t = new TestProject())
            {
                t.Open("Walls");
                DocCtrl doc = t.Doc("Walls");
                // With the layer locked, hovering at 4,4 over the partition must still name it and
                // mark it locked.
                doc.vdDoc.Layers.FindName("Partition").Lock = true;
                Mouse(doc, "OnMouseMove", MouseButtons.None, 4, 4);
                Assert.StartsWith("Partition", doc.vdDoc.ToolTipText);
                Assert.EndsWith(" (Locked)", doc.vdDoc.ToolTipText);
            }
        }

        [Fact]
        public void ClickSelectsTheTracedLineEscClearsAndPopupItemsEditNodes()
        {
            using (var t = new TestProject())
            {
                t.Open("Walls");
                DocCtrl doc = t.Doc("Walls");
                var vd = doc.vdDoc;
                vdLayer partition = vd.Layers.FindName("Partition");

                // The partition is traced on a line of the drawing: the trace is found, not the drawing.
                Mouse(doc, "OnMouseMove", MouseButtons.None, 4, 4);
                // At 4,4 the partition's trace lies over a line of the drawing. The grips must
                // hold only the partition's first figure.
                Mouse(doc, "OnMouseDown", MouseButtons.Left, 4, 4);
                Assert.Equal(new[] { partition.GetReferenceObjects().First() }, vd.GetGripsCollection(false));

                Raise(doc.vdfcDoc.BaseControl, "OnKeyDown", new KeyEventArgs(Keys.Escape));
                Assert.Empty(vd.GetGripsCollection(false));

                // A multiline on the partition layer, 6,1 to 8,1 to 8,4, so the point 7,1 lies on
                // its first segment.
                var pl = new AlcMultiline(vd) { Layer = partition, VertexList = new Vertexes(new[] { new Vertex(new gPoint(6, 1)), new Vertex(new gPoint(8, 1)), new Vertex(new gPoint(8, 4)) }) };
                vd.Model.Entities.AddItem(pl);
                Mouse(doc, "OnMouseMove", MouseButtons.None, 7, 1);
                // A right press on the segment enables the add-node item.
                Mouse(doc, "OnMouseDown", MouseButtons.Right, 7, 1);
                Assert.True(doc.bbiAddNodeToPolyline.Enabled);

                // The point is typed before each item is clicked, and the item acts at that point.
                vd.SendCommandActionString("7,1");
                doc.bbiAddNodeToPolyline.PerformClick();
                // The node goes in between 6,1 and 8,1, giving x values 6, 7, 8, 8, with y 1 at
                // index 1.
                Assert.Equal(new[] { 6.0, 7, 8, 8 }, pl.VertexList.Select(v => v.x));
                Assert.Equal(1, pl.VertexList[1].y);

                vd.SendCommandActionString("7,1");
                // Deleting at 7,1 removes the inserted vertex and leaves the first three again.
                doc.bbiDeleteNodeFromPolyline.PerformClick();
                Assert.Equal(new[] { 6.0, 8, 8 }, pl.VertexList.Select(v => v.x));
            }
        }
    }
}
