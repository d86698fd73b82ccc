/*
 * Checks the main window's tree panel. Its TreeList shows one node per Sheets row and follows the
 * active tab. It exports to XLS, puts the focus back around a callout refresh, and handles right
 * clicks. Menu reads MainCtrl's private popup field ppMain by reflection. RightClick presses at
 * the middle of a row's bounds. Column widths outlive the project through the current user's
 * registry.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using ILVSLib;
using ILVSLib.Notifications;
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace renleVio.Tests
{
    public class TreePanelTests
    {
        [Fact]
        public void TreePanelListsTheSheetsFollowsTheTabsAndKeepsItsLayout()
        {
            using (var t = new TestProject(start: true))
            {
                // DoEvents lets queued window messages run before the tree is read.
                Application.DoEvents();
                TreeList tl = t.MainFrm.TreeCtrl.TreeList;
                // Nodes appear in the order of the Sheets rows.
                Assert.Equal(t.Proj.Sheets.Rows.Cast<DataRow>().Select(r => r["SheetTitle"]), tl.Nodes.Select(n => n["SheetTitle"]));
                // The focused node's key matches the current sheet's GID and moves to Walls once
                // Walls is opened.
                Assert.Equal(new Guid(t.MainFrm.CurDocCtrl.SheetGID), tl.FocusedNode[tl.KeyFieldName]);
                t.Open("Walls");
                Assert.Equal(new Guid(t.SheetGID("Walls")), tl.FocusedNode[tl.KeyFieldName]);
                Assert.Contains(Menu(t).ItemLinks, l => l.Item.Name == "ResetLayout");

                // Freezing the partition layer and sending RefreshMeasurement must announce that
                // measurement as not visible (IsVisible=0).
                t.Doc("Walls").vdDoc.Layers.FindName("Partition").Frozen = true;
                Send(t, ProjectViewNotificationCode.RefreshMeasurement, t.Doc("Walls"));
                Assert.Contains(t.Sent<ProjectViewNotificationMessage>(), m => m.Code == ProjectViewNotificationCode.MsrmntVisibilityChange
                    && (string)m.Data == "MSRMNTGID=0b30f73b-6461-4794-a2ca-226ac6ebe18a;IsVisible=0");
                // The width is set in the first project, whose disposal closes the window; the
                // second project must read the width back.
                tl.Columns["SheetTitle"].Width = 123;
            }
            // The finally deletes the saved layout key, so later runs start from the default
            // layout.
            try
            {
                using (var t = new TestProject(start: true))
                {
                    Application.DoEvents();
                    Assert.Equal(123, t.MainFrm.TreeCtrl.TreeList.Columns["SheetTitle"].Width);
                }
            }
            finally { Registry.CurrentUser.DeleteSubKeyTree(@"Software\renleVio\Obletix\ProjectMainFrm", false); }
        }

        [Fact]
        public void TreePanelExportHoldsTheCaptionRowAndTheSheetTitles()
        {
            using (var t = new TestProject())
            {
                TreeList tl = t.MainFrm.TreeCtrl.TreeList;
                // A child appended under the first node is exported right after the first title,
                // which is why it is inserted at index 1.
                tl.AppendNode(new object[] { Guid.NewGuid(), "child" }, tl.Nodes[0]);
                string file = Path.Combine(Path.GetDirectoryName(t.FileName), "tree.xls");
                t.MainFrm.TreeCtrl.ExportFormToXLS(file);

                IWorkbook wb;
                using (var fs = File.OpenRead(file))
                    wb = new HSSFWorkbook(fs);
                ISheet sheet = wb.GetSheet("tlMain");
                var titles = t.Proj.Sheets.Rows.Cast<DataRow>().Select(r => r["SheetTitle"].ToString()).ToList();
                titles.Insert(1, "child");
                // Row 0 holds only the caption "Sheet", rows 1 to LastRowNum hold the titles, and
                // the workbook holds two sheets.
                Assert.Equal(new[] { "Sheet" }, sheet.GetRow(0).Cells.Select(c => c.StringCellValue));
                Assert.Equal(titles, Enumerable.Range(1, sheet.LastRowNum).Select(i => sheet.GetRow(i).GetCell(0).StringCellValue));
                Assert.Equal(2, wb.NumberOfSheets);
            }
        }

        [Fact]
        public void CalloutRefreshPutsTheFocusBackOrOnTheFirstRow()
        {
            using (var t = new TestProject())
            {
                TreeList tl = t.MainFrm.TreeCtrl.TreeList;
                tl.FocusedNode = tl.Nodes[1];
                // Focus is taken at START and put back at END: row 1 is restored even though row 0
                // was focused in between.
                Send(t, ProjectViewNotificationCode.RefreshCalloutMeasurement, "START");
                tl.FocusedNode = tl.Nodes[0];
                Send(t, ProjectViewNotificationCode.RefreshCalloutMeasurement, "END");
                Assert.Same(tl.Nodes[1], tl.FocusedNode);

                Send(t, ProjectViewNotificationCode.RefreshCalloutMeasurement, "START");
                // When the remembered row is removed, END puts the focus on the first row.
                tl.Nodes.Remove(tl.Nodes[1]);
                Send(t, ProjectViewNotificationCode.RefreshCalloutMeasurement, "END");
                Assert.Same(tl.Nodes[0], tl.FocusedNode);
            }
        }

        [Fact]
        public void RightClickSelectsOnlyARowOutsideTheSelectionAndKeepsAMultiSelection()
        {
            using (var t = new TestProject())
            {
                TreeList tl = t.MainFrm.TreeCtrl.TreeList;
                tl.Selection.SelectNode(tl.Nodes[0]);
                tl.Selection.SelectNode(tl.Nodes[1]);
                // With rows 0 and 1 selected, a right click on row 1 keeps both selected and shows
                // the menu.
                RightClick(tl, 1);
                Assert.Equal(new[] { tl.Nodes[0], tl.Nodes[1] }, tl.Selection);
                Assert.True(Menu(t).Visible);

                tl.Selection.UnselectAll();
                tl.Selection.SelectNode(tl.Nodes[0]);
                // With only row 0 selected, a right click on row 1 selects and focuses row 1
                // alone.
                RightClick(tl, 1);
                Assert.Equal(new[] { tl.Nodes[1] }, tl.Selection);
                Assert.Same(tl.Nodes[1], tl.FocusedNode);
                Menu(t).HidePopup();
            }
        }

        static void Send(TestProject t, ProjectViewNotificationCode code, object data)
        {
            NotificationsManager.SendNotification(new ProjectViewNotificationMessage(code, t.Proj.ProjGID, data));
        }

        static PopupMenu Menu(TestProject t)
        {
            return (PopupMenu)typeof(MainCtrl).GetField("ppMain", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(t.MainFrm.TreeCtrl);
        }

        // A right mouse press on the row shown at the index.
        static void RightClick(TreeList tl, int row)
        {
            // The bounds come from the first child control taken as a TreeView. The press lands 2
            // pixels in from the left, at mid-height.
            Rectangle r = ((TreeView)tl.Controls[0]).Nodes[row].Bounds;
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(tl, new object[] { new MouseEventArgs(MouseButtons.Right, 1, r.X + 2, r.Y + r.Height / 2, 0) });
        }
    }
}
