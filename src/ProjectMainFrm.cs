/*
 * The main window of one open project: the constructor registers it as the project's UI and
 * main-frame operations, docks a tab container for the sheets beside a tree of the Sheets rows,
 * and sends project view notifications on first showing and on each tab change. Open sheets are
 * found by walking the tab pages and taking each page's form as a DocCtrl, passing over pages that
 * hold anything else. Keys go to the active sheet first, and closing unlocks the sheets before the
 * project is closed and saved.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using bririzoLib;
using bririzoMsrmntsBase;
using ILVSLib.Notifications;
using ILVSLib;
using VectorDraw.Professional.vdObjects;

namespace renleVio
{
    /// <summary>
    /// The main window: the tree panel on the left and the docs container with the open sheets on
    /// the right.
    /// </summary>
    public class ProjectMainFrm : Form, IMainFrm, IMainFrmOperations, IProjectUI, IProjectModuleMsrmnts2dUI
    {
        readonly ProjectDomain m_Proj;
        readonly toXtraTab m_DocsContainer = new toXtraTab();

        public ProjectMainFrm(ProjectDomain proj)
        {
            m_Proj = proj;
            // Once ProjUI is set, ProjectDomain's SaveDrawing handling can reach the tabs here;
            // while it is null, that notification saves nothing.
            m_Proj.ProjUI = this;
            m_Proj.MainFrmOps = this;

            Name = "ProjectMainFrm";
            Text = proj.ProjData.Tables["Project"].Rows[0]["ProjTitle"].ToString();
            Width = 1200;
            Height = 800;
            // The fill container is added before the left tree because WinForms lays out docked
            // controls from the last added back to the first, so the tree takes its 250 pixels and
            // the container gets the rest.
            m_DocsContainer.Dock = DockStyle.Fill;
            Controls.Add(m_DocsContainer);
            TreeCtrl = new Base2dTreeCtrl(this) { Dock = DockStyle.Left, Width = 250 };
            Controls.Add(TreeCtrl);
            // The tree panel lists the project's sheets, keyed by their Guids, the title shown.
            TreeCtrl.TreeList.KeyFieldName = "SheetGID";
            TreeCtrl.TreeList.Columns.AddRange(new[] { new DevExpress.XtraTreeList.Columns.TreeListColumn() { Name = "colSheetGID", FieldName = "SheetGID" },
                new DevExpress.XtraTreeList.Columns.TreeListColumn() { Name = "colSheetTitle", FieldName = "SheetTitle", Caption = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("SheetTitle"), VisibleIndex = 0 } });
            // new Guid throws on a SheetGID that is not a Guid, and the window is then not built.
            foreach (System.Data.DataRow row in m_Proj.Sheets.Rows)
                TreeCtrl.TreeList.AppendNode(new object[] { new Guid(row["SheetGID"].ToString()), row["SheetTitle"] }, null);
            Shown += (s, e) => NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.InitializeLayout, m_Proj.ProjGID, null));
            m_DocsContainer.SelectedPageChanged += (s, e) =>
                NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.SheetActivated, m_Proj.ProjGID, ActiveDocumentCtrl));
        }

        public Base2dTreeCtrl TreeCtrl { get; private set; }

        #region IMainFrmOperations
        public IMainFrm MainFrm { get { return this; } }
        public IProjectDomainExt Proj { get { return m_Proj; } }
        #endregion

        #region IProjectUI
        public toXtraTab DocsContainer { get { return m_DocsContainer; } }
        public object ActiveModule { get { return this; } }
        public Control ActiveDocumentCtrl { get { return m_DocsContainer.FormInTabPage(m_DocsContainer.SelectedTabPage); } }

        /// <summary>
        /// A sheet counts when its DRNGOperationMode, read as an int, shares a flag with dom. With
        /// dom holding flags A and B and the row holding B, the AND gives B, which is non-zero, so
        /// the sheet's vdDoc is added. A sheet without exactly one matching row is skipped.
        /// </summary>
        public List<vdDocument> GetOpenSheets(DrawingOperationMode dom, bool selectedOnly)
        {
            List<vdDocument> docs = new List<vdDocument>();
            foreach (DevExpress.XtraTab.XtraTabPage page in m_DocsContainer.TabPages)
            {
                DocCtrl docCtrl = m_DocsContainer.FormInTabPage(page) as DocCtrl;
                if (docCtrl == null || (selectedOnly && page != m_DocsContainer.SelectedTabPage)) continue;
                System.Data.DataRow[] rows = m_Proj.Sheets.Select(string.Format("SheetGID = '{0}'", docCtrl.SheetId));
                if (rows.Length == 1 && ((DrawingOperationMode)Convert.ToInt32(rows[0]["DRNGOperationMode"]) & dom) != 0) docs.Add(docCtrl.vdDoc);
            }
            return docs;
        }
        #endregion

        public IDocMsrmnts2dCtrl CurDocCtrl { get { return ActiveDocumentCtrl as IDocMsrmnts2dCtrl; } }

        /// <summary>
        /// The keys go to the active sheet first (DocCtrl.DoDocEvent); a key the sheet takes goes
        /// no further.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            DocCtrl docCtrl = ActiveDocumentCtrl as DocCtrl;
            // A key that DoDocEvent takes never reaches the base handling or the menu shortcuts.
            if (docCtrl != null && docCtrl.DoDocEvent(new KeyEventArgs(keyData))) return true;
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The open sheets are saved, unlocked and taken off the notification bus, the project is
        /// told it closes and its file is written.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The base call raises FormClosing; a handler that sets Cancel stops the close before
            // any sheet is touched.
            base.OnFormClosing(e);
            if (e.Cancel) return;
            NotificationsManager.SendNotification(new SheetNotificationMessage(SheetNotificationMessageCode.SheetCloseAndSaveChanges, m_Proj.ProjGID, null));
            foreach (DevExpress.XtraTab.XtraTabPage page in m_DocsContainer.TabPages)
            {
                DocCtrl docCtrl = m_DocsContainer.FormInTabPage(page) as DocCtrl;
                if (docCtrl == null) continue;
                // A control without a vdDoc is released with no unlock; a drawing or sheet id that
                // is not a Guid throws here.
                if (docCtrl.vdDoc != null)
                    m_Proj.Services.UnLockSheet(m_Proj.ProjGID, new Guid(vdDocumentExt.DrawingGID(docCtrl.vdDoc)), new Guid(docCtrl.SheetGID));
                NotificationsManager.RemoveFromListenersAndDispose(docCtrl);
            }
            // Close follows the release of every sheet; ProjectDomain answers it by leaving the
            // notification bus, and then ProjData is written.
            NotificationsManager.SendNotification(new ProjectDomainNotificationMessage(ProjectDomainNotificationCode.Close, m_Proj.ProjGID, null));
            m_Proj.Save();
        }
    }
}
