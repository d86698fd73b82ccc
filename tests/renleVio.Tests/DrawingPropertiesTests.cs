/*
 * Tests that drawing properties are asked for, stored and applied to open sheets. Each test builds
 * a fresh TestProject and answers its modal dialogs through TestProject.Answer, whose callback
 * fills the dialog's editors by control name before the given result is returned. The first test
 * opens a sheet whose drawing has no properties yet, and checks both the OK path and the Cancel
 * path. The second test edits one drawing through DrawingProperties.Edit. It then checks the
 * notification codes sent, and which open sheets change: the sheets of that drawing do, the sheet
 * of the other drawing does not.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using bririzoDrawings;
using bririzoLib;
using bririzoMediatorLib;
using ILVSLib;
using ILVSLib.Notifications;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdPrimaries;
using Xunit;

namespace renleVio.Tests
{
    public class DrawingPropertiesTests
    {
        /// <summary>
        /// Drawing GIDs. The "Rooms" sheet belongs to UpperFloor. "Walls" and "Openings" follow
        /// GroundFloor edits while "Rooms" does not.
        /// </summary>
        const string UpperFloor = "0ba8a5f5-b39b-4711-962f-68e0bf746357";
        const string GroundFloor = "8459fa6b-c82b-4c2f-baab-3c552e9e45f9";

        /// <summary>
        /// Searches child controls at every depth. Indexing [0] throws when no control has that
        /// name, which fails the test at that point.
        /// </summary>
        static T Editor<T>(Form f, string name) where T : Control
        {
            return (T)f.Controls.Find(name, true)[0];
        }

        [Fact]
        public void FirstOpenOfAVectorDrawingAsksItsProperties()
        {
            using (var t = new TestProject())
            {
                Assert.False(DrawingProperties.AreSet(t.Proj, UpperFloor));
                string message = null;
                // Exactly one dialog is expected, captioned "Drawing properties". Its label is
                // read and rotation and background are set before it is answered OK.
                Assert.Equal(new[] { "Drawing properties" }, TestProject.Answer(DialogResult.OK, () => Assert.Equal(OpeningSheetResult.Success, t.Open("Rooms")), f =>
                {
                    message = Editor<Label>(f, "lblMessage").Text;
                    Editor<NumericUpDown>(f, "seRotation").Value = 30;
                    Editor<Button>(f, "btnBackgroundColor").BackColor = Color.White;
                }));
                Assert.Equal("The drawing properties are not set.", message);
                Assert.True(DrawingProperties.AreSet(t.Proj, UpperFloor));
                IDrawingProperties props = DrawingProperties.Get(t.Proj, UpperFloor);
                Assert.Equal(30, props.RotationAngle);
                Assert.Equal(Color.White.ToArgb(), props.BackgroundColor.ToArgb());
                DocCtrl rooms = t.Doc("Rooms");
                // 30 degrees is stored as is, but the drawing holds radians: 30 × π/180 = π/6 ≈
                // 0.5236, compared to 9 decimals.
                Assert.Equal(Math.PI / 6, rooms.vdDoc.MainDrawing().Rotation, 9);
                // No scale is set in this project, so the drawing keeps scale 1.
                Assert.Equal(1, rooms.vdDoc.MainDrawing().Xscale);
                // Black and white on and off reloads the sheet: the drawing stays rotated.
                rooms.bbiBW.PerformClick();
                // The second click turns black and white off again. The reloaded sheet must
                // reapply both rotation and background from the stored properties.
                rooms.bbiBW.PerformClick();
                Assert.Equal(Math.PI / 6, rooms.vdDoc.MainDrawing().Rotation, 9);
                Assert.Equal(Color.White.ToArgb(), rooms.vdDoc.Palette.Background.ToArgb());
            }
            // A new project asks again, so the first block's saved values do not carry over.
            // Cancelling still marks the properties as set, with rotation 0 and a black
            // background.
            using (var t = new TestProject())
            {
                Assert.Single(TestProject.Answer(DialogResult.Cancel, () => Assert.Equal(OpeningSheetResult.Success, t.Open("Rooms"))));
                Assert.True(DrawingProperties.AreSet(t.Proj, UpperFloor));
                Assert.Equal(0, DrawingProperties.Get(t.Proj, UpperFloor).RotationAngle);
                Assert.Equal(Color.Black.ToArgb(), t.Doc("Rooms").vdDoc.Palette.Background.ToArgb());
                Assert.Equal(0, t.Doc("Rooms").vdDoc.MainDrawing().Rotation);
            }
        }

        /// <summary>
        /// Runs on the data set before the project loads. It gives every DrawingProperties row a
        /// scale reference 10 units long, ending at 10,0,0.
        /// </summary>
        static void ScaleSetOnTenMetres(System.Data.DataSet ds)
        {
            foreach (System.Data.DataRow row in ds.Tables["DrawingProperties"].Rows)
                if (row["PropName"].ToString() == "ScaleEndPt") row["PropValue"] = "10,0,0";
                else if (row["PropName"].ToString() == "ScaleLength") row["PropValue"] = "10";
        }

        /// <summary>
        /// Visible model figures on one layer: those marked Deleted are skipped.
        /// </summary>
        static vdFigure[] On(DocCtrl doc, string layer)
        {
            return doc.vdDoc.Model.Entities.Cast<vdFigure>().Where(f => !f.Deleted && f.Layer.Name == layer).ToArray();
        }

        [Fact]
        public void PropertyChangesReachTheDrawingsOpenSheets()
        {
            using (var t = new TestProject(prepare: ScaleSetOnTenMetres))
            {
                t.Open("Walls");
                t.Open("Openings");
                // Rooms' drawing has no properties yet, so opening it raises the properties
                // dialog, which is cancelled here.
                TestProject.Answer(DialogResult.Cancel, () => t.Open("Rooms"));
                DocCtrl walls = t.Doc("Walls"), openings = t.Doc("Openings"), rooms = t.Doc("Rooms");
                string wallsGID = t.SheetGID("Walls");
                // Opens the dialog for GroundFloor with the Walls sheet as context, fills it,
                // answers OK and returns what Edit returned.
                Func<Action<Form>, bool> edit = fill =>
                {
                    bool ok = false;
                    TestProject.Answer(DialogResult.OK, () => ok = DrawingProperties.Edit(t.Proj.OperationId, t.Proj, "DrawingGID=" + GroundFloor + ";SheetGID=" + wallsGID), fill);
                    return ok;
                };
                Func<SheetNotificationMessage> last = () => t.Sent<SheetNotificationMessage>().Last();

                // Scale, rotation (through the mediator), origin axes and scale dimension, placed through the insert.
                Assert.True(edit(f =>
                {
                    Editor<ComboBox>(f, "cbScale").SelectedItem = "1:100";
                    Editor<NumericUpDown>(f, "seRotation").Value = 90;
                    Editor<NumericUpDown>(f, "seOriginX").Value = 1;
                    Editor<CheckBox>(f, "ceShowOriginAxes").Checked = true;
                    Editor<CheckBox>(f, "ceShowScaleDimensions").Checked = true;
                }));
                // The code is a flag combination: one notification carries every change made in a
                // single edit.
                Assert.Equal(SheetNotificationMessageCode.ScaleChanged | SheetNotificationMessageCode.RotationAngleChanged | SheetNotificationMessageCode.ShowOriginAxes | SheetNotificationMessageCode.ShowScaleDimensions, last().Code);
                foreach (DocCtrl doc in new[] { walls, openings })
                {
                    Assert.Equal(100, doc.vdDoc.MainDrawing().Xscale);
                    Assert.Equal(Math.PI / 2, doc.vdDoc.MainDrawing().Rotation, 9);
                }
                // Rooms belongs to UpperFloor, so the GroundFloor scale does not reach it.
                Assert.Equal(1, rooms.vdDoc.MainDrawing().Xscale);
                var axes = On(walls, "OriginAxes").Cast<vdLine>().ToArray();
                Assert.Equal(2, axes.Length);
                Assert.Equal(100, axes[0].StartPoint.y, 6);
                Assert.Equal(220, axes[0].EndPoint.y, 6);
                Assert.Equal(-120, axes[1].EndPoint.x, 6);
                var dim = (vdDimension)On(walls, "ScaleDimensions").Single();
                // Consistent with the scale end point 10,0 taken 100 times (1:100) and turned 90
                // degrees: (1000, 0) becomes (0, 1000).
                Assert.Equal(1000, dim.DefPoint2.y, 6);
                Assert.Equal(0, dim.DefPoint2.x, 6);

                // Axes off, background, and the title by SheetId only.
                Assert.True(edit(f =>
                {
                    Editor<CheckBox>(f, "ceShowOriginAxes").Checked = false;
                    Editor<Button>(f, "btnBackgroundColor").BackColor = Color.White;
                    Editor<TextBox>(f, "teSheetTitle").Text = "Walls 2";
                }));
                // The last two notifications, in the order they were sent.
                var sent = t.Sent<SheetNotificationMessage>().Reverse().Take(2).Reverse().ToArray();
                Assert.Equal(SheetNotificationMessageCode.ShowOriginAxes | SheetNotificationMessageCode.BackgroundColorChanged, sent[0].Code);
                Assert.Equal(SheetNotificationMessageCode.SheetTitleChanged, sent[1].Code);
                // The title notification names no drawing (empty DrawingId), so only the Walls
                // sheet's tab changes.
                Assert.Equal(Guid.Empty, ((SheetSpecNtfMsg)sent[1].SheetSpec).DrawingId);
                Assert.Empty(On(walls, "OriginAxes"));
                Assert.Single(On(walls, "ScaleDimensions"));
                // Openings shares the GroundFloor drawing, so it gets the background set through
                // the Walls edit.
                Assert.Equal(Color.White.ToArgb(), openings.vdDoc.Palette.Background.ToArgb());
                Assert.Equal("Walls 2", walls.Parent.Text);
                Assert.Equal("Openings", openings.Parent.Text);
                // The new title is also written to the sheet's row in the project's Sheets table.
                Assert.Equal("Walls 2", t.Proj.Sheets.Select(string.Format("SheetGID = '{0}'", wallsGID))[0]["SheetTitle"]);

                // Nothing changed: nothing sent.
                int count = t.Sent<SheetNotificationMessage>().Count();
                // A null fill leaves every editor as loaded, so Edit must compare against the
                // stored values and send nothing.
                Assert.True(edit(null));
                Assert.Equal(count, t.Sent<SheetNotificationMessage>().Count());

                // The figures of one measurement instance (FigMINo) are highlighted.
                NotificationsManager.SendNotification(new SheetNotificationMessage(SheetNotificationMessageCode.HighlightMsrmntInstance, t.Proj.ProjGID,
                    new SheetSpecNtfMsg() { DocCtrl = rooms }, "MeasurementGID=ea8decea-664b-46d0-a02c-403bca6bb17d;InstanceId=1;Highlight=true"));
                // Window figures on Rooms, in model order: the first two belong to instance 1 and
                // are highlighted, the third is not.
                Assert.Equal(new[] { true, true, false }, On(rooms, "Windows").Select(f => f.HighLight));
            }
        }
    }
}
