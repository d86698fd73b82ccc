/*
 * Hosts one project sheet in a VectorDraw framed control, loads it from and saves it to the
 * project database, and routes drawing events to a pluggable measurement engine. The main
 * constructor calls InitCtrl, which subscribes to the control's document events. AfterLoad then
 * calls LoadDoc to fetch the sheet, lock it and set read-only mode. Most mouse, key, modify and
 * filter events go to m_DrngOperations, which InitOperationMode obtains through the project
 * mediator, so that call has to come before those events fire. HandleNotification receives project
 * messages, drops those aimed at other sheets, and acts on each flag bit of the message code.
 * SetButtons recomputes toolbar state from IsDrawing, read-only state and item categories.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Linq;
using DevExpress.XtraBars;
using ILStandardLIB;
using ILVSLib;
using HostServices;
using Licensing;
using VectorDraw.Render;
using VectorDraw.Geometry;
using VectorDraw.Actions;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.ActionUtilities;
using VectorDraw.Professional.ActionUtility;
using bririzoLib;
using bririzoDrawings;
using bririzoMsrmntsBase;
using bririzoMediatorLib;
using vdPropertyGrid;
using vdControls;
using Extensions;

namespace renleVio
{
    public partial class DocCtrl : DrngBaseUserControl, INotificationClient, IDrngControl, IDocMsrmnts2dCtrl, IDocCtrl, IMainCtrl
    {
        #region Data
        /// <summary>
        /// Cleared by SetToolTip and by DuplicateMsrmnt while a fixed prompt is shown; ResetToolTip
        /// sets it back from the ShowMeasurementHint application setting.
        /// </summary>
        public bool m_ControlTooltipInEvent = false;
        /// <summary>
        /// Doc_OnAfterModifyObject stores the modified object here and in the next field, then
        /// posts AfterModifyEvent. CommandLine_CommandExecute reads both when that command runs, so
        /// a second modification before then overwrites the first.
        /// </summary>
        object m_AfterModifyEventSender = null;
        string m_AfterModifyEventPropertyName = "";
        /// <summary>
        /// Name of the command posted to the command line so that handling of a modification runs
        /// after the modify event, not inside it.
        /// </summary>
        const string AfterModifyEvent = "AfterModifyEvent";
        /// <summary>
        /// Set when a RollbackChanges notification arrives; from then on Doc_OnActionJobLoop
        /// cancels the document's action loops.
        /// </summary>
        bool m_ShuttingDown = false;
        #endregion

        #region INotificationClient

        /// <summary>
        /// The osnap mode to return to while osnaps are switched off. SetOsnap receives it by ref,
        /// InitDoc(true) reads it from the document, and SaveDoc writes it back into a document
        /// whose mode is DISABLE before storing it.
        /// </summary>
        OsnapMode m_CurOsnapMode = OsnapMode.DISABLE;

        /// <summary>
        /// Identity used by the notification manager: an empty client id, the owning project's GID
        /// as group and the Sheet class.
        /// </summary>
        public Guid NtfctnClientId { get { return Guid.Empty; } }
        public Guid NtfctnGroupId { get { return Proj.ProjGID; } }
        public NotificationClientClass NtfctnClass { get { return NotificationClientClass.Sheet; } }

        #endregion

        /// <summary>
        /// Stored by the constructor; AfterLoad uses it to apply the drawing's background colour to
        /// a newly created sheet.
        /// </summary>
        bool m_IsNew = false;
        /// <summary>
        /// Resolved through Proj on each access rather than cached.
        /// </summary>
        IMainFrmOperations m_MainFrmOps { get { return Proj.MainFrmOps; } }
        IMainFrm MainFrm { get { return this.m_MainFrmOps.MainFrm; } }

        /// <summary>
        /// True when this control's parent is the selected tab page of the project's documents
        /// container; a null anywhere along that chain gives false. HandleNotification uses it so
        /// that ButtonsChanged refreshes only the visible sheet.
        /// </summary>
        bool IsSelected
        {
            get
            {
                if (this.m_MainFrmOps == null) return false;
                if (this.m_MainFrmOps.Proj == null) return false;
                if (this.m_MainFrmOps.Proj.ProjUI == null) return false;
                if (this.m_MainFrmOps.Proj.ProjUI.DocsContainer == null) return false;
                return this.m_MainFrmOps.Proj.ProjUI.DocsContainer.SelectedTabPage == this.Parent;
            }
        }

        /// <summary>
        /// Filled by CanLockData with whoever holds the lock when the sheet cannot be locked, then
        /// shown in the warning that AfterLoad displays.
        /// </summary>
        string m_UserEditingSheet = "";

        /// <summary>
        /// Passed by ref to SelectDrawingToCompare so the same form is reused. Its
        /// DrawingComparisonParameters.VisibleLayers is read back when comparison is switched off.
        /// </summary>
        SelectDrawingToCompareFrm m_SelectDrawingToCompareFrm = null;
        IDrawingsCompareFrm m_DrawingsCompareFrm = null;
        /// <summary>
        /// Created in InitCtrl. vdfcDoc_Resize checks it for null because the parameterless
        /// constructor never creates it.
        /// </summary>
        DrawingAerialView m_AerialView = null;
        /// <summary>
        /// Set by InitOperationMode and passed to DrngOperations.EnableButtons at the end of
        /// SetButtons.
        /// </summary>
        DrawingOperationMode m_DrngOperationsMode = default(DrawingOperationMode);
        /// <summary>
        /// Counts progress events so that vdDoc_OnProgress advances the bar on every fifth one
        /// only.
        /// </summary>
        int m_ProgressCntr = 0;
        /// <summary>
        /// True between the ActionStart and ActionEnd of a CmdPolyLine action; vdDoc_OnPrompt uses
        /// it to decide whether the Arc and Undo items can be enabled.
        /// </summary>
        bool m_IsPolyline = false;
        OperationModeBase m_DrngOperations = null;
        /// <summary>
        /// True while an auxiliary command runs (the move in DuplicateMsrmnt, the rectangle in
        /// GetRect). IsDrawing then reports a job in progress, which disables most buttons.
        /// </summary>
        bool m_InAuxAction = false;
        /// <summary>
        /// While non-null, BaseControl_vdMouseDown sends mouse downs here instead of to
        /// DrngOperations; bbiMsrmntInfo_ItemClick sets it only for the duration of its Execute
        /// call.
        /// </summary>
        IDrngAction m_DrngAction = null;

        #region Proj
        /// <summary>
        /// Set by InitCtrl. The parameterless constructor leaves it null, so Proj-based members
        /// such as OperationId and m_MainFrmOps fail on that instance.
        /// </summary>
        IProjectDomainExt m_Proj = null;
        public IProjectDomainExt Proj { get { return m_Proj; } }
        public override Guid OperationId { get { return this.Proj.OperationId; } }

        #endregion

        public IOperationModeBase DrngOperations { get { return m_DrngOperations; } }
        public string UserEditingSheet { get { return m_UserEditingSheet; } }
        public override string FrmCode { get { return SheetGID; } }
        public string SheetGID { get; set; }
        /// <summary>
        /// Parses SheetGID on each call; a SheetGID that is not a GUID string makes the Guid
        /// constructor throw.
        /// </summary>
        public Guid SheetId { get { return new Guid(SheetGID); } }
        public BarManager BarManager { get { return bmDoc; } }
        public vdFramedControl vdFrmdCtrl { get { return vdfcDoc; } }
        /// <summary>
        /// Root undo list created in InitCtrl. DeleteMeasurement parents its action to it,
        /// DuplicateMsrmnt nests a DuplicateMsrmntActionsList under it, and the Linuxtest
        /// notification enables Undo when it has items.
        /// </summary>
        public IActionsList m_ActionsList { get; set; }
        /// <summary>
        /// Loaded by LoadDoc only when still null, so a reload keeps the same instance and with it
        /// the black-and-white and layer-visibility state.
        /// </summary>
        public SheetFlags SheetFlags { get; set; }

        /// <summary>
        /// Explicit IDocCtrl implementation that forwards to the base class's read-only flag.
        /// </summary>
        bool IDocCtrl.FrmIsReadOnly
        {
            get { return base.FrmIsReadOnly; }
            set { base.FrmIsReadOnly = value; }
        }

        #region Initialize

        /// <summary>
        /// Builds only the layout; no project, sheet, aerial view or event wiring is set up.
        /// </summary>
        public DocCtrl() : base()
        {
            InitializeComponent();
        }

        public DocCtrl(IProjectDomainExt proj, string sheetGID, bool IsNew) : base()
        {
            InitializeComponent();
            InitCtrl(proj, sheetGID, IsNew);
        }

        /// <summary>
        /// BeginInvoke queues the select and focus on the message loop, so they run after the
        /// current UI work instead of during it.
        /// </summary>
        public void DoActivate() { BeginInvoke(new MethodInvoker(ActivateDocCtrl)); }
        void ActivateDocCtrl()
        {
            Select();
            Focus();
        }

        /// <summary>
        /// Order matters: the project, sheet id and undo list must exist before the controls are
        /// prepared, and the aerial view is created before any resize or redraw can reach it.
        /// </summary>
        void InitCtrl(IProjectDomainExt proj, string sheetGID, bool IsNew)
        {
            //--------------------------------
            m_Proj = proj;
            this.SheetGID = sheetGID;
            this.m_ActionsList = new ActionsList(null);
            this.PrepareControls(this.bmDoc, null, "", false);

            // The aerial view takes this control and is used by DocDraw, resize and the zoom track
            // bar handlers.
            m_AerialView = new DrawingAerialView(this);

            m_IsNew = IsNew;

            //---------------------------------
            vdfcDoc.vdGrid.PropertyValueChanged += new PropertyValueChangedDelegate(vdGrid_PropertyValueChanged);

            //----------------------------
            vdfcDoc.BaseControl.InitializeDocument += new VectorDraw.Professional.Control.InitializeDocumentEventHandler(BaseControl_InitializeDocument);
            // Pairs with InitializeDocument: that handler subscribes to the document-level events
            // and this one unsubscribes them.
            vdfcDoc.BaseControl.UnInitializeDocument += new VectorDraw.Professional.Control.UnInitializeDocumentEventHandler(BaseControl_UnInitializeDocument);
            vdfcDoc.BaseControl.vdMouseDown += new VectorDraw.Professional.Control.MouseDownEventHandler(BaseControl_vdMouseDown);
            vdfcDoc.BaseControl.vdKeyDown += new VectorDraw.Professional.Control.KeyDownEventHandler(BaseControl_vdKeyDown);
            vdfcDoc.BaseControl.vdDoubleClick += new VectorDraw.Professional.Control.DoubleClickEventHandler(BaseControl_vdDoubleClick);
            vdfcDoc.BaseControl.MouseLeave += new EventHandler(this.vdfcDoc_MouseLeave);
            vdfcDoc.CommandLine.CommandExecute += new VectorDraw.Professional.vdCommandLine.CommandExecuteEventHandler(CommandLine_CommandExecute);
            vdFramedControlExt.HideStyles(vdfcDoc, false);

            // The property-grid button is visible and pressed only in dev mode. The next statement
            // then shows or hides the grid from its Down state, so outside dev mode the grid
            // starts hidden.
            if (!ilLIB.DevMode)
            {
                this.bbiShowPropsWdw.Down = false;
                this.bbiShowPropsWdw.Visibility = BarItemVisibility.Never;
            }
            else
            {
                this.bbiShowPropsWdw.Down = true;
                this.bbiShowPropsWdw.Visibility = BarItemVisibility.Always;
            }
            // Applies the property-grid layout chosen above.
            vdfcDoc.SetLayoutStyle(vdFramedControl.LayoutStyle.PropertyGrid, this.bbiShowPropsWdw.Down);
            //-------------------------
            this.bbiRecording.Enabled = false;

            //-----------------------------
            CopyFormVisibleMeasurements = false;
            // Starts with the zoom-and-pan panel off, matching pcAerialView.Visible = false in the
            // layout.
            this.bbiShowZoomAndPan.Down = false;

            //-------------------------
            HandleVersions();

            // ResetToolTip checks vdDoc for null, which matters here because a document may not be
            // loaded yet.
            ResetToolTip();
            // Bars[2] is bar3, the status bar holding the progress text and bar, given the order
            // in which the layout adds the bars. It becomes visible only between ShowWaitFrm and
            // HideWaitFrm.
            this.bmDoc.Bars[2].Visible = false; //status bar invisible

            //-----------------------
            this.beiZoomAndPan.Edit.EditValueChanging +=
                new DevExpress.XtraEditors.Controls.ChangingEventHandler(Edit_EditValueChanging);

            //-------------------------
            SetButtonsVisibility();
        }

        /// <summary>
        /// Runs when the posted AfterModifyEvent command executes. The else belongs to the inner
        /// if, so other commands fall through untouched. A moved table insertion point saves the
        /// sheet at once; any other stored modification goes to DrngOperations and the command is
        /// reported as successful.
        /// </summary>
        void CommandLine_CommandExecute(string commandname, bool isDefaultImplemented, ref bool success)
        {
            if (commandname == DocCtrl.AfterModifyEvent)
                if (this.m_AfterModifyEventSender is vdAlcTable && string.Compare(this.m_AfterModifyEventPropertyName, "InsertionPoint") == 0)
                {
                    this.SaveDoc();
                }
                else
                {
                    DrngOperations.vdDoc_OnAfterModifyObject(this.m_AfterModifyEventSender, this.m_AfterModifyEventPropertyName);
                    success = true;
                }
        }

        /// <summary>
        /// Picks the measurement factory for the mode through the project mediator. The `as` cast
        /// leaves m_DrngOperations null if the mediator returns something else, and handlers that
        /// dereference DrngOperations without a check then fail.
        /// </summary>
        public void InitOperationMode(DrawingOperationMode dom)
        {
            switch (dom)
            {
                case DrawingOperationMode.com:
                    m_DrngOperations = Proj.MdtrExec(ProjMdtrActions.CommonMsrmtsFactoryGet, this, false) as OperationModeBase;
                    break;
                case DrawingOperationMode.x2d:
                    m_DrngOperations = Proj.MdtrExec(ProjMdtrActions.X2dMsrmtsFactoryGet, this, false) as OperationModeBase;
                    break;
                default:
                    // A mode other than com or x2d is reported through ThrowExceptionSNH; if that
                    // returns, the mode is still recorded below.
                    ilLIB.ThrowExceptionSNH(string.Format("Drawing operation not defined {0}", dom.ToString()));
                    break;
            }
            m_DrngOperationsMode = dom;
        }

        /// <summary>
        /// Shows activity rather than the reported percent. Every fifth event adds 1 to the bar and
        /// wraps to 0 at 100. For example, the 5th event sets 1, the 500th sets 100, and the 505th
        /// resets it to 0.
        /// </summary>
        void vdDoc_OnProgress(object sender, long percent, string jobDescription)
        {
            m_ProgressCntr++;
            if (m_ProgressCntr % 5 == 0)
            {
                if (System.Convert.ToInt32(bbiProgress.EditValue) >= 100)
                    bbiProgress.EditValue = 0;
                else
                    bbiProgress.EditValue = System.Convert.ToInt32(bbiProgress.EditValue) + 1;

                bbiProgress.Refresh();
            }
        }

        /// <summary>
        /// Shows the status bar with a solid blue bar at 0 and resets the event counter. It also
        /// turns on the document meter's RaiseOnPaint flag, which HideWaitFrm turns off again.
        /// </summary>
        void ShowWaitFrm()
        {
            vdDoc.MeterProgress.RaiseOnPaint = true;
            this.bmDoc.Bars[2].Visible = true;//status bar 
            this.bbiProgress.EditValue = 0;
            var bbiProgress_RepoItm = this.bbiProgress.Edit as DevExpress.XtraEditors.Repository.RepositoryItemProgressBar;
            bbiProgress_RepoItm.ProgressViewStyle = DevExpress.XtraEditors.Controls.ProgressViewStyle.Solid;
            bbiProgress_RepoItm.StartColor = Color.Blue;
            bbiProgress_RepoItm.EndColor = Color.Blue;

            m_ProgressCntr = 0;
            this.bbiProgress.Refresh();
        }
        void HideWaitFrm()
        {
            vdDoc.MeterProgress.RaiseOnPaint = false;
            this.bmDoc.Bars[2].Visible = false;//status bar 
        }

        /// <summary>
        /// Forwards a toolbar click to the operation mode. Clicks with no item, or made before
        /// InitOperationMode has supplied an operation mode, are ignored.
        /// </summary>
        public void HandleOperationModeButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (e.Item == null) return;
            if (DrngOperations != null) DrngOperations.HandleButton(sender, e);
        }

        /// <summary>
        /// Hands the control and its bar manager to the library's XLS export.
        /// </summary>
        public override void ExportFormToXLS(string XLSFilename)
        {
            ilLIB.ExportFormControls(XLSFilename, this, this.bmDoc);
        }

        /// <summary>
        /// Hides toolbar items whose licensed feature is missing. SetButtons touches only items
        /// whose visibility is Always, so hidden items stay out of its enable logic. The DrgnTools
        /// feature alone gates three buttons.
        /// </summary>
        void HandleVersions()
        {
            //bbiLayers
            this.bbiLayers.Visibility = LicenseController.FeatureSupported(LicenseController.DrgnTools) ?
                DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;

            //bbiOsnaps
            this.bbiOsnaps.Visibility = LicenseController.FeatureSupported(LicenseController.DrgnTools) ?
                DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;

            //bbiZoomWindow
            this.bbiZoomWindow.Visibility = LicenseController.FeatureSupported(LicenseController.DrgnTools) ?
                DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;

            //bbiExport
            this.bbiExport.Visibility = LicenseController.FeatureSupported(LicenseController.ExportDrgn) ?
                DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;

            //bbiExtraMeasurement
            bbiExtraMeasurement.Visibility = LicenseController.FeatureSupported(LicenseController.CustomMeasurements) ? 
                DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;

            //bbiShowZoomAndPan
            bbiShowZoomAndPan.Visibility = LicenseController.FeatureSupported(LicenseController.ZoomAndPan) ? 
                DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;

            //bbiView3d
            bbiView3d.Visibility = LicenseController.FeatureSupported(LicenseController.View3d) ? 
                DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;
        }

        /// <summary>
        /// After changing the flag, asks the project to refresh buttons so that IsDrawing, and with
        /// it the toolbar state, reflects the auxiliary command.
        /// </summary>
        public void SetAuxAction(bool val)
        {
            m_InAuxAction = val;
            Notify.SetButtons(Proj.ProjGID);
        }

        /// <summary>
        /// Loads the sheet into the document and prepares it for editing. With isReload the
        /// status-bar progress is shown here; AfterLoad shows its own around the first load. The
        /// finally block restores the cursor and hides the bar even when loading throws.
        /// </summary>
        void LoadDoc(bool isReload)
        {
            Cursor savedCursor = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                if (isReload) ShowWaitFrm();
                // A sheet missing from the database raises the SheetNotFound resource exception;
                // the finally block still runs.
                if (Proj.ProjectDrawingsManagement.SheetFromDB(vdDoc, SheetGID, false, true) == null) ilLIB.MessageExceptionRsrc("SheetNotFound");

                if (this.SheetFlags == null) this.SheetFlags = bririzoLib.SheetFlags.Load(m_Proj, SheetId, vdDoc);
                this.InitVDControl(vdfcDoc);

                // Clears the read-only marker, locks the sheet, then asks whether its data can be
                // locked. Read-only mode is the negation of that answer, and m_UserEditingSheet
                // receives the user who holds the lock.
                this.bsiExclamation__SheetIsRO.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                Proj.Services.LockSheet(Proj.ProjGID, new Guid(vdDocumentExt.DrawingGID(vdDoc)), new Guid(SheetGID), true);
                this.FrmIsReadOnly =
                    !Proj.Services.CanLockData(
                        DataItem.ditSheetData,
                        Proj.Services.DocCode(Proj.ProjGID, new Guid(vdDocumentExt.DrawingGID(vdDoc)), new Guid(SheetGID)),
                        ref m_UserEditingSheet
                    );
                if (this.FrmIsReadOnly) this.bsiExclamation__SheetIsRO.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;

                // Passing true makes InitDoc read the stored osnap mode into m_CurOsnapMode, which
                // is not done when a document is merely initialised.
                InitDoc(true);

                MeasurementSettings.PrepareDoc(vdDoc);
                vdDoc.Palette.Background = vdDocumentExt.DrawingPropsOfSheet(vdDoc, this.Proj).BackgroundColor;

                vdDocumentExt.DrawOriginAxes(vdDoc, Proj);
                vdDocumentExt.DrawScaleDimensions(vdDoc, Proj, true);

                // Polar tracking is switched on for sheets whose drawing is not a vector drawing
                // and set to fine angles otherwise (see SetPolarTrackMode).
                SetPolarTrackMode(!vdDocumentExt.DrngOfSheetIsVector(vdDoc), false);
                if (this.SheetFlags.IsBW) SetDocBackgroundColor(this.SheetFlags.IsBW);
                this.SheetFlags.SetLayersVisibility(vdDoc, true);
                // Measurement-layer filtering happens only on the first load; a reload keeps the
                // visibility the user has set.
                if (!isReload) SetMeasurementsVisibility();

                Proj.ProjectDrawingsManagement.m_Drawings.SetDocMode(vdDoc, !this.FrmIsReadOnly);

                // A reload, or a sheet without measurements, is zoomed to extents and redrawn; a
                // first load of a sheet with measurements keeps its stored view.
                if (isReload || (!vdDocumentExt.HasMeasurements(vdDoc))) { vdDoc.ZoomExtents(); DocDraw(); }

                // The aerial picture box takes the drawing's background colour so it matches the
                // main view.
                pbAerialView.BackColor = vdDoc.Palette.Background;
                pbAerialView.Update();

                //Active Showing
                Notifications.NotificationsManager.SendNotification(
                    new ProjectViewNotificationMessage(ProjectViewNotificationCode.InitSheet, this.Proj.ProjGID, this));
            }
            finally
            {
                Cursor.Current = savedCursor;
                if (isReload) HideWaitFrm();
            }
        }

        /// <summary>
        /// Does nothing for read-only sheets or when no document is loaded. Otherwise it prepares
        /// the document and writes it to the database under this sheet's id.
        /// </summary>
        public void SaveDoc()
        {
            if (this.FrmIsReadOnly || vdDoc == null) return;

            //Return measurements layers visibility
            if (vdDoc.osnapMode == OsnapMode.DISABLE) vdDoc.osnapMode = m_CurOsnapMode;
            // Highlighting is cleared before saving, so highlighted figures are not stored that
            // way.
            vdDocumentExt.ClearHighlighted(vdDoc);

            Proj.ProjectDrawingsManagement.DocToDB(new Guid(SheetGID), vdDoc, null);
        }

        /// <summary>
        /// First load after the control is shown. DoEvents lets pending UI messages run before the
        /// long load. After loading it warns when the sheet is locked by another user and refreshes
        /// the project buttons. Outside the try block, an editable sheet whose drawing has no
        /// properties is taken through the drawing-properties step.
        /// </summary>
        public void AfterLoad()
        {
            Cursor savedCursor = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                Application.DoEvents();
                ShowWaitFrm();
                LoadDoc(false);
                // Puts the wait cursor back for the remaining steps after LoadDoc's own finally
                // has restored the cursor.
                Cursor.Current = Cursors.WaitCursor;
                if (m_IsNew) vdDoc.Palette.Background = vdDocumentExt.DrawingPropsOfSheet(vdDoc, this.Proj).BackgroundColor;

                if (this.FrmIsReadOnly) 
                    DevExpress.XtraEditors.XtraMessageBox.Show(string.Format(ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("DataAreLocked"), m_UserEditingSheet), 
                        "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                //Prepare buttons
                Notify.SetButtons(Proj.ProjGID);
            }
            finally
            {
                Cursor.Current = savedCursor;
                HideWaitFrm();
            }
            //Show drawings properties dialog box if drawing properties are not set
            if (!FrmIsReadOnly)
            {
                // For a drawing type other than dtNonVector the properties dialog opens with
                // MsgCode=1 and an empty sheet id; for dtNonVector a resource message is shown
                // instead.
                if (!DrawingProperties.AreSet(Proj, vdDocumentExt.DrawingGID(vdDoc)))
                {
                    var drngGID = vdDocumentExt.DrawingGID(vdDoc);
                    var drngType = (DrawingType)Proj.Services.ProjectsHostServices.GetDrawingType(new Guid(drngGID));
                    if (drngType != DrawingType.dtNonVector)
                    {
                        var dlgParams = string.Format("DrawingGID={0};SheetGID={1};MsgCode=1", vdDocumentExt.DrawingGID(vdDoc), "");
                        bririzoDrawings.DrawingProperties.Edit(OperationId, Proj, dlgParams);
                    }
                    else
                        ilStandardMessageFrm.ShowMessage("NewDoc", "", ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("NewVectorDocMsg") + "\r\n" + ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("SpecifyOrigin"), true);

                    // If the properties are still not set (the dialog was cancelled, or the
                    // message path was taken), default values for the drawing type are stored so
                    // the check does not fire again.
                    if (!DrawingProperties.AreSet(Proj, vdDocumentExt.DrawingGID(vdDoc)))
                        DrawingProperties.StoreDefaultValues(Proj, drngType, drngGID);
                }
            }
        }

        /// <summary>
        /// A layer counts as showable when it is a measurement layer and the drawings manager says
        /// it belongs to a 2D or rebar owner.
        /// </summary>
        bool LrCanBeShown(vdLayer lr)
        {
            return lr.IsMeasurementLayer()
                && 
                Proj.ProjectDrawingsManagement.BelongsToOwner2dOrRebars(lr);
        }

        //-----------------------
        public void HSLayer(vdLayer lr, bool HideLayer)
        {
            // Freezes (hides) or thaws (shows) one layer. File permissions are raised to Full for
            // the change and restored in the finally block. For a measurement layer the finally
            // block also sends a visibility notification with IsVisible 0 or 1, even when the
            // early return below skips the change.
            if (lr == null) return;
            vdDocument doc = lr.Document;

            VectorDraw.Professional.vdObjects.vdFileProperties.FilePermissionsEnum FilePermissions_Saved = doc.FileProperties.FilePermissions;
            try
            {
                doc.FileProperties.FilePermissions = VectorDraw.Professional.vdObjects.vdFileProperties.FilePermissionsEnum.Full;
                // The layer is already in the requested state, so nothing changes; the finally
                // block still restores permissions and sends the notification.
                if (lr.IsFrozen() == HideLayer) return;

                try
                {
                    // Hiding the active layer would leave a frozen active layer, which
                    // Doc_OnBeforeModifyObject refuses. So the document's empty layer is thawed
                    // and made active first; that inner call recurses only one level.
                    if (HideLayer && (lr == doc.ActiveLayer))
                    {
                        HSLayer(doc.EmptyLayer(), false);
                        doc.ActiveLayer = doc.EmptyLayer();
                    }
                    lr.SetFrozen(HideLayer, true, true);
                    SheetFlags.UpdateLayerVisibility(lr);
                }
                catch (Exception ex)
                {
                    // Any failure is rethrown through ThrowExceptionSNH with the layer name, the
                    // requested state and the original message.
                    ilLIB.ThrowExceptionSNH(string.Format("Setting layer '{0}' to '{1}' failed ({2})", lr.Name, HideLayer, ex.Message));
                }
            }
            finally
            {
                doc.FileProperties.FilePermissions = FilePermissions_Saved;
                if (lr.IsMeasurementLayer())
                    Notifications.NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.MsrmntVisibilityChange, Proj.ProjGID,
                        string.Format("MSRMNTGID={0};IsVisible={1}", lr.MeasurementGID(), HideLayer ? "0" : "1")));
            }
        }

        /// <summary>
        /// Looks the layer up by its MSRMNTGID extended property. It returns false when no layer
        /// matches or the layer is already in the requested state; otherwise it changes visibility,
        /// redraws and returns true.
        /// </summary>
        public bool SetLayerVisibility(string Id, bool ShowLayer)
        {
            vdLayer lr = vdDocumentExt.GetLayerOnXProp(vdDoc, "MSRMNTGID", Id);

            if (lr == null) return false;
            if (lr.IsFrozen() == !ShowLayer) return false;
            HSLayer(lr, !ShowLayer);
            DocDraw();
            return true;
        }

        /// <summary>
        /// Without an id it only reports the current state of each measurement layer and changes
        /// nothing. With an id, SetLayerVisibility may already notify through HSLayer before the
        /// notification below is sent, so listeners can receive the same state twice.
        /// </summary>
        public void MsrmntVisibilityNotification(string msrmntId = null, bool set2Visible = true)
        {
            //If msrmntId == null || msrmntId == ""
            //send notification for all measurements with appropariate values for "set2Visible"
            //If msrmntId != null && msrmntId != ""
            //send notification only for the meas. with the specified id
            if (string.IsNullOrEmpty(msrmntId))
            {
                foreach (vdLayer lr in vdDocumentExt.GetMsrmntLayers(vdDoc, Proj.ProjectDrawingsManagement, false))
                    Notifications.NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.MsrmntVisibilityChange, Proj.ProjGID,
                        string.Format("MSRMNTGID={0};IsVisible={1}", lr.MeasurementGID(), !lr.Frozen ? "1" : "0")));
            }
            else
            {
                SetLayerVisibility(msrmntId, set2Visible);
                Notifications.NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.MsrmntVisibilityChange, Proj.ProjGID,
                    string.Format("MSRMNTGID={0};IsVisible={1}", msrmntId, set2Visible ? "1" : "0")));
            }
        }

        /// <summary>
        /// Layer 0 is thawed and made active first, so hiding measurement layers never hits the
        /// active layer. Deleted and non-measurement layers are skipped, and measurement layers
        /// that fail LrCanBeShown are hidden; the rest keep their stored state.
        /// </summary>
        void SetMeasurementsVisibility()
        {
            HSLayer(vdDoc.Layer0(), false);
            DocAL = vdDoc.Layer0();

            foreach (vdLayer lr in vdDoc.Layers)
            {
                if (lr.Deleted) continue;

                if (!lr.IsMeasurementLayer()) continue;

                if (!LrCanBeShown(lr))
                    HSLayer(lr, true);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// DrngOperations is dereferenced without a null check, so this handler expects
        /// InitOperationMode to have run.
        /// </summary>
        private void BaseControl_vdDoubleClick(EventArgs e, ref bool cancel)
        {
            DrngOperations.BaseControl_vdDoubleClick(e, ref cancel);
        }

        /// <summary>
        /// Any value edited in the property grid triggers a redraw so the change shows at once.
        /// </summary>
        void vdGrid_PropertyValueChanged(string propertyName, ref object OldValue)
        {
            DocDraw();
        }

        /// <summary>
        /// Called when the control initialises a document. It subscribes the control's after-open
        /// and after-new events and, if a document is active, the document's modify, action,
        /// tooltip, progress and prompt events. InitDoc(false) then applies display settings but
        /// leaves osnap settings to LoadDoc.
        /// </summary>
        void BaseControl_InitializeDocument(VectorDraw.Professional.vdObjects.vdDocument document)
        {
            vdfcDoc.BaseControl.AfterOpenDocument += new VectorDraw.Professional.Control.AfterOpenDocumentEventHandler(BaseControl_AfterOpenDocument);
            vdfcDoc.BaseControl.AfterNewDocument += new VectorDraw.Professional.Control.AfterNewDocumentEventHandler(BaseControl_AfterNewDocument);

            if (vdDoc != null)
            {
                vdDoc.OnActionJobLoop += new vdDocument.ActionJobLoopEventHandler(Doc_OnActionJobLoop);
                vdDoc.OnAfterModifyObject += new vdDocument.AfterModifyObjectEventHandler(Doc_OnAfterModifyObject);
                vdDoc.OnBeforeModifyObject += new vdDocument.BeforeModifyObjectEventHandler(Doc_OnBeforeModifyObject);
                vdDoc.FilterActionPoint += new vdDocument.FilterActionPointEventHandler(Doc_FilterActionPoint);
                vdDoc.OnActionJobLoopEx += new vdDocument.ActionJobLoopExEventHandler(Doc_OnActionJobLoopEx);
                vdDoc.OnFigureMouseOver += new vdDocument.FigureMouseOverEventHandler(activeDoc_OnFigureMouseOver);
                vdDocumentExt.PrepareOnFigureMouseOverEvent(vdDoc);
                vdDoc.OnPolarTrackToolTip += new vdDocument.PolarTrackToolTipEventHandler(activeDoc_OnPolarTrackToolTip);
                vdDoc.OnProgress += new VectorDraw.Professional.Utilities.ProgressEventHandler(vdDoc_OnProgress);
                vdDoc.ActionStart += new vdDocument.ActionStartEventHandler(vdDoc_ActionStart);
                vdDoc.ActionEnd += new vdDocument.ActionEndEventHandler(vdDoc_ActionEnd);

                vdDoc.OnPrompt += new vdDocument.PromptEventHandler(vdDoc_OnPrompt);
            }
            InitDoc(false);
        }
        /// <summary>
        /// Arc and Undo are disabled on every prompt and re-enabled only while a polyline is being
        /// drawn and the prompt lists those options. IndexOf must be greater than 0, so a keyword
        /// at the very start of the prompt does not count. For example, a prompt reading "Next
        /// point [Arc,Line,Undo]" enables both items.
        /// </summary>
        void vdDoc_OnPrompt(object sender, ref string promptstr)
        {
            bbiDrawingArc.Enabled = false;
            bbiUndo.Enabled = false;
            if (m_IsPolyline)
            {
                if (promptstr.IndexOf("Arc,", StringComparison.InvariantCultureIgnoreCase) > 0
                    || promptstr.IndexOf(",Line,", StringComparison.InvariantCultureIgnoreCase) > 0)
                    bbiDrawingArc.Enabled = true;
                if (promptstr.IndexOf("Undo", StringComparison.InvariantCultureIgnoreCase) > 0)
                    bbiUndo.Enabled = true;
            }
        }
        /// <summary>
        /// Pairs with vdDoc_ActionStart; the action name is compared case-insensitively.
        /// </summary>
        void vdDoc_ActionEnd(object sender, string actionName)
        {
            if (string.Compare(actionName, "CmdPolyLine", true) == 0) m_IsPolyline = false;
        }

        void vdDoc_ActionStart(object sender, string actionName, ref bool cancel)
        {
            if (string.Compare(actionName, "CmdPolyLine", true) == 0) m_IsPolyline = true;
        }

        /// <summary>
        /// During a measurement the tooltip shows the 2D distance from the reference point, rounded
        /// to the sheet's DecimalsNo. For example, 12.3456 with 2 decimals shows "12.35". Outside a
        /// measurement it is blank.
        /// </summary>
        void activeDoc_OnPolarTrackToolTip(object sender, gPoint referencePoint, gPoint currentPoint, ref string tooltipText, ref bool cancel)
        {
            if (DrngOperations.InMeasurement)
                tooltipText = Math.Abs(Math.Round(currentPoint.Distance2D(referencePoint), vdDocumentExt.DrawingPropsOfSheet(vdDoc, Proj).DecimalsNo)).ToString();
            else
                tooltipText = "";
        }

        /// <summary>
        /// Mirrors BaseControl_InitializeDocument. New delegate instances still remove the earlier
        /// handlers because delegate equality compares target and method.
        /// </summary>
        void BaseControl_UnInitializeDocument(vdDocument document)
        {
            vdfcDoc.BaseControl.AfterOpenDocument -= new VectorDraw.Professional.Control.AfterOpenDocumentEventHandler(BaseControl_AfterOpenDocument);
            vdfcDoc.BaseControl.AfterNewDocument -= new VectorDraw.Professional.Control.AfterNewDocumentEventHandler(BaseControl_AfterNewDocument);
            if (vdDoc != null)
            {
                vdDoc.OnActionJobLoop -= new vdDocument.ActionJobLoopEventHandler(Doc_OnActionJobLoop);
                vdDoc.OnAfterModifyObject -= new vdDocument.AfterModifyObjectEventHandler(Doc_OnAfterModifyObject);
                vdDoc.OnBeforeModifyObject -= new vdDocument.BeforeModifyObjectEventHandler(Doc_OnBeforeModifyObject);
                vdDoc.FilterActionPoint -= new vdDocument.FilterActionPointEventHandler(Doc_FilterActionPoint);
                vdDoc.OnActionJobLoopEx -= new vdDocument.ActionJobLoopExEventHandler(Doc_OnActionJobLoopEx);
                vdDoc.OnFigureMouseOver -= new vdDocument.FigureMouseOverEventHandler(activeDoc_OnFigureMouseOver);
                vdDoc.OnPolarTrackToolTip -= new vdDocument.PolarTrackToolTipEventHandler(activeDoc_OnPolarTrackToolTip);
                vdDoc.OnProgress -= new VectorDraw.Professional.Utilities.ProgressEventHandler(vdDoc_OnProgress);
                vdDoc.ActionStart -= new vdDocument.ActionStartEventHandler(vdDoc_ActionStart);
                vdDoc.ActionEnd -= new vdDocument.ActionEndEventHandler(vdDoc_ActionEnd);

                vdDoc.OnPrompt -= new vdDocument.PromptEventHandler(vdDoc_OnPrompt);
            }
        }

        /// <summary>
        /// The property grid is filled only while its button is down; buttons are refreshed and the
        /// measurement's node in the project view is focused.
        /// </summary>
        public void SetSelectedObject(object obj)
        {
            if (bbiShowPropsWdw.Down) vdfcDoc.vdGrid.SelectedObject = obj;
            SetButtons();

            FocusMsrmnt(obj);
        }

        /// <summary>
        /// For a selection collection the first entity stands in for the whole selection. Nothing
        /// is sent when there is no figure or its layer is not a measurement layer.
        /// </summary>
        void FocusMsrmnt(object obj)
        {
            vdFigure fig = obj as vdFigure;
            vdEntities figs = obj as vdEntities;
            if (figs != null && figs.Count > 0)
                fig = figs[0];
            if (fig == null) return;
            //Fires focus to msrmnt node
            if (!fig.Layer.IsMeasurementLayer()) return;

            Notifications.NotificationsManager.SendNotification(
                new ProjectViewNotificationMessage(ProjectViewNotificationCode.FocusToNode, Proj.ProjGID,
                    new pncFocusNodeInfo() { FocusToNodeId = DrngOperations.GetFigureFocusId(fig) }));
        }

        /// <summary>
        /// F3 is handled here rather than by the operation mode. The bool passed to SetOsnap is
        /// true exactly when osnaps are currently on, and afterwards the bbiDisableOsnaps button
        /// mirrors whether the mode is DISABLE. Other keys go to DrngOperations.
        /// </summary>
        void BaseControl_vdKeyDown(System.Windows.Forms.KeyEventArgs e, ref bool cancel)
        {
            //Keyboard Shortcuts
            //F3 - Toggle off / reset Osnap modes
            if (e.KeyData == Keys.F3)
            {
                vdDocumentExt.SetOsnap(vdDoc, vdDoc.osnapMode != OsnapMode.DISABLE, ref m_CurOsnapMode);
                bbiDisableOsnaps.Down = vdDoc.osnapMode == OsnapMode.DISABLE;
            }
            else
                DrngOperations.BaseControl_vdKeyDown(e, ref cancel);
        }

        /// <summary>
        /// A temporary drawing action such as MsrmntInfo takes mouse downs ahead of the operation
        /// mode.
        /// </summary>
        public void BaseControl_vdMouseDown(System.Windows.Forms.MouseEventArgs e, ref bool cancel)
        {
            if (m_DrngAction != null)
                m_DrngAction.HandleMouseDown(e, ref cancel);
            else
                DrngOperations.BaseControl_vdMouseDown(e, ref cancel);
        }

        /// <summary>
        /// After a new document the aerial picture box is rebuilt with true; after opening one it
        /// is rebuilt with false.
        /// </summary>
        void BaseControl_AfterNewDocument(object sender)
        {
            m_AerialView.UpdatePictureBox(true);
        }

        private void BaseControl_AfterOpenDocument(object sender)
        {
            vdDocument doc = this.vdDoc;
            // A curve resolution of 2000 is set on each opened document before the aerial view is
            // refreshed.
            doc.GlobalRenderProperties.CurveResolution = 2000;
            m_AerialView.UpdatePictureBox(false);
        }
        #endregion

        #region vdDocument
        //-----------------
        public vdDocument vdDoc
        {
            // The framed control's active document; it can be null before a document exists, and
            // many members use it without a check.
            get { return vdfcDoc.BaseControl.ActiveDocument; }
        }

        //-----------------
        public vdLayer DocAL
        {
            //Active Layer
            get { return vdDoc.ActiveLayer; }
            // The setter assigns only when the layer differs, so setting the current layer again
            // causes no assignment.
            set { vdDocument doc = vdDoc; if (doc.ActiveLayer != value) doc.ActiveLayer = value; }
        }

        /// <summary>
        /// Applies the sheet's fixed display settings: osnaps (when setOsnaps), cross-point osnaps,
        /// no auto grips or UCS axis, square pen caps, a 10,10 tooltip offset, the Model layout and
        /// hidden printer paper. The checks before the last two avoid assignments that change
        /// nothing.
        /// </summary>
        void InitDoc(bool setOsnaps)
        {
            if (vdDoc != null)
            {
                if (setOsnaps)
                {
                    //Osnap settings
                    m_CurOsnapMode = (OsnapMode)vdDocumentExt.GetOsnapMode(vdDoc);
                    // Writes the remembered mode back into the document through SetOsnap. The two
                    // lines that follow keep the mode when it changes and clear the document's own
                    // key for the osnap dialog.
                    vdDocumentExt.SetOsnap(vdDoc, false, ref m_CurOsnapMode);
                    vdDoc.OsnapModePreserve = true;
                    vdDoc.OsnapDialogKey = Keys.None;
                }

                //Cross Osnap Points
                BaseAction.OsnapCrossPointsAddvalue = VectorDraw.Geometry.OsnapPoints.OsnapCrossPointsAddenum.Auto;

                //Grips
                vdDoc.EnableAutoGripOn = false;
                //ucs
                vdDoc.ShowUCSAxis = false;
                //lines
                vdDoc.PenCapsSquare = true;
                //Tooltip offset from cross hair
                vdDoc.ToolTipDispProps.SetOffsetXY(10, 10);

                //Model layout
                if (vdDoc.ActiveLayOut != vdDoc.Model)  vdDoc.ActiveLayOut = vdDoc.Model;
                //printer paper
                if (!vdDoc.DisableShowPrinterPaper) vdDoc.DisableShowPrinterPaper = true;
            }
        }

        /// <summary>
        /// View centre or size changes move the aerial rectangle. A figure modification that
        /// DrngOperations recognises, or a moved table insertion point, is stored and replayed
        /// later through a posted command, so its handling runs after the current modification
        /// completes rather than inside this event.
        /// </summary>
        void Doc_OnAfterModifyObject(object sender, string propertyname)
        {
            if (ILVSLib.ilLIB.IsEqual(propertyname, "ViewCenter") || ILVSLib.ilLIB.IsEqual(propertyname, "ViewSize"))
                m_AerialView.UpdateAerialView();
            else if ((DrngOperations != null && DrngOperations.FigIsModified(sender as vdFigure, propertyname))
                    ||
                    (sender is vdAlcTable && string.Compare(propertyname, "InsertionPoint") == 0)
                    )
            {
                m_AfterModifyEventSender = sender;
                m_AfterModifyEventPropertyName = propertyname;
                vdfcDoc.CommandLine.PostExecuteCommand(DocCtrl.AfterModifyEvent);
            }
        }
        /// <summary>
        /// Delegates the extended action-loop event to the shared helper with an empty extra
        /// argument.
        /// </summary>
        void Doc_OnActionJobLoopEx(object sender, object action, VectorDraw.WinMessages.MessageManager.MSG msg, ref bool cancel)
        {
            vdDocumentExt.HandleDocOnActionJobLoopExEvent(sender, action, msg, ref cancel, "");
        }

        void activeDoc_OnFigureMouseOver(object sender, vdFigure.FigureMouseEventArgs args)
        {
            if (DrngOperations != null) DrngOperations.vdDoc_OnFigureMouseOver(sender, args);
        }

        /// <summary>
        /// The conversion coefficient between metres and the drawing's unit. It serves as the
        /// smallest ViewSize allowed when zoom limiting is on.
        /// </summary>
        double zoomInMax()
        {
            return UnitsLIB.UnitToUnitCoef(bririzoLib.bririzoServices.BririzoAppServices.Lib.UnitAliases, "m", vdDocumentExt.DrngUnit(vdDoc, Proj));
        }

        /// <summary>
        /// Three cases. ViewSize is clamped when the process arguments include an element exactly
        /// equal to "ZOOM". An ActiveLayer change to a frozen layer is refused. Everything else
        /// goes to the operation mode. ViewSize changes never reach DrngOperations, even when no
        /// ZOOM argument is present.
        /// </summary>
        void Doc_OnBeforeModifyObject(object sender, string propertyname, object newvalue, ref bool cancel)
        {

            if (ILVSLib.ilLIB.IsEqual(propertyname, "ViewSize"))
            {
                if (!System.Environment.GetCommandLineArgs().Contains("ZOOM")) return;

                //zoom in max
                double d = (double)newvalue;
                if (d < zoomInMax())
                {
                    // Modify events are frozen while the clamped size is written, so this handler
                    // does not run again for its own assignment; the original change is then
                    // cancelled.
                    this.vdDoc.FreezeModifyEvents.Push(true);
                    this.vdDoc.ViewSize = zoomInMax();
                    this.vdDoc.FreezeModifyEvents.Pop();
                    cancel = true;
                }
            }
            else if (sender is vdDocument && ILVSLib.ilLIB.IsEqual(propertyname, "ActiveLayer"))
            {
                if ((newvalue as vdLayer).IsFrozen())
                    cancel = true;
            }
            else if (DrngOperations != null) DrngOperations.vdDoc_OnBeforeModifyObject(sender, propertyname, newvalue, ref cancel);

        }
        /// <summary>
        /// Once a rollback has started, each action loop iteration is cancelled so no running
        /// command continues.
        /// </summary>
        void Doc_OnActionJobLoop(object sender, object action, ref bool cancel)
        {
            if (m_ShuttingDown) cancel = true;
        }

        /// <summary>
        /// The operation mode can switch point filtering off through its
        /// Disable_vdDoc_FilterActionPoint flag.
        /// </summary>
        void Doc_FilterActionPoint(object sender, object action, ref gPoint pt)
        {
            if (DrngOperations.Disable_vdDoc_FilterActionPoint) return;
            DrngOperations.vdDoc_FilterActionPoint(sender, action, ref pt);
        }
        #endregion

        #region Drawing

        /// <summary>
        /// Lets the operation mode set the pressed state of the arc item from outside.
        /// </summary>
        public void SetDrawingArc(bool isUp)
        {
            this.bbiDrawingArc.Down = isUp;
        }

        #endregion

        #region Zoom And Pan
        /// <summary>
        /// Shows or hides the zoom-and-pan panel according to the button's checked state.
        /// </summary>
        private void bbiShowPanAndZoom_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            m_AerialView.SetZoomAndPan(this.bbiShowZoomAndPan.Down);
        }
        #endregion

        #region ToolTips

        /// <summary>
        /// An explicit message replaces the tooltip and clears the tooltip flag until ResetToolTip
        /// restores it from the settings.
        /// </summary>
        public void SetToolTip(string msg)
        {
            vdDoc.ToolTipText = msg;
            m_ControlTooltipInEvent = false;
        }

        public void ResetToolTip()
        {
            if (vdDoc != null) vdDoc.ToolTipText = "";
            m_ControlTooltipInEvent = ilAppSettings.AppSettings.ShowMeasurementHint;
        }

        #endregion

        /// <summary>
        /// With IsOn true the document itself is handed to SetSelectedObject, which fills the grid
        /// only if bbiShowPropsWdw is down.
        /// </summary>
        public void TogglePropsWdw(bool IsOn)
        {
            vdfcDoc.SetLayoutStyle(vdFramedControl.LayoutStyle.PropertyGrid, IsOn);
            if (IsOn) SetSelectedObject(vdDoc);
        }

        /// <summary>
        /// Rebuilds the aerial image, then redraws its view rectangle on top.
        /// </summary>
        private void bbiRefreshPanAndZoom_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            m_AerialView.UpdatePictureBox(false);
            m_AerialView.DrawRect();
        }

        /// <summary>
        /// After a committed change the aerial view is told -1 instead of a value; while dragging,
        /// Edit_EditValueChanging passes the new track bar value, which the layout limits to 5 to
        /// 200.
        /// </summary>
        private void beiZoomAndPan_EditValueChanged(object sender, EventArgs e)
        {
            m_AerialView.UpdateDrawing(-1);
        }

        private void Edit_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            m_AerialView.UpdateDrawing((int)e.NewValue);
        }

        /// <summary>
        /// Optionally regenerates, then redraws and refreshes the aerial image. Most visibility and
        /// geometry changes in this control end with this call.
        /// </summary>
        public void DocDraw(bool regen = false)
        {
            if (regen) vdDoc.CommandAction.RegenAll();
            vdDoc.Redraw(true);
            m_AerialView.UpdatePictureBox(false);
        }

        bool fSettingActiveLayer = false;

        //Active Layer
        public void SetActiveLayer(vdLayer lr)
        {
            // Ignored during a measurement or when re-entered. A frozen layer is thawed first
            // because a frozen layer cannot become active, and the drawing is redrawn only in that
            // case.
            if (lr == null) return;
            //if job is active
            if (DrngOperations.InMeasurement) return;
            if (fSettingActiveLayer) return;//prevents calling DrngOperations.SetActiveLayer inside vdDoc_OnBeforeModifyObject

            try
            {
                fSettingActiveLayer = true;

                bool wasFrozen = lr.IsFrozen();
                if (wasFrozen) HSLayer(lr, false);

                DocAL = lr;
                SetSelectedObject(DocAL);

                if (wasFrozen) DocDraw();
            }
            finally
            {
                fSettingActiveLayer = false;

            }
        }
        #region buttons

        //-----------------
        public bool IsDrawing
        {
            // False when no operation mode exists; otherwise true during a measurement or an
            // auxiliary command.
            get 
            { 
                return (DrngOperations != null) && (DrngOperations.InMeasurement || m_InAuxAction); 
            }
        }

        /// <summary>
        /// Measurements analysis and the drawing grid are offered only in dev mode.
        /// </summary>
        void SetButtonsVisibility()
        {
            this.bbiMeasurementsAnalysis.Visibility = ilLIB.DevMode ? DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;
            this.bbiDrawingGrid.Visibility = ilLIB.DevMode ? DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;
        }
        //-----------------
        public void SetButtons()
        {
            // Three passes, each able to override the one before. The loop sets a baseline for
            // visible items outside the Custom and DrawingPolyline categories: enabled only when
            // not drawing, not read-only, and in Assigned or Common. Explicit assignments follow,
            // and DrngOperations.EnableButtons decides last. For example, bbiZoomIn is in Common
            // and so is disabled by the loop while drawing, but it is enabled again further down.
            SetButtonsVisibility();

            bool fNotDrawing = (!IsDrawing && !this.FrmIsReadOnly);
            bool GripsAreActive = vdDocumentExt.GetGripsCollection(vdDoc, true).Count > 0;

            DevExpress.XtraBars.BarManagerCategory cat_Assigned  = bmDoc.Categories["Assigned"];
            DevExpress.XtraBars.BarManagerCategory cat_Common    = bmDoc.Categories["Common"];
            DevExpress.XtraBars.BarManagerCategory cat_Custom    = bmDoc.Categories["Custom"];
            DevExpress.XtraBars.BarManagerCategory cat_Polylines = bmDoc.Categories["DrawingPolyline"];

            foreach (DevExpress.XtraBars.BarItem bi in bmDoc.Items)
                if (!bi.Category.Equals(cat_Custom) &&
                    !bi.Category.Equals(cat_Polylines) &&
                     bi.Visibility == DevExpress.XtraBars.BarItemVisibility.Always)
                    bi.Enabled = (fNotDrawing && (
                        bi.Category.Equals(cat_Assigned) ||
                        bi.Category.Equals(cat_Common)
                    ));

            // These items depend only on IsDrawing, so printing, export, layers and compare stay
            // available on a read-only sheet.
            this.bbiPrint.Enabled = (!IsDrawing);
            this.bbiPrintCurrent.Enabled = (!IsDrawing);
            this.bbiPrintAll.Enabled = (!IsDrawing);
            this.bbiExport.Enabled = (!IsDrawing);
            this.bbiLayers.Enabled = (!IsDrawing);
            this.bbiDrawRegions.Enabled = (!IsDrawing);
            this.bbiShowPropsWdw.Enabled = (!IsDrawing);
            this.bbiRefresh__Drawing.Enabled = (!IsDrawing);
            this.bbiCompare.Enabled = (!IsDrawing);
            // The comparison viewer is usable only while compare mode is on, and black-and-white
            // only for vector drawings with compare mode off.
            this.bbiBinoculars__ShowDrawingsComparison.Enabled = (!IsDrawing && this.bbiCompare.Down);
            this.bbiBW.Enabled = (fNotDrawing && !this.bbiCompare.Down && vdDocumentExt.DrngOfSheetIsVector(vdDoc));
            this.bbiView3d.Enabled = (!IsDrawing);
            this.bbiDrawingGrid.Enabled = (!IsDrawing);
            this.bbiSearchText__Label.Enabled = (!IsDrawing);

            this.bbiMsrmntInfo.Enabled = (!IsDrawing);
            this.bbiMsrmntInfoLinear.Enabled = (!IsDrawing);
            this.bbiMsrmntInfoArea.Enabled = (!IsDrawing);

            // The magnifier feeds points to a running action, so it is enabled only while drawing.
            this.bbiMagnifier.Enabled = IsDrawing;
            this.bbiZoomIn.Enabled = true;
            this.bbiZoomOut.Enabled = true;
            this.bbiZoomExtents.Enabled = true;
            this.bbiPolarTrackLock.Enabled = true;
            this.bbiOsnaps.Enabled = true;
            // F3 (its shortcut) toggles the osnaps in every state, as in the drawing's own keys.
            this.bbiDisableOsnaps.Enabled = true;
            // Terminate is on while a job runs (drawing, or an action loop open).
            this.bbiTerminateJob.Enabled = IsDrawing || vdDocumentExt.InAction(vdDoc);
            // Status and warning items are enabled whatever the state, because the baseline loop
            // may have disabled them.
            this.bbiProgress.Enabled = true;
            this.bbiProgressText.Enabled = true;
            this.bsiExclamation__SheetIsRO.Enabled = true;
            this.bbiDrawingNode__DrawingsAux.Enabled = true;

            // License gating of the auxiliary-drawings item is re-evaluated on each refresh.
            this.bbiDrawingNode__DrawingsAux.Visibility = LicenseController.FeatureSupported(LicenseController.AuxiliaryDrawings) ? 
                DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;

            if (DrngOperations != null) 
                DrngOperations.EnableButtons(m_DrngOperationsMode, fNotDrawing);
        }
        #endregion

        #region Measurements

        public bool CopyFormVisibleMeasurements
        {
            get;
            set;
        }

        /// <summary>
        /// Copies a measurement by placing duplicates of its layer until the user cancels. It
        /// returns at once if the layer is not a measurement layer or has no figures. Polar
        /// tracking is switched off during placement, and the source figures are highlighted as the
        /// reference. A null base point returns early, but the finally block still restores polar
        /// tracking, tooltips, recording, highlights and buttons.
        /// </summary>
        public void DuplicateMsrmnt(Guid msrmntGID)
        {
            vdLayer msrmntLr = vdDocumentExt.GetMeasurementLayer(vdDoc, msrmntGID.ToString());
            if (!msrmntLr.IsMeasurementLayer() || msrmntLr.GetReferenceObjects().Count == 0) return;
            vdDocument doc = vdDoc;
            doc.Layer0().SetFrozen(false, false, false);
            doc.ActiveLayer = doc.Layer0();

            bool saved_bbiPolarTrackLock_Down = this.bbiPolarTrackLock.Down;
            ActionsList locActionsList = new DuplicateMsrmntActionsList(m_ActionsList);

            var isSaved = false;
            try
            {
                SetPolarTrackMode(false, true);
                vdDocumentExt.SelectFigure(doc, null);
                foreach (vdFigure fig in msrmntLr.GetReferenceObjects())
                    fig.SetHighlight(true, false);


                DrngOperations.StartRecording(true);
                m_ControlTooltipInEvent = false;

                gPoint pt = vdPointExt.GetTempPoint(vdDoc, ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("FromPoint"));
                if (pt == null) return;
                vdDoc.ToolTipText = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("FromPoint");
                vdDoc.ToolTipText = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("ToPoint");

                // Each pass duplicates the layer and lets the user move it from the base point. A
                // successful move registers it as a new measurement and the loop repeats; a
                // cancelled move deletes the duplicate and returns.
                while (true)
                {
                    vdLayer curmsrmntLr = msrmntLr.Duplicate();
                    // The duplicate's MSRMNTGID is set to an empty GUID so it does not carry the
                    // source measurement's id.
                    curmsrmntLr.SetXProp("MSRMNTGID", Guid.Empty.ToString());

                    vdSelection gripsSels = doc.GetGripsCollection(false);
                    gripsSels.AddRange(curmsrmntLr.GetReferenceObjects());

                    var isMoved = true;
                    try
                    {
                        DrngOperations.DisableCalc();
                        SetAuxAction(true);

                        // The return inside try still runs the inner finally with isMoved false,
                        // so the unplaced duplicate is deleted before the outer cleanup.
                        if (!(isMoved = vdDoc.CommandAction.CmdMove(gripsSels, pt, null))) return;
                    }
                    finally
                    {
                        SetAuxAction(false);
                        try
                        {
                            if (isMoved)
                            {
                                AddLayerMeasurement(Proj.MdtrExec(ProjMdtrActions.GetIMsrmntBase, msrmntLr, false) as IMsrmntBase, curmsrmntLr, locActionsList);
                                isSaved = true;
                            }
                            else
                            {
                                curmsrmntLr.Delete();
                                curmsrmntLr.Update();
                            }
                        }
                        finally
                        {
                            // Pairs with DisableCalc above and empties the grips selection so the
                            // next pass starts clean.
                            DrngOperations.EnableCalc();
                            gripsSels.RemoveAllElements();
                        }
                    }

                }
            }
            finally
            {
                SetPolarTrackMode(saved_bbiPolarTrackLock_Down);

                vdDoc.ToolTipText = "";
                m_ControlTooltipInEvent = true;
                DrngOperations.StopRecording(true);

                ILVSLib.Notify.SetButtons(Proj.ProjGID);
                foreach (vdFigure fig in msrmntLr.GetReferenceObjects())
                    fig.SetHighlight(false, false);

                vdDocumentExt.SelectFigure(doc, null);
                // The local action list goes to the parent once, after the loop, and only if at
                // least one copy was saved, so the copies of one run are added together.
                if (isSaved) locActionsList.ParentActionsList.Add(locActionsList, null, false);
                // Removes erased items, including duplicate layers deleted after a cancelled move.
                doc.ClearEraseItems();

                DocDraw();
            }
        }

        /// <summary>
        /// Creates a duplicate action under the given list and copies the source measurement onto
        /// the new layer with this sheet as parent. It saves with notification and a document save,
        /// reports the layer as visible, then makes it the active layer and redraws.
        /// </summary>
        void AddLayerMeasurement(IMsrmntBase sourceMeasurement, vdLayer newLayer, ActionsList actionsList)
        {
            var action = ActionsList.CreateAction(typeof(MsrmntDuplicateAction),
                            new MsrmntActionParams() { ParentActionsList = actionsList });
            var mi = sourceMeasurement.Duplicate(new MsrmntDuplicateInfo() 
            { 
                ParentId = new Guid(SheetGID), 
                NewLayer = newLayer, 
                SourceMsrmntId = sourceMeasurement.MSRMNTGID });
            mi.Save(new MsrmntSaveParams() { NotifyAfterSave = true, SaveMeasurementDoc = true, Action = action });

            //Make measurement layer visible
            Notifications.NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.MsrmntVisibilityChange, Proj.ProjGID,
                string.Format("MSRMNTGID={0};IsVisible={1}", mi.MSRMNTGID, "1")));
            SetActiveLayer(newLayer);
            DocDraw();
        }

        /// <summary>
        /// Deletes the measurement identified by MsrmntGID
        /// </summary>
        /// <param name="MsrmntGID">Measurement identifier</param>
        /// <param name="msgCode">Resource string for confirmation message</param>
        /// <returns></returns>
        public bool DeleteMeasurement(Guid MsrmntGID, string msgCode)
        {
            // Returns false without asking when no layer carries the id, and false if the user
            // answers No. Otherwise the measurement is deleted with an undo action in
            // m_ActionsList and calculation suspended; the cursor is then set to Default rather
            // than to a saved cursor.
            vdLayer referencedLayer = vdDocumentExt.GetMeasurementLayer(vdDoc, MsrmntGID.ToString());
            if (referencedLayer == null) return false;

            if (DevExpress.XtraEditors.XtraMessageBox.Show(ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc(msgCode),
                ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("ConfirmDelete"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No) return false;

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                this.DrngOperations.DisableCalc();
                IMsrmntBase msrmnt = Proj.MdtrExec(ProjMdtrActions.GetIMsrmntBase, referencedLayer, false) as IMsrmntBase;
                msrmnt.Delete(true, ActionsList.CreateAction(typeof(MsrmntDeleteAction), 
                    new MsrmntActionParams() { Info = msrmnt, ParentActionsList = m_ActionsList }));
                DocDraw();
            }
            finally
            {
                this.DrngOperations.EnableCalc();
                Cursor.Current = Cursors.Default;
            }
            return true;
        }
        #endregion

        #region job buttons

        /// <summary>
        /// Ends the current measurement job through the operation mode's StopRecording with default
        /// arguments.
        /// </summary>
        private void bbiTerminateJob_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DrngOperations.StopRecording();
        }

        #endregion

        #region measurements
        //---------------------
        public void SetAllMeasurementsVisibility(bool hideAll)
        {
            // Freezes or thaws measurement layers directly instead of through HSLayer, so no
            // per-layer notifications are sent; one notification keyed by SheetGID is sent
            // instead. When hiding, layer 0 is first made visible and active so no frozen layer
            // stays active.
            Cursor savedCursor = Cursor.Current;
            try
            {
                if (hideAll)
                {
                    HSLayer(vdDoc.Layers[0], false);
                    DocAL = vdDoc.Layers[0];
                }
                Cursor.Current = Cursors.WaitCursor;
                foreach (vdLayer lr in vdDoc.Layers)
                    if (LrCanBeShown(lr))
                        if (lr.IsFrozen() != hideAll)
                        {
                            lr.SetFrozen(hideAll, false, true);
                            SheetFlags.UpdateLayerVisibility(lr);
                        }

                //Send notification for group of measurements
                Notifications.NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.MsrmntVisibilityChange, Proj.ProjGID, 
                    string.Format("SheetGID={0};IsVisible={1}", SheetGID, !hideAll ? "1" : "0")));

                DocDraw();
            }
            finally
            {
                Cursor.Current = savedCursor;
            }
        }

        /// <summary>
        /// Shows the listed measurements and hides the rest. The parameter is searched as plain
        /// text, case-insensitively, for each layer's measurement GID, and an empty string shows
        /// every showable layer. For example, "g1;g2" shows the layers whose GID is g1 or g2 and
        /// hides the other measurement layers. The first layer shown becomes the active layer.
        /// </summary>
        public void ShowMeasurements(string /*string array of GUIDs*/ MeasurementsToShow)
        {
            vdDocument doc = vdDoc;
            HSLayer(doc.Layers[0], false);
            DocAL = doc.Layers[0];
            vdLayer LastlyShownLR = null;
            Cursor savedCursor = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                foreach (vdLayer lr in doc.Layers)
                {
                    if (lr.Deleted) continue;

                    if (!lr.IsMeasurementLayer()) continue;

                    string lrGID = lr.MeasurementGID();
                    if (LrCanBeShown(lr) && (MeasurementsToShow == "" || MeasurementsToShow.IndexOf(lrGID, StringComparison.OrdinalIgnoreCase) >= 0))
                    {
                        HSLayer(lr, false);
                        if (LastlyShownLR == null) LastlyShownLR = lr;
                    }
                    else HSLayer(lr, true);

                }
                if (LastlyShownLR != null) DocAL = LastlyShownLR;

                DocDraw();
            }
            finally { Cursor.Current = savedCursor; }
        }
        #endregion

        #region Printing

        //--------------
        private void bbiPlot_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Plot current opens the library's print for this document. Print current prints this
            // document alone, and Print all prints the open sheets of both operation modes.
            if (e.Item == bbiPlotCurrent)
                vdCommandAction.PrintEx(this.vdDoc);
            else
            {
                List<vdDocument> docsToPrint;
                if (e.Item == bbiPrintCurrent)
                {
                    docsToPrint = new List<vdDocument>();
                    docsToPrint.Add(vdDoc);
                }
                else
                    docsToPrint = Proj.ProjUI.GetOpenSheets(DrawingOperationMode.com | DrawingOperationMode.x2d, false);

                bririzoLibExt.DoPrint(docsToPrint);
            }
        }

        #endregion

        #region Save

        //-------------
        private void bbiExport_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Sends the project a SaveDrawing notification before asking for a file name; an empty
            // name means cancelled. Running actions are cancelled, and the names of hidden
            // measurement layers are passed so the export can treat them separately.
            Notifications.NotificationsManager.SendNotification(new ProjectDomainNotificationMessage(ProjectDomainNotificationCode.SaveDrawing, Proj.ProjGID, null));

            vdDocument doc = vdDoc;
            string fileName = bririzoLibExt.GetDocName(this.Text, false, this, false);
            if (fileName != "")
            {
                vdDocumentExt.CancelAllActions(doc);
                List<string> frozenMsrmntLayers = new List<string>();
                foreach (vdLayer lr in doc.Layers)
                    if (lr.IsFrozen() && lr.IsMeasurementLayer()) frozenMsrmntLayers.Add(lr.Name);
                Proj.ProjectDrawingsManagement.ExportSheet(null, new Guid(SheetGID), fileName, frozenMsrmntLayers);
            }
        }

        /// <summary>
        /// Public so the operation mode or other code can reuse it; it stops the current recording.
        /// </summary>
        public void bbiRecording_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            this.DrngOperations.StopRecording();
        }
        #endregion

        #region Zoom button handling
        #region Magnifier
        /// <summary>
        /// Acts as a toggle. An active magnifier is cancelled; otherwise the user picks a point
        /// through the magnifier, and if a running action is waiting for a point, the point is
        /// passed to it as text with the document's user-to-world matrix and units.
        /// </summary>
        private void bbiMagnifier_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            vdDocument doc = vdDoc;
            BaseAction ac = doc.ActionLayout.OverAllActiveAction;
            if (ac != null && (ac is ActionMagnifier))
            {
                ac.CancelAction(ac);
            }
            else
            {
                gPoint pt = ActionMagnifier.getUserMagnifierPoint(doc, 3, 210, 16);
                if (pt != null)
                {
                    if (ac != null && ac.WaitingPoint)
                        ac.Parse(pt.ToString(), doc.User2WorldMatrix, doc.lunits, doc.aunits);
                }
            }
        }

        #endregion

        #region zooms
        /// <summary>
        /// Each zoom button calls the matching library command on the current document.
        /// </summary>
        private void bbiZoomIn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            vdCommandAction.ZoomIn_Ex(this.vdDoc);
        }


        private void bbiZoomOut_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            vdCommandAction.ZoomOut_Ex(this.vdDoc);
        }


        private void bbiZoomExtents_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            vdCommandAction.ZoomE_Ex(this.vdDoc);
        }

        private void bbiZoomWindow_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            vdDocumentExt.ZoomW(this.vdDoc);
        }
        #endregion
        #endregion

        #region Refresh
        /// <summary>
        /// Redraws without regenerating.
        /// </summary>
        private void bbiRefresh_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DocDraw();
        }
        #endregion

        #region Toolbar Buttons

        /// <summary>
        /// The check item's new Down state decides whether the property grid is shown.
        /// </summary>
        private void bbiShowPropsWdw_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            TogglePropsWdw(bbiShowPropsWdw.Down);
        }

        /// <summary>
        /// Syncs the button, enables polar tracking and its lock unless disable is set, and sets
        /// the tracking angle. When on, the angle is the configured measurement angle. When off, it
        /// is 1/3600 of a degree (one arc second, about 4.85e-6 radians), which in effect leaves
        /// angles unconstrained.
        /// </summary>
        public void SetPolarTrackMode(bool isOn, bool disable = false)
        {
            if (this.bbiPolarTrackLock.Down != isOn) bbiPolarTrackLock.Down = isOn;
            vdDoc.PolarTrack = !disable;
            vdDoc.PolarTrackLock = vdDoc.PolarTrack;
            vdDoc.PolarTrackDispProps.SetOffsetXY(10, 30);

            double polarTrackValue = isOn ? MeasurementSettings.MsrmntSettings.PolarTrackAngle : 1.0 / 3600;
            vdDoc.PolarTrackAngle = Globals.DegreesToRadians(polarTrackValue);
        }

        /// <summary>
        /// The Recording item is enabled only while the operation mode reports a recording in
        /// progress.
        /// </summary>
        public void SetRecording(bool IsOn)
        {
            this.bbiRecording.Enabled = IsOn;
        }

        private void bbiPolarTrack_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            this.SetPolarTrackMode(bbiPolarTrackLock.Down);
        }
        #endregion

        /// <summary>
        /// Callback handed to SheetFlags.SetDocBackgroundColor. Leaving black-and-white reloads the
        /// sheet from the database through LoadDoc(true); entering it only regenerates and redraws.
        /// The button is synced afterwards.
        /// </summary>
        void PrepareDoc(bool isBW)
        {
            if (!isBW) LoadDoc(true);
            else DocDraw(true);

            this.bbiBW.Down = isBW;
        }

        /// <summary>
        /// The names of the measurement layers are captured before switching and restored after,
        /// because leaving black-and-white reloads the document through PrepareDoc.
        /// </summary>
        public void SetDocBackgroundColor(bool value)
        {
            List<string> mLayers = vdDocumentExt.GetMsrmntLayers(vdDoc, this.Proj.ProjectDrawingsManagement, true).Select(p => p.Name).ToList();
            
            SheetFlags.SetDocBackgroundColor(value, (PrepareDoc));

            vdDocumentExt.SetMsrmntLayers(vdDoc, mLayers);
        }

        private void bbiBW_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SetDocBackgroundColor(this.bbiBW.Down);
        }

        #region settings
        /// <summary>
        /// Opens the osnap form, which can change both the document's mode and the remembered
        /// m_CurOsnapMode.
        /// </summary>
        private void bbiSetOSnapPoints_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            OSnapsFrm.SetOsnapMode(OperationId, vdDoc, ref m_CurOsnapMode);
        }

        /// <summary>
        /// The document is regenerated whatever the dialog returns, so layer changes made in the
        /// form take effect.
        /// </summary>
        private void bbiLayers_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            using (LayersFrm lForm = new LayersFrm(OperationId, Proj, vdDoc,
                SheetId, this.SheetFlags, this.bbiBW.Down, this.bbiBW.Enabled))
            {
                if (lForm.ShowDialog() == DialogResult.OK)
                {}
                vdDoc.CommandAction.RegenAll();//Important
            }
        }

        /// <summary>
        /// Keyboard dispatch for the host form. Ctrl+Z outside a measurement goes straight to the
        /// undo handler. Otherwise the first bar item whose shortcut matches is clicked if enabled;
        /// a matching but disabled item still consumes the key. For example, F3 matches
        /// bbiDisableOsnaps and toggles osnaps.
        /// </summary>
        public bool DoDocEvent(System.Windows.Forms.KeyEventArgs e)
        {
            BarShortcut shortcut = new BarShortcut(e.Modifiers | e.KeyData);
            if (shortcut == BarShortcut.Empty) return false;

            if (e.KeyCode == Keys.Z && e.Modifiers == Keys.Control && !DrngOperations.InMeasurement)
            {
                DrngOperations.HandleUndo(null);
                return true;
            }

            foreach (BarItem bi in bmDoc.Items)
                if (bi.ItemShortcut.Equals(shortcut))
                {
                    if (bi.Enabled) bi.PerformClick();
                    return true;
                }
            return false;
        }
        #endregion

        #region Compare

        /// <summary>
        /// Keeps the aerial view in step with the drawing area's size.
        /// </summary>
        private void vdfcDoc_Resize(object sender, EventArgs e)
        {
            if (m_AerialView != null) m_AerialView.Resize();
        }

        /// <summary>
        /// layersToShow is a semicolon-delimited list with semicolons at both ends, and layer "0"
        /// is kept visible. For example, ";Walls;Doors;" shows Walls, Doors and 0 and hides the
        /// others. On the main document, layer 0 is made active first, then the main drawing
        /// block's document (or the document itself) is processed; in nested calls, external
        /// references are processed recursively.
        /// </summary>
        void SetLayersVisibility(vdDocument doc, string layersToShow, bool isMainDoc)
        {
            if (doc == null) return;
            if (isMainDoc)
            {
                doc.Layer0().SetFrozen(false, false, false);
                doc.ActiveLayer = doc.Layer0();
            }
            foreach (vdLayer lr in doc.Layers)
                HSLayer(lr, (lr.Name != "0" && layersToShow.IndexOf(";" + lr.Name + ";") < 0));

            if (isMainDoc)
            {
                var drn = vdDocumentExt.MainDrawing(doc);
                if (drn != null) SetLayersVisibility(drn.Block.ToDocument(), layersToShow, false);
                else SetLayersVisibility(doc, layersToShow, false);
            }
            else foreach (vdDocument dc in doc.ExternalReferences)
                {
                    foreach (vdLayer lr in dc.Layers) { SetLayersVisibility(dc, layersToShow, false); }
                    SetLayersVisibility(dc, layersToShow, false);
                }
        }

        /// <summary>
        /// Turning compare on leaves black-and-white first, lets the user pick a drawing (thumbnail
        /// height from the image drawing, or 768 without one), then asks the mediator for the
        /// overlay. The button stays down only on success, and an exception resets it before
        /// rethrowing. Turning compare off reloads the sheet and restores the layers that were
        /// visible when comparison began. SetButtons runs last because the comparison viewer and
        /// black-and-white items depend on the button state.
        /// </summary>
        private void bbiCompare_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (this.vdDoc == null) return;

            if (this.bbiCompare.Down)
            {
                if (this.bbiBW.Down) SetDocBackgroundColor(false);
                var sheetData = Proj.ProjectDrawingsManagement.LoadDoc(new Guid(vdDocumentExt.DrawingGID(vdDoc)), true);
                var isSuccessful = false;
                try
                {
                    int thumbHeight = vdDocumentExt.GetImageDrawing(vdDoc) == null ? 768 : vdDocumentExt.GetImageDrawing(vdDoc).ImageDefinition.Height;
                    if (isSuccessful = SelectDrawingToCompareFrm.SelectDrawingToCompare(Proj, vdDoc, ref m_SelectDrawingToCompareFrm,
                                                            sheetData.Rows[0]["DRNGOriginalPath"].ToString(), thumbHeight))
                    {
                        System.Windows.Forms.Application.DoEvents();

                        string vsblLayers = "";
                        // The current visible layers are recorded here so the off branch can
                        // restore them after reloading.
                        m_SelectDrawingToCompareFrm.DrawingComparisonParameters.VisibleLayers = vdDocumentExt.GetVisibleLayers(vdDoc, ref vsblLayers);
                        isSuccessful = (bool)Proj.MdtrExec(ProjMdtrActions.SetOverlay, new SetOverlayPrms()
                        {
                            sheetDoc = vdDoc,
                            docGID = new Guid(vdDocumentExt.DrawingGID(vdDoc)),
                            parameters = m_SelectDrawingToCompareFrm.DrawingComparisonParameters,
                            drawingsCompareForm = DrawingsCompareForm,
                            hostForm = this
                        }, false);
                    }
                    if (isSuccessful) vdDoc.ZoomExtents();
                    this.bbiCompare.Down = isSuccessful;
                }
                catch
                {
                    this.bbiCompare.Down = false;
                    throw;
                }
            }
            else
            {
                LoadDoc(true);
                SetLayersVisibility(vdDoc, m_SelectDrawingToCompareFrm.DrawingComparisonParameters.VisibleLayers, true);
                vdDoc.CommandAction.RegenAll();
                vdDoc.ZoomExtents();
                vdDoc.Redraw(true);
            }

            SetButtons();
        }

        private void bbiShowDrawingsComparison_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The viewer is shown modally through its ilForm base; the form instance is reused
            // between calls.
            var form = DrawingsCompareForm as ILVSLib.ilForm;
            form.ShowDialog();
        }

        /// <summary>
        /// Created on first use and then reused, so comparison state survives between opens.
        /// </summary>
        IDrawingsCompareFrm DrawingsCompareForm
        {
            get
            {
                if (m_DrawingsCompareFrm == null) m_DrawingsCompareFrm = new DrawingsCompareFrm(OperationId);
                return m_DrawingsCompareFrm;
            }
        }

        #endregion

        #region vfcDoc events

        private void vdfcDoc_MouseLeave(object sender, EventArgs e)
        {
            // Does nothing during a drawing job; otherwise InAction is called and its result is
            // not used here.
            if (IsDrawing) return;
            vdDocumentExt.InAction(vdDoc);
        }

        #endregion

        #region Notification handling

        /// <summary>
        /// The two modify handlers are detached while HighLight changes, so highlighting is not
        /// taken for a figure modification and posted for handling. A figure is highlighted when
        /// its FigMINo property parses to instanceId, with a missing value read as 0. Missing or
        /// frozen layers are skipped.
        /// </summary>
        void HighlightInstanceFigures(string msrmntGID, int instanceId, bool highlight)
        {
            vdLayer lyr = vdDocumentExt.GetLayerOnXProp(vdDoc, "MSRMNTGID", msrmntGID);

            if (lyr == null || lyr.IsFrozen()) return;
            try
            {
                vdDoc.OnAfterModifyObject -= new vdDocument.AfterModifyObjectEventHandler(Doc_OnAfterModifyObject);
                vdDoc.OnBeforeModifyObject -= new vdDocument.BeforeModifyObjectEventHandler(Doc_OnBeforeModifyObject);

                vdEntities lyrEntities = lyr.GetReferenceObjects();
                foreach (vdFigure fig in lyrEntities)
                    fig.HighLight = highlight && ilLIB.ToInt(fig.GetXPropStr("FigMINo"), 0) == instanceId;
                DocDraw();
            }
            finally
            {
                vdDoc.OnAfterModifyObject += new vdDocument.AfterModifyObjectEventHandler(Doc_OnAfterModifyObject);
                vdDoc.OnBeforeModifyObject += new vdDocument.BeforeModifyObjectEventHandler(Doc_OnBeforeModifyObject);
            }
        }
        /// <summary>
        /// Same detach-and-reattach of the modify handlers as above; an id not found in the active
        /// layout changes nothing and skips the redraw.
        /// </summary>
        public void HighlightFigure(int figId, bool highlight)
        {
            try {
                vdDoc.OnAfterModifyObject -= new vdDocument.AfterModifyObjectEventHandler(Doc_OnAfterModifyObject);
                vdDoc.OnBeforeModifyObject -= new vdDocument.BeforeModifyObjectEventHandler(Doc_OnBeforeModifyObject);

                vdFigure fig = vdDoc.ActiveLayOut.Entities.FindFromId(figId);
                if (fig != null) { fig.HighLight = highlight; DocDraw(); }
            }
            finally
            {
                vdDoc.OnAfterModifyObject += new vdDocument.AfterModifyObjectEventHandler(Doc_OnAfterModifyObject);
                vdDoc.OnBeforeModifyObject += new vdDocument.BeforeModifyObjectEventHandler(Doc_OnBeforeModifyObject);
            }
        }
        #endregion

        #region vbi buttons
        /// <summary>
        /// The 3D view is modal and disposed when it closes.
        /// </summary>
        private void bbiView3d_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            using (SheetView3dFrm sView3dFrm = new SheetView3dFrm(Proj, this.vdDoc, this.SheetGID))
            {
                sView3dFrm.ShowDialog();
            }
        }
        #endregion

        public void bbiRotate__Selection_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.DrngOperations.RotateSelection();
        }

        /// <summary>
        /// True is passed for the clockwise item, false for the anticlockwise one.
        /// </summary>
        public void bbiRotate_90_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.DrngOperations.Rotate90(e.Item == this.bbiRotate_Clockwise90);
        }

        public void bbiMirror_ItemClick(object sender, ItemClickEventArgs e)
        {
            // True is passed for horizontal mirroring, false for vertical.
            this.DrngOperations.Mirror(e.Item == this.bbiMirrorHorizontally);
        }

        private void bbiDrawingsAux_ItemClick(object sender, ItemClickEventArgs e)
        {
            Proj.MdtrExec(ProjMdtrActions.DrngNodesFormSHow, null, false);
        }

        private void bbiMsrmntInfo_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // While the action executes, mouse downs go to it; the finally block detaches it
                // even if Execute throws. The area item runs it with "AREA", the linear item with
                // "LINEAR".
                m_DrngAction = new MsrmntInfo(this);
                m_DrngAction.Execute(e.Item == bbiMsrmntInfoArea ? "AREA" : "LINEAR");
            }
            finally
            {
                m_DrngAction = null;
            }
        }

        /// <summary>
        /// Lets the user draw a rectangle as an auxiliary action, then returns the last entity of
        /// the active layout as that rectangle; the cast throws if something else was appended
        /// last. A cancelled command returns null.
        /// </summary>
        vdRect GetRect()
        {
            try
            {
                SetAuxAction(true);
                SetToolTip(ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("DefineRegion"));
                if (!vdDoc.CommandAction.CmdRect(null, null)) return null;
            }
            finally
            {
                SetAuxAction(false);
                ResetToolTip();
            }
            return (vdRect)vdDoc.ActiveLayOut.Entities[vdDoc.ActiveLayOut.Entities.Count - 1];
        }

        /// <summary>
        /// Takes X and Y steps from a dialog and a region from a user rectangle. It builds the
        /// grid, deletes the helper rectangle and purges it, then zooms, redraws and saves.
        /// </summary>
        private void bbiDrawingGrid_ItemClick(object sender, ItemClickEventArgs e)
        {
            var drngGrid = new GridSpec();
            drngGrid.m_Doc = this.vdDoc;
            using (GridDimensionsFrm dFrm = new GridDimensionsFrm(Guid.Empty))
            {
                if (dFrm.ShowDialog() == DialogResult.Cancel) return;
                drngGrid.m_XStep = dFrm.XDirLength;
                drngGrid.m_YStep = dFrm.YDirLength;
            }
            var rect = GetRect();
            if (rect == null) return;
            drngGrid.m_Region = new Box(rect.BoundingBox);

            drngGrid.BuildTheGrid(Proj);
            rect.Deleted = true;
            vdDoc.ClearEraseItems();
            vdDoc.ZoomExtents();
            DocDraw();
            this.SaveDoc();
        }

        private void bbiSearchText__Label_ItemClick(object sender, ItemClickEventArgs e)
        {
            DrngOperations.LabelSearch();
        }

        /// <summary>
        /// Returns true for each message, handled or not. Form-manager messages about this control
        /// unregister the operation mode; the application message Linuxtest enables Undo when the
        /// undo list has items. Sheet messages are ignored unless each non-empty target in the
        /// sheet spec matches this control, document, drawing and sheet. The remaining flags are
        /// then handled in a fixed order, so one message can carry several.
        /// </summary>
        public bool HandleNotification(INotificationMessage message)
        {
            //check if this is a notification for the form manager ------------------
            if (message is NotificationManagerNotificationMessage)
            {
                NotificationManagerNotificationMessage msg = message as NotificationManagerNotificationMessage;
                if (msg.Data == this)
                    switch (msg.Code)
                    {
                        case NotificationManagerNotificationCode.RemoveFromListenersAndDispose:
                            Notifications.NotificationsManager.RemoveNotificationClient(m_DrngOperations);
                            break;

                    }
                return true;
            }
            else if (message is ApplicationNotificationMessage)
            {
                ApplicationNotificationMessage appMessage = message as ApplicationNotificationMessage;
                switch (appMessage.Code)
                {
                    case ApplicationNotificationCode.Linuxtest:
                        bbiUndo.Enabled = m_ActionsList.HasItems;
                        break;

                }
                return true;
            }
            else if (vdDoc == null) return true;//without this check ArgumentException is thrown when updating gird properties

            //check if this is a notification for this doc
            SheetNotificationMessage snMess = message as SheetNotificationMessage;
            if (snMess == null) return true;

            SheetSpecNtfMsg ssn = snMess.SheetSpec as SheetSpecNtfMsg;
            if (ssn != null)
            {
                if (ssn.DocCtrl != null && ssn.DocCtrl != this) return true;//not for this instance of DocCtrl
                if (ssn.SheetDoc != null && ssn.SheetDoc != vdDoc) return true;//not for this document
                if (ssn.DrawingId != Guid.Empty && ssn.DrawingId != new Guid(vdDocumentExt.DrawingGID(vdDoc))) return true;//not for this document
                if (ssn.SheetId != Guid.Empty && ssn.SheetId != new Guid(SheetGID)) return true;//not for this document
            }

            //if we are here this notifica for this doc
            //-----------------------------------------------
            bool refreshDrawing = false;

            //Properties Changed
            if ((snMess.Code & SheetNotificationMessageCode.MeasurementSettingsChanged) == SheetNotificationMessageCode.MeasurementSettingsChanged)
                MeasurementSettings.PrepareDoc(vdDoc);

            //Freeze Doc
            if ((snMess.Code & SheetNotificationMessageCode.StopCommand) == SheetNotificationMessageCode.StopCommand)
            {
                // Calls InAction on the document and discards the result.
                vdDocumentExt.InAction(vdDoc);
            }
            //Rollback of Sheet changes 
            if ((snMess.Code & SheetNotificationMessageCode.RollbackChanges) == SheetNotificationMessageCode.RollbackChanges)
            {
                // Rollback unlocks the sheet, cancels the running command and marks shutdown so
                // later action loops are cancelled, then asks the view to close this document;
                // nothing is saved.
                Proj.Services.UnLockSheet(Proj.ProjGID, new Guid(vdDocumentExt.DrawingGID(vdDoc)), new Guid(SheetGID));

                vdDoc.CommandAction.Cancel();  // reject current command

                m_ShuttingDown = true;
                Notifications.NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.ActiveDocument_BeforeClose, Proj.ProjGID, this));
            }

            //SheetClose
            if ((snMess.Code & SheetNotificationMessageCode.SheetCloseAndSaveChanges) == SheetNotificationMessageCode.SheetCloseAndSaveChanges)
            {
                // The running command is cancelled before saving; SaveDoc does nothing for a
                // read-only sheet.
                vdDoc.CommandAction.Cancel();  // reject current command
                this.SaveDoc();
            }

            // Button refreshes are applied only to the sheet whose tab is selected.
            if (IsSelected && (snMess.Code & SheetNotificationMessageCode.ButtonsChanged) == SheetNotificationMessageCode.ButtonsChanged)
                SetButtons();

            //LoadDoc
            if ((snMess.Code & SheetNotificationMessageCode.LoadDoc) == SheetNotificationMessageCode.LoadDoc)
            {

                // The notification key is per sheet, so a LoadDoc already done for this sheet is
                // not repeated. A replacing drawing loads as a first load; other loads run as
                // reloads.
                string notifId = "LoadDoc=" + SheetGID;
                if (!Notifications.NotificationsManager.IsNtfctnDone(notifId))//important to avoid s scond execution of LoadDoc()
                    LoadDoc(!snMess.ReplacingDrawing);
            }

            if ((snMess.Code & SheetNotificationMessageCode.HighlightMsrmntInstance) == SheetNotificationMessageCode.HighlightMsrmntInstance)
            {
                // Data is read as semicolon-separated Key=value tokens. InstanceId must be numeric
                // or Convert.ToInt32 throws; Highlight is compared to "true" ignoring case.
                string msrmntGID = ilLIB.ReadToken("MeasurementGID", snMess.Data.ToString(), ";");
                int InstanceId = Convert.ToInt32(ilLIB.ReadToken("InstanceId", snMess.Data.ToString(), ";"));
                bool highlight = String.Compare(ilLIB.ReadToken("Highlight", snMess.Data.ToString(), ";"), "true", true) == 0;
                HighlightInstanceFigures(msrmntGID, InstanceId, highlight);
            }

            if ((snMess.Code & SheetNotificationMessageCode.HighLightFigure) == SheetNotificationMessageCode.HighLightFigure)
            {
                // The figure id goes through the toInt extension before the highlight state is
                // applied.
                int figId = ilLIB.ReadToken("FigId", snMess.Data.ToString(), ";").toInt(false);
                bool highlight = String.Compare(ilLIB.ReadToken("Highlight", snMess.Data.ToString(), ";"), "true", true) == 0;
                HighlightFigure(figId, highlight);
            }

            // Scale, rotation, axes, scale dimensions, background, black-and-white, title and
            // regenerate all come after this point, so they are skipped when the sheet has no main
            // drawing insert.
            vdInsert drng = vdDocumentExt.MainDrawing(vdDoc);
            if (drng == null) return true;

            IDrawingProperties docProps = vdDocumentExt.DrawingPropsOfSheet(vdDoc, Proj);

            //Scale Changed
            if (docProps != null && (snMess.Code & SheetNotificationMessageCode.ScaleChanged) == SheetNotificationMessageCode.ScaleChanged)
            {
                // The main drawing insert is rescaled from the sheet's properties, with 0 as the
                // last argument.
                vdInsertExt.Setup(drng, docProps.ScaleX(vdDoc), docProps.ScaleY(vdDoc), 0);
                refreshDrawing = true;
            }

            //Rotation Changed
            if (docProps != null && (snMess.Code & SheetNotificationMessageCode.RotationAngleChanged) == SheetNotificationMessageCode.RotationAngleChanged)
            {
                // Rotation goes through the project mediator with the angle in degrees.
                Proj.MdtrExec(ProjMdtrActions.RotateDrawing, new RotateDrawingPrms() { sheetDoc = vdDoc, angleInDegrees = docProps.RotationAngle }, false);
                refreshDrawing = true;
            }

            //Show Origin Axes
            if ((snMess.Code & SheetNotificationMessageCode.ShowOriginAxes) == SheetNotificationMessageCode.ShowOriginAxes)
            {
                vdDocumentExt.DrawOriginAxes(vdDoc, Proj);
                refreshDrawing = true;
            }

            //Show ScaleWdth
            if ((snMess.Code & SheetNotificationMessageCode.ShowScaleDimensions) == SheetNotificationMessageCode.ShowScaleDimensions)
            {
                vdDocumentExt.DrawScaleDimensions(vdDoc, Proj, true);
                refreshDrawing = true;
            }

            //Show Background
            if (docProps != null && (snMess.Code & SheetNotificationMessageCode.BackgroundColorChanged) == SheetNotificationMessageCode.BackgroundColorChanged)
            {
                vdDoc.Palette.Background = docProps.BackgroundColor;
                refreshDrawing = true;
            }

            if ((snMess.Code & SheetNotificationMessageCode.LoadDocBW) == SheetNotificationMessageCode.LoadDocBW)
            {
                // The black-and-white state comes from the sheet spec; the refresh step at the end
                // still runs.
                this.bbiBW.Down = ssn.InBW;
                SetDocBackgroundColor(this.bbiBW.Down);
                // continue with refresh drawing
            }

            // The tab title changes only when the message names this sheet explicitly and the new
            // title is not empty.
            if (docProps != null && ssn != null && ssn.SheetId == new Guid(SheetGID))
                if ((snMess.Code & SheetNotificationMessageCode.SheetTitleChanged) == SheetNotificationMessageCode.SheetTitleChanged)
                    if (!string.IsNullOrEmpty(docProps.SheetTitle))
                        (this.Parent as DevExpress.XtraTab.XtraTabPage).Text = docProps.SheetTitle;

            if ((snMess.Code & SheetNotificationMessageCode.Regenerate) == SheetNotificationMessageCode.Regenerate)
                DocDraw(regen: true);

            // One zoom-to-extents and redraw covers whichever geometry flags were handled above.
            if (refreshDrawing)
            {
                vdDoc.ZoomExtents();
                DocDraw();
            }
            return true;
        }

        /// <summary>
        /// Deletes the selection only when the delete button is enabled, and reports the key as
        /// handled either way.
        /// </summary>
        protected override bool HandleDelete()
        {
            if (bbiDeleteX__Selected.Enabled) DrngOperations.DeleteSelection();
            return true;
        }

        /// <summary>
        /// Same toggle as F3 in BaseControl_vdKeyDown; here the check item's Down state is changed
        /// by the click itself rather than set from the osnap mode.
        /// </summary>
        private void bbiDisableOsnaps_ItemClick(object sender, ItemClickEventArgs e)
        {
            vdDocumentExt.SetOsnap(vdDoc, vdDoc.osnapMode != OsnapMode.DISABLE, ref m_CurOsnapMode);
        }
    }
}
