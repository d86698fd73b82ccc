/*
 * Follows a sheet through opening, locking, loading, saving, reloading and closing. Each test uses
 * a fresh TestProject copy of the sample project, which records every bus message. OpenSheet's
 * results are checked together with the tabs, SheetLocks rows and SheetOpening messages they leave
 * behind. Some tests change the data before start: BreakOsnapModeOfWalls stores an unusable
 * OsnapMode in Walls, and one test adds another user's lock. AddLine adds one figure, so saving
 * and reloading can be checked by counting entities.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using bririzoLib;
using bririzoMediatorLib;
using bririzoMsrmntsBase;
using ILVSLib;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using Xunit;

namespace renleVio.Tests
{
    public class SheetTests
    {
        [Fact]
        public void StartOpensEverySheetInATab()
        {
            // start: true goes through Program.Start, which opens all three sheets in tabs and
            // leaves Openings active.
            using (var t = new TestProject(start: true))
            {
                Assert.Equal(new[] { "Rooms", "Walls", "Openings" }, t.MainFrm.DocsContainer.TabPages.Cast<TabPage>().Select(p => p.Text));
                Assert.NotNull(vdDocumentExt.MainDrawing(t.Doc("Walls").vdDoc));
                Assert.Same(t.Doc("Openings"), t.MainFrm.ActiveDocumentCtrl);

                // A refusal thrown in a handler is shown, and the program goes on.
                Exception refusal = Record.Exception(() => ilLIB.MessageExceptionRsrc("DrawingNotSelected"));
                // Record.Exception captures what MessageExceptionRsrc throws. Passing it to
                // OnThreadException must show exactly one dialog, which Answer closes with OK, and
                // the main window stays visible.
                Assert.Single(TestProject.Answer(DialogResult.OK, () => Application.OnThreadException(refusal)));
                Assert.True(t.MainFrm.Visible);
            }
        }

        [Fact]
        public void OpenSheetOpensActivatesAndKeepsTheActiveSheet()
        {
            using (var t = new TestProject())
            {
                Assert.Equal(OpeningSheetResult.Success, t.Open("Walls"));
                Assert.Equal(OpeningSheetResult.Success, t.Open("Openings", DrawingOperationMode.x2d));
                // Two successful opens give two SheetOpening messages; the repeated opens below
                // add none.
                Assert.Equal(2, t.Sent<SheetNotificationMessage>().Count(m => m.DrawingCode == DrawingNotificationCode.SheetOpening));

                // Walls is open but Openings is active, so this returns AlreadyOpen. It makes
                // Walls active and sends SheetActivated with the Walls DocCtrl in its spec.
                Assert.Equal(OpeningSheetResult.AlreadyOpen, t.Open("Walls"));
                Assert.Same(t.Doc("Walls"), t.MainFrm.ActiveDocumentCtrl);
                var activated = t.Sent<SheetNotificationMessage>().Last(m => m.DrawingCode == DrawingNotificationCode.SheetActivated);
                Assert.Same(t.Doc("Walls"), ((SheetSpecNtfMsg)activated.SheetSpec).DocCtrl);

                // Walls is now active, so this returns AlreadyActive and no tab is added.
                Assert.Equal(OpeningSheetResult.AlreadyActive, t.Open("Walls"));
                Assert.Equal(2, t.MainFrm.DocsContainer.TabPages.Count);
            }
        }

        [Fact]
        public void OpenSheetErrorsLeaveNoTabAndNoLock()
        {
            using (var t = new TestProject(prepare: BreakOsnapModeOfWalls))
            {
                // An empty GUID returns Error, and so does Walls opened with x2d.
                Assert.Equal(OpeningSheetResult.Error, MsrmntsBaseUIIntfc.OpenSheet(t.Proj, Guid.Empty.ToString(), false, DrawingOperationMode.D_UNDEFINED));
                Assert.Equal(OpeningSheetResult.Error, t.Open("Walls", DrawingOperationMode.x2d));
                // Starts as Success so the assertion proves that OpenSheet returned Error for a
                // GUID with no sheet, after one dialog.
                OpeningSheetResult unknown = OpeningSheetResult.Success;
                Assert.Single(TestProject.Answer(DialogResult.OK, () => unknown = MsrmntsBaseUIIntfc.OpenSheet(t.Proj, Guid.NewGuid().ToString(), false, DrawingOperationMode.D_UNDEFINED)));
                Assert.Equal(OpeningSheetResult.Error, unknown);

                // The stored osnap mode fails the load after the lock was taken.
                OpeningSheetResult broken = OpeningSheetResult.Success;
                // One dialog captioned "Error" appears, and no tab, lock row or SheetOpening
                // message is left behind.
                Assert.Equal(new[] { "Error" }, TestProject.Answer(DialogResult.OK, () => broken = t.Open("Walls")));
                Assert.Equal(OpeningSheetResult.Error, broken);
                Assert.Empty(t.MainFrm.DocsContainer.TabPages);
                Assert.Empty(t.Locks("Walls"));
                Assert.Empty(t.Sent<SheetNotificationMessage>().Where(m => m.DrawingCode == DrawingNotificationCode.SheetOpening));
            }
        }

        /// <summary>
        /// Loads the Walls SheetDoc into a vdDocument, sets its OsnapMode property to text and
        /// saves it back into the row. TestProject writes this data set to the file before opening.
        /// </summary>
        static void BreakOsnapModeOfWalls(System.Data.DataSet ds)
        {
            // The [0] index throws if the data set has no Walls row.
            var row = ds.Tables["Sheets"].Select(string.Format("SheetGID = '{0}'", TestProject.SheetGID(ds, "Walls")))[0];
            var doc = new vdDocument();
            doc.LoadFromString(row["SheetDoc"].ToString());
            doc.SetXProp("OsnapMode", "broken");
            row["SheetDoc"] = doc.SaveToString();
        }

        [Fact]
        public void LoadLocksTheSheetAndShowsItsDocument()
        {
            using (var t = new TestProject())
            {
                t.Open("Walls");
                DocCtrl doc = t.Doc("Walls");
                // The sheet is editable, locked by the current user, and its read-only warning is
                // hidden.
                Assert.False(((IDocCtrl)doc).FrmIsReadOnly);
                Assert.Equal(Environment.UserName, t.Locks("Walls").Single()["UserName"]);
                Assert.Equal(BarItemVisibilityNever(), doc.bsiExclamation__SheetIsRO.Visibility);
                // The document is bound to the GID of the project's first Drawings row.
                Assert.Equal(t.Proj.ProjData.Tables["Drawings"].Rows[0]["DrawingGID"].ToString(), vdDocumentExt.DrawingGID(doc.vdDoc));
                // Exactly two of the Walls layers are measurement layers.
                Assert.Equal(2, doc.vdDoc.Layers.Cast<VectorDraw.Professional.vdPrimaries.vdLayer>().Count(lr => lr.IsMeasurementLayer()));
                Assert.Same(doc, t.Sent<ProjectViewNotificationMessage>().Single(m => m.Code == ProjectViewNotificationCode.InitSheet).Data);
            }
        }

        static DevExpress.XtraBars.BarItemVisibility BarItemVisibilityNever() { return DevExpress.XtraBars.BarItemVisibility.Never; }

        [Fact]
        public void SheetLockedByAnotherUserOpensReadOnlyAndIsNeverWritten()
        {
            // Before start, adds a SheetLocks row for Walls and the first drawing under the user
            // "someone".
            using (var t = new TestProject(prepare: ds => ds.Tables["SheetLocks"].Rows.Add(TestProject.SheetGID(ds, "Walls"), ds.Tables["Drawings"].Rows[0]["DrawingGID"], "someone")))
            {
                // Captures the stored text before opening, to prove later that closing wrote
                // nothing.
                string saved = t.Proj.Sheets.Select(string.Format("SheetGID = '{0}'", t.SheetGID("Walls")))[0]["SheetDoc"].ToString();
                // Opening shows one "Warning" dialog, and the sheet opens read-only and names the
                // other user.
                Assert.Equal(new[] { "Warning" }, TestProject.Answer(DialogResult.OK, () => t.Open("Walls")));
                DocCtrl doc = t.Doc("Walls");
                Assert.True(((IDocCtrl)doc).FrmIsReadOnly);
                Assert.Equal("someone", doc.UserEditingSheet);
                Assert.Equal(DevExpress.XtraBars.BarItemVisibility.Always, doc.bsiExclamation__SheetIsRO.Visibility);

                // A change followed by close-and-save leaves the stored text unchanged and the
                // other user's lock in place.
                AddLine(doc);
                t.Send(SheetNotificationMessageCode.SheetCloseAndSaveChanges);
                Assert.Equal(saved, t.Proj.Sheets.Select(string.Format("SheetGID = '{0}'", t.SheetGID("Walls")))[0]["SheetDoc"].ToString());
                Assert.Equal("someone", t.Locks("Walls").Single()["UserName"]);
            }
        }

        static void AddLine(DocCtrl doc)
        {
            var line = new vdLine(doc.vdDoc, new gPoint(1, 1), new gPoint(2, 2));
            line.setDocumentDefaults();
            doc.vdDoc.Model.Entities.AddItem(line);
        }

        [Fact]
        public void ClosingTheWindowSavesTheSheetsIntoTheProjectFile()
        {
            string file;
            int figures;
            using (var t = new TestProject(start: true))
            {
                // Captures the file name before disposal deletes the folder.
                file = t.FileName;
                AddLine(t.Doc("Walls"));
                figures = t.Doc("Walls").vdDoc.Model.Entities.Count;
                // Closing the window saves the sheets and releases every lock.
                t.MainFrm.Close();
                Assert.Empty(t.Proj.ProjData.Tables["SheetLocks"].Rows);

                // A new ProjectDomain reads the file back, so an equal entity count proves the
                // added line was written.
                var reopened = new ProjectDomain(file);
                var doc = new vdDocument();
                reopened.ProjectDrawingsManagement.SheetFromDB(doc, t.SheetGID("Walls"), false, false);
                Assert.Equal(figures, doc.Model.Entities.Count);
                Assert.Empty(reopened.ProjData.Tables["SheetLocks"].Rows);
            }
        }

        [Fact]
        public void SheetLifecycleNotifications()
        {
            using (var t = new TestProject(start: true))
            {
                DocCtrl walls = t.Doc("Walls");
                // This spec names Walls as the target of the sheet messages below.
                var spec = new SheetSpecNtfMsg() { DocCtrl = walls };

                // LoadDoc reloads the sheet from the project data.
                AddLine(walls);
                int figures = walls.vdDoc.Model.Entities.Count;
                // LoadDoc replaces the drawing with the stored sheet, so the unsaved line is gone
                // and InitSheet is sent a second time.
                t.Send(SheetNotificationMessageCode.LoadDoc, spec);
                Assert.Equal(figures - 1, walls.vdDoc.Model.Entities.Count);
                Assert.Equal(2, t.Sent<ProjectViewNotificationMessage>().Count(m => m.Code == ProjectViewNotificationCode.InitSheet && m.Data == walls));

                // The application message sets the undo button from the actions list.
                walls.bbiUndo.Enabled = true;
                // The undo button is forced on first, so turning it off shows that the message
                // reset it from the empty actions list.
                ILVSLib.Notifications.NotificationsManager.SendNotification(new ApplicationNotificationMessage(ApplicationNotificationCode.Linuxtest));
                Assert.False(walls.bbiUndo.Enabled);

                // RollbackChanges releases the lock and announces the close; the other sheet keeps its lock.
                t.Send(SheetNotificationMessageCode.RollbackChanges, spec);
                // RollbackChanges releases only the Walls lock and sends
                // ActiveDocument_BeforeClose with the Walls DocCtrl.
                Assert.Empty(t.Locks("Walls"));
                Assert.Single(t.Locks("Openings"));
                Assert.Same(walls, t.Sent<ProjectViewNotificationMessage>().Single(m => m.Code == ProjectViewNotificationCode.ActiveDocument_BeforeClose).Data);
            }
        }
    }
}
