/*
 * Tests measurement jobs on the sample's "Walls" sheet through its DocCtrl. Results are checked in
 * three places: the measurement's layer in the vector document, the sheet's rows in the
 * Measurements table, and the SheetDoc text saved in the Sheets table. Keys go through the main
 * form's ProcessCmdKey, the way shortcuts reach the open sheet. The prepare hook of the last test
 * adds a SheetLocks row for Walls before loading.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using bririzoLib;
using bririzoMediatorLib;
using ILVSLib;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdPrimaries;
using Xunit;

namespace renleVio.Tests
{
    /// <summary>
    /// Measurement visibility, duplicate, delete, undo and shortcuts on the sample's "Walls"
    /// sheet, and the read-only rule.
    /// </summary>
    public class MsrmntJobsTests
    {
        /// <summary>
        /// The sheet's measurement whose layer copies are named "North wall (…)".
        /// </summary>
        internal const string NorthWall = "da0bf2ef-837f-495f-92c3-1034343f19bb";

        static vdLayer Layer(DocCtrl doc, string msrmntGID)
        {
            return vdDocumentExt.GetMeasurementLayer(doc.vdDoc, msrmntGID);
        }

        /// <summary>
        /// The saved text of the Walls sheet. The tests look for measurement GIDs in it to see what
        /// was written.
        /// </summary>
        static string SheetDoc(TestProject t)
        {
            return t.Proj.Sheets.Select(string.Format("SheetGID = '{0}'", t.SheetGID("Walls")))[0]["SheetDoc"].ToString();
        }

        static System.Data.DataRow[] Rows(TestProject t)
        {
            return t.Proj.ProjData.Tables["Measurements"].Select(string.Format("SheetGID = '{0}'", t.SheetGID("Walls")));
        }

        /// <summary>
        /// A key pressed on the main window: true when it was taken.
        /// </summary>
        static bool Press(TestProject t, Keys keys)
        {
            // The wParam carries only the key code (Control|Z gives Z), while keyData keeps the
            // modifiers. The return is whether the form handled the key.
            var msg = Message.Create(t.MainFrm.Handle, 0x100, (IntPtr)(int)(keys & Keys.KeyCode), IntPtr.Zero);
            return (bool)typeof(Form).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(t.MainFrm, new object[] { msg, keys });
        }

        /// <summary>
        /// The first pick is the base point and each further pick a destination. "0,0","1,1","2,2"
        /// yields two copies, and "0,0","1,1" yields one.
        /// </summary>
        static void Duplicate(DocCtrl doc, params string[] picks)
        {
            foreach (string p in picks) doc.vdDoc.SendCommandActionString(p);
            doc.DuplicateMsrmnt(new Guid(NorthWall));
        }

        [Fact]
        public void J6_HiddenMeasurementStaysHiddenAcrossAReload()
        {
            using (var t = new TestProject())
            {
                t.Open("Walls");
                DocCtrl doc = t.Doc("Walls");
                // True when the visibility changed. Hiding freezes the layer and notifies the
                // project view with IsVisible=0.
                Assert.True(doc.SetLayerVisibility(NorthWall, false));
                Assert.True(Layer(doc, NorthWall).Frozen);
                Assert.Contains(t.Sent<ProjectViewNotificationMessage>(), m => m.Code == ProjectViewNotificationCode.MsrmntVisibilityChange
                    && (string)m.Data == "MSRMNTGID=" + NorthWall + ";IsVisible=0");

                t.Send(SheetNotificationMessageCode.LoadDoc, new SheetSpecNtfMsg() { DocCtrl = doc });
                Assert.True(Layer(doc, NorthWall).Frozen);
                // Already hidden after the reload, so nothing changes and the call answers false.
                Assert.False(doc.SetLayerVisibility(NorthWall, false));

                // Show all lasts across a reload too.
                doc.SetAllMeasurementsVisibility(false);
                t.Send(SheetNotificationMessageCode.LoadDoc, new SheetSpecNtfMsg() { DocCtrl = doc });
                Assert.False(Layer(doc, NorthWall).Frozen);
            }
        }

        [Fact]
        public void J7_DuplicatePlacesOneCopyPerDestination()
        {
            using (var t = new TestProject())
            {
                t.Open("Walls");
                DocCtrl doc = t.Doc("Walls");
                Duplicate(doc, "0,0", "1,1", "2,2");

                var copies = doc.vdDoc.Layers.Cast<vdLayer>().Where(lr => !lr.Deleted && lr.Name.StartsWith("North wall (")).ToList();
                Assert.Equal(2, copies.Count);
                var ids = copies.Select(lr => lr.MeasurementGID()).ToList();
                // The sheet starts with 2 measurement rows, so the two copies make 4.
                Assert.Equal(4, Rows(t).Length);
                Assert.All(ids, id => Assert.NotEqual(NorthWall, id));
                Assert.NotEqual(ids[0], ids[1]);
                Assert.All(ids, id => Assert.Contains(Rows(t).Cast<System.Data.DataRow>(), r => r["MSRMNTGID"].ToString() == id));
                Assert.All(ids, id => Assert.Contains(id, SheetDoc(t)));

                var starts = copies.Select(lr => ((vdLine)lr.GetReferenceObjects().First()).StartPoint.ToString());
                // The copies' starts differ by (1,1), the same offset as the destinations 1,1 and
                // 2,2 from the base point 0,0.
                Assert.Equal(new[] { "1,7,0", "2,8,0" }, starts);
                // Both copies share one undo action.
                Assert.Equal(1, ((bririzoDrawings.ActionsList)doc.m_ActionsList).Count);
            }
        }

        [Fact]
        public void J8_DeleteAsksAndRemovesLayerAndRow()
        {
            using (var t = new TestProject())
            {
                t.Open("Walls");
                DocCtrl doc = t.Doc("Walls");
                // An unknown measurement answers false without asking, since no dialog is answered
                // here.
                Assert.False(doc.DeleteMeasurement(Guid.NewGuid(), "ConfirmDelete"));

                bool deleted = true;
                TestProject.Answer(DialogResult.No, () => deleted = doc.DeleteMeasurement(new Guid(NorthWall), "ConfirmDelete"));
                Assert.False(deleted);
                Assert.NotNull(Layer(doc, NorthWall));

                Assert.Single(TestProject.Answer(DialogResult.Yes, () => deleted = doc.DeleteMeasurement(new Guid(NorthWall), "ConfirmDelete")));
                Assert.True(deleted);
                Assert.Null(Layer(doc, NorthWall));
                // One of the sheet's two rows is left.
                Assert.Equal(1, Rows(t).Length);
            }
        }

        [Fact]
        public void J11_CtrlZUndoesTheDuplicateAlsoAfterAColourReload()
        {
            using (var t = new TestProject())
            {
                t.Open("Walls");
                DocCtrl doc = t.Doc("Walls");
                Duplicate(doc, "0,0", "1,1", "2,2");
                // One Ctrl+Z removes both copies (they share one action): the sheet is back to 2
                // rows.
                Assert.True(Press(t, Keys.Control | Keys.Z));
                Assert.Equal(2, Rows(t).Length);
                Assert.Equal(3, doc.vdDoc.Layers.Cast<vdLayer>().Count(lr => !lr.Deleted));

                Duplicate(doc, "0,0", "1,1");
                string id = Rows(t)[2]["MSRMNTGID"].ToString();
                // Two clicks reload the document. The undo list must still reach the copy's layer
                // on the reloaded document.
                doc.bbiBW.PerformClick();
                doc.bbiBW.PerformClick();
                Assert.NotNull(Layer(doc, id));

                Assert.True(Press(t, Keys.Control | Keys.Z));
                Assert.Null(Layer(doc, id));
                Assert.Equal(2, Rows(t).Length);
                Assert.Equal(4, doc.vdDoc.Model.Entities.Cast<vdFigure>().Count(f => !f.Deleted && f.Layer.IsMeasurementLayer()));
                // After the undo, the copy is gone from the layers, the rows and the saved sheet
                // text.
                Assert.DoesNotContain(id, SheetDoc(t));
            }
        }

        [Fact]
        public void J12_ShortcutsClickEnabledItemsOnceAndTakeDisabledOnes()
        {
            using (var t = new TestProject())
            {
                t.Open("Walls");
                DocCtrl doc = t.Doc("Walls");
                int clicks = 0;
                doc.bbiPolarTrackLock.ItemClick += (s, e) => clicks++;
                bool down = doc.bbiPolarTrackLock.Down;
                Assert.True(Press(t, Keys.F8));
                Assert.Equal(1, clicks);
                Assert.NotEqual(down, doc.bbiPolarTrackLock.Down);

                doc.bbiPolarTrackLock.Enabled = false;
                // A disabled item is still taken (the key returns true) but is not clicked, so the
                // count stays 1.
                Assert.True(Press(t, Keys.F8));
                Assert.Equal(1, clicks);

                Assert.True(Press(t, Keys.F3));
                Assert.Equal(OsnapMode.DISABLE, doc.vdDoc.osnapMode);
                Assert.True(doc.bbiDisableOsnaps.Down);
                // A plain letter is not a shortcut, so it is passed on.
                Assert.False(Press(t, Keys.A));
            }
        }

        [Fact]
        public void ReadOnlySheetIsNotWrittenByDuplicateOrDelete()
        {
            // Locks Walls for another user before load. Opening then shows a dialog, answered OK,
            // and the sheet is read-only.
            using (var t = new TestProject(prepare: ds => ds.Tables["SheetLocks"].Rows.Add(TestProject.SheetGID(ds, "Walls"), ds.Tables["Drawings"].Rows[0]["DrawingGID"], "someone")))
            {
                TestProject.Answer(DialogResult.OK, () => t.Open("Walls"));
                DocCtrl doc = t.Doc("Walls");
                string saved = SheetDoc(t);
                var rows = Rows(t).Select(r => r["MSRMNTGID"]).ToArray();

                Duplicate(doc, "0,0", "1,1");
                TestProject.Answer(DialogResult.Yes, () => doc.DeleteMeasurement(new Guid(NorthWall), "ConfirmDelete"));
                // The layer goes from the open document, but the saved text and the measurement
                // rows stay as they were.
                Assert.Null(Layer(doc, NorthWall));
                Assert.Equal(saved, SheetDoc(t));
                Assert.Equal(rows, Rows(t).Select(r => r["MSRMNTGID"]));
            }
        }
    }
}
