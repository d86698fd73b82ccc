/*
 * Tests that open the Walls sheet, press its 3D view button and inspect the 3D form while the
 * form's rotation waits for input. View3d drives each test: a WinForms timer polls for the open
 * SheetView3dFrm and runs the check once the form's document has an open command loop. It then
 * closes the form so the click can return, and rethrows any captured failure afterwards. Plot
 * points VD_PRINT_DIR at a folder beside the project file for the length of one click and returns
 * the listing written there.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using bririzoLib;
using VectorDraw.Geometry;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using Xunit;

namespace renleVio.Tests
{
    public class View3dTests
    {
        [Fact]
        public void View3dShowsTheClosedMeasurementPolylineAsAFace()
        {
            // The prepare callback is AddRoomToNorthWall, which puts a closed 10 by 6 outline on
            // the North wall layer of the Walls sheet's stored drawing.
            using (var t = new TestProject(prepare: AddRoomToNorthWall))
            {
                t.Open("Walls");
                string listing = null;
                View3d(t, (f, doc) =>
                {
                    Assert.True(doc.Layers.FindName("North wall").Frozen);
                    Assert.True(doc.Layers.FindName("Partition").Frozen);
                    // In the 3D document the outline is no longer on North wall; it shows up as
                    // the single closed polyline on FacesLayer_North wall, next to two lines.
                    Assert.Empty(doc.Layers.FindName("North wall").GetReferenceObjects().OfType<vdPolyline>());
                    var faces = doc.Layers.FindName("FacesLayer_North wall");
                    Assert.False(faces.IsMeasurementLayer());
                    Assert.Equal(new[] { "vdLine", "vdLine", "vdPolyline" }, faces.GetReferenceObjects().Select(g => g.GetType().Name));
                    Assert.Equal(VdConstPlineFlag.PlFlagCLOSE, faces.GetReferenceObjects().OfType<vdPolyline>().Single().Flag);
                    Assert.Equal(2, doc.Layers.FindName("FacesLayer_Partition").GetReferenceObjects().Count);
                    Assert.All(doc.Layers, lr => Assert.True(lr.Lock));
                    // Plotting has to happen inside the check, because the form is closed as soon
                    // as the check returns.
                    listing = Plot(t, f);
                });
                Assert.Contains("View: VISW, RENDER,", listing);
                Assert.Contains("Layer FacesLayer_North wall (locked)", listing);
                // The sheet itself keeps its outline.
                Assert.Single(t.Doc("Walls").vdDoc.Layers.FindName("North wall").GetReferenceObjects().OfType<vdPolyline>());
            }
        }

        [Fact]
        public void ViewItemsSetTheViewEndingTheRotationAndWireSetsTheRenderMode()
        {
            using (var t = new TestProject())
            {
                t.Open("Walls");
                string listing = null;
                View3d(t, (f, doc) =>
                {
                    // Picking a view item ends the pending rotation, so the document's open
                    // command loops drop to zero.
                    Click(f, "bbi3DVTop");
                    Assert.Equal(0, doc.CommandAction.OpenLoops);
                    Click(f, "bbi3DWire");
                    listing = Plot(t, f);
                });
                // The listing reports both the chosen view and the render mode set by the Wire
                // item.
                Assert.Contains("View: VTop, Wire,", listing);
            }
        }

        /// <summary>
        /// The Walls row is found by its SheetGID, and [0] throws if there is none. Its SheetDoc
        /// string is loaded, the rectangle (0,0)-(10,6) is added to North wall, and the text is
        /// written back.
        /// </summary>
        static void AddRoomToNorthWall(System.Data.DataSet ds)
        {
            var row = ds.Tables["Sheets"].Select(string.Format("SheetGID = '{0}'", TestProject.SheetGID(ds, "Walls")))[0];
            var doc = new vdDocument();
            doc.LoadFromString(row["SheetDoc"].ToString());
            var room = new vdPolyline(doc) { Flag = VdConstPlineFlag.PlFlagCLOSE, Layer = doc.Layers.FindName("North wall") };
            foreach (var p in new[] { new gPoint(0, 0), new gPoint(10, 0), new gPoint(10, 6), new gPoint(0, 6) })
                room.VertexList.Add(new Vertex(p));
            doc.Model.Entities.AddItem(room);
            row["SheetDoc"] = doc.SaveToString();
        }

        /// <summary>
        /// Runs the sheet's 3D view button and, once the form's rotation waits for the user, check
        /// on the form and its document; then closes the form.
        /// </summary>
        static void View3d(TestProject t, Action<Form, vdDocument> check)
        {
            // An assertion thrown inside a tick is captured and rethrown on the test thread with
            // its stack. done stops the check from running twice while the timer keeps ticking.
            ExceptionDispatchInfo failure = null;
            bool done = false;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form f = Application.OpenForms.OfType<SheetView3dFrm>().FirstOrDefault();
                if (done || f == null) return;
                vdDocument doc = ((vdControls.vdFramedControl)f.Controls.Find("vdfcView3D", true)[0]).BaseControl.ActiveDocument;
                // An open command loop marks the point where the rotation waits for the user;
                // earlier ticks return and try again 50 ms later.
                if (doc.CommandAction.OpenLoops == 0) return;
                done = true;
                try { check(f, doc); }
                catch (Exception ex) { failure = ExceptionDispatchInfo.Capture(ex); }
                // The form is closed even when the check fails, so the click below can finish.
                f.Close();
            };
            timer.Start();
            // The ticks are handled while the click runs. Disposing the timer in finally stops
            // further ticks even if the click throws.
            try { t.Doc("Walls").bbiView3d.PerformClick(); }
            finally { timer.Dispose(); }
            // done stays false if the form never opened or never reached the waiting state.
            Assert.True(done);
            if (failure != null) failure.Throw();
        }

        /// <summary>
        /// Reads the form's private bar item field by name. A wrong name makes GetField return
        /// null, and GetValue then throws.
        /// </summary>
        static void Click(Form f, string item)
        {
            ((DevExpress.XtraBars.BarItem)f.GetType().GetField(item, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f)).PerformClick();
        }

        /// <summary>
        /// The page listing the form's plot item prints (to the test project's folder).
        /// </summary>
        static string Plot(TestProject t, Form f)
        {
            // VD_PRINT_DIR is set only for the click and restored in finally, even if the click
            // throws.
            string dir = Path.Combine(Path.GetDirectoryName(t.FileName), "print");
            string old = Environment.GetEnvironmentVariable("VD_PRINT_DIR");
            Environment.SetEnvironmentVariable("VD_PRINT_DIR", dir);
            try { Click(f, "bbiPlot"); }
            finally { Environment.SetEnvironmentVariable("VD_PRINT_DIR", old); }
            // Single demands exactly one file, so each test can plot at most once into this
            // folder.
            return File.ReadAllText(Directory.GetFiles(dir).Single());
        }
    }
}
