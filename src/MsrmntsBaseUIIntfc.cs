/*
 * Opens project sheets as document tabs and shows a drawings helper form, both in answer to
 * mediator requests. The static OpenSheet packs its arguments into a CREATE_DOC request sent
 * through the project's mediator, and IntfcExec answers such a request by calling the instance
 * OpenSheet. That method either builds a new DocCtrl tab from the sheet's row in the project's
 * Sheets table or brings an already open tab forward, and sends a sheet notification in either
 * case.
 */
using System;
using System.Data;
using bririzoLib;
using bririzoMediatorLib;
using ILVSLib;
using ILVSLib.Notifications;
using bririzoDrawings;
using bririzoMsrmntsBase;
using ILStandardLIB;
using VectorDraw.Professional.vdCollections;
using DevExpress.XtraEditors;
using HostServices;
using DevExpress.XtraBars;

namespace renleVio
{
    public class MsrmntsBaseUIIntfc : MediatorIntfc
    {
        /// <summary>
        /// Project domain given at construction; both the helper form and sheet opening work
        /// against it.
        /// </summary>
        protected IProjectDomainExt m_Proj;
        /// <summary>
        /// Created on the first OPEN_FORM request and reused on later ones.
        /// </summary>
        private DrawingsAuxFrm m_DrngsAuxFrm = null;

        /// <summary>
        /// The mediator's reply is cast to OpeningSheetResult, so whatever handles CREATE_DOC must
        /// return that type.
        /// </summary>
        public static OpeningSheetResult OpenSheet(IProjectDomainExt proj, string sheetGID, bool isNew, DrawingOperationMode dom)
        {            
            return (OpeningSheetResult)proj.MdtrExec(ProjMdtrActions.CREATE_DOC, new CreateDocCtrlPrms() { Proj = proj, SheetId = sheetGID, IsNew = isNew, Dom = dom }, false);
        }

        public MsrmntsBaseUIIntfc(MediatorBase mediatorBase, IProjectDomainExt proj)
            : base(mediatorBase)
        {
            m_Proj = proj;
        }

        /// <summary>
        /// Only CREATE_DOC returns a value; OPEN_FORM and any other action return null. For
        /// CREATE_DOC, prms must be a CreateDocCtrlPrms, since the 'as' cast otherwise yields null
        /// and reading SheetId throws.
        /// </summary>
        public override object IntfcExec(ProjMdtrActions actionId, object prms)
        {
            switch (actionId)
            {
                case ProjMdtrActions.CREATE_DOC:
                    CreateDocCtrlPrms createDocCtrlPrms = prms as CreateDocCtrlPrms;
                    return this.OpenSheet(createDocCtrlPrms.SheetId, createDocCtrlPrms.IsNew, createDocCtrlPrms.Dom);
                case ProjMdtrActions.OPEN_FORM:
                    ShowDrngsAuxFrm();
                    break;
            }
            return null;
        }

        private void ShowDrngsAuxFrm()
        {
            if (m_DrngsAuxFrm == null)
                m_DrngsAuxFrm = new DrawingsAuxFrm(m_Proj);
            m_DrngsAuxFrm.FrmShow(m_Proj.MainFrmOps.MainFrm as System.Windows.Forms.Form);
        }	    
        

        /// <summary> 
        /// Open a Drawing
        /// </summary>
        /// <param name="sheetGID">The sheet to open</param>
        /// <param name="isNew">True for a newly created Sheet</param>
        /// <param name="dom">The operation mode the Sheet must have, or undefined for any</param>
        /// <returns>Drawing Opened or Created or error.</returns>
         public OpeningSheetResult OpenSheet(string sheetGID, bool isNew, DrawingOperationMode dom)
         {
             // A sheet ID equal to the all-zero GUID string is rejected before any lookup or UI
             // work.
             if (sheetGID == Guid.Empty.ToString())
                 return OpeningSheetResult.Error;

             // An existing tab for this sheet decides between creating a new control and
             // activating the open one.
             DevExpress.XtraTab.XtraTabPage mySheetTab = m_Proj.ProjUI.DocsContainer.FormIsOpen(sheetGID);
             if (mySheetTab == null)
             {
                 DocCtrl docCtrl = null;
                 string drawingGID = "";
                 // The current cursor is saved so the finally block restores it on success, on the
                 // mode-mismatch return and on failure.
                 System.Windows.Forms.Cursor cs = System.Windows.Forms.Cursor.Current;
                 try
                 {
                     System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                     DataRow[] rows = m_Proj.Sheets.Select(String.Format("{0} = '{1}'", "SheetGID", sheetGID));
                     // Zero matches or duplicate matches go to ilLIB.ThrowExceptionSNH; if it
                     // throws, the catch block below handles it.
                     if (rows.Length != 1)
                         ilLIB.ThrowExceptionSNH("Doc not found -1");
                     // D_UNDEFINED accepts any stored mode. Otherwise, for example, a stored mode
                     // that differs from dom returns Error before any control is built.
                     if (dom != DrawingOperationMode.D_UNDEFINED && Convert.ToInt32(rows[0]["DRNGOperationMode"]) != (int)dom)                     
                         return OpeningSheetResult.Error;

                     // drawingGID is filled in only after the row is found, so the catch block
                     // unlocks the sheet only when its drawing is known.
                     drawingGID = rows[0]["DrawingGID"].ToString();
                     docCtrl = new DocCtrl(m_Proj, sheetGID, isNew);

                     docCtrl.Text = rows[0]["SheetTitle"].ToString();
                     // The control's mode comes from the stored row, not from dom.
                     docCtrl.InitOperationMode(ilStandardLIB.ObjectToEnum<DrawingOperationMode>(rows[0]["DRNGOperationMode"].ToString()));

                     mySheetTab = m_Proj.ProjUI.DocsContainer.AddUserControl(docCtrl, "");
                     docCtrl.AfterLoad();

                     mySheetTab.ShowCloseButton = DevExpress.Utils.DefaultBoolean.False;
                     
                     // Send it for sheet scope notifications that a sheet is opening.
                     NotificationsManager.SendNotification(new SheetNotificationMessage(DrawingNotificationCode.SheetOpening, m_Proj.ProjGID, new SheetSpecNtfMsg() { DocCtrl = docCtrl }));                     
                     return OpeningSheetResult.Success;
                 }
                 catch (Exception ex)
                 {
                     // Cleanup on failure: unlock the sheet, remove any tab already added together
                     // with its control, dispose the control, report the exception and return
                     // Error.
                     if (drawingGID != "") m_Proj.Services.UnLockSheet(m_Proj.ProjGID, new Guid(drawingGID), new Guid(sheetGID));
                     mySheetTab = m_Proj.ProjUI.DocsContainer.FormIsOpen(sheetGID);
                     if (mySheetTab != null)
                     {
                         var ctrl = m_Proj.ProjUI.DocsContainer.FormInTabPage(mySheetTab);
                         if (ctrl != null)
                         {
                             mySheetTab.Controls.Remove(ctrl);
                             m_Proj.ProjUI.DocsContainer.TabPages.Remove(mySheetTab);
                         }
                     }
                     if (docCtrl != null) docCtrl.Dispose();
                     ilLIB.HandleExceptions(ex, true, true);
                     return OpeningSheetResult.Error;
                 }
                 finally
                 {
                     System.Windows.Forms.Cursor.Current = cs;
                 }                 
             }
             else
             {
                 // If this sheet's control is already the active document, nothing is shown and no
                 // notification is sent.
                 if (m_Proj.ProjUI.DocsContainer.FormInTabPage(mySheetTab) == m_Proj.ProjUI.ActiveDocumentCtrl)
                     return OpeningSheetResult.AlreadyActive;

                 m_Proj.ProjUI.DocsContainer.ShowPage(sheetGID);
                 IDocCtrl docCtrl = null;
                 // A control is taken only when the selected page holds exactly one child.
                 // Otherwise docCtrl stays null and the notification carries null.
                 if (m_Proj.ProjUI.DocsContainer.SelectedTabPage != null && m_Proj.ProjUI.DocsContainer.SelectedTabPage.Controls.Count == 1)
                     docCtrl = m_Proj.ProjUI.DocsContainer.SelectedTabPage.Controls[0] as IDocCtrl;

                 // Send it for sheet scope notifications that a sheet has been activated.                    
                 NotificationsManager.SendNotification(new SheetNotificationMessage(DrawingNotificationCode.SheetActivated, m_Proj.ProjGID, new SheetSpecNtfMsg() { DocCtrl = (IMainCtrl)docCtrl }));
                 return OpeningSheetResult.AlreadyOpen;
             }
         }
    }
}
