/*
 * Shows three drawings side by side in tabs (overlay, original and modified), each in its own
 * VectorDraw framed control. The caller sets Overlay, Original and Modified before the form loads.
 * On Load, InitDocs passes each one with its tab's active document to
 * vdDocumentExt.DuplicateDocument, then zooms to extents, redraws and hooks the action-loop event.
 * All zoom buttons share one handler, which acts on the selected tab's document through CurDoc. On
 * closing, pending actions are cancelled in all three documents.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using bririzoLib;
using ILVSLib;
using VectorDraw.Professional.vdObjects;
using VectorDraw.WinMessages;

namespace renleVio
{
    /// <summary>
    /// Summary description for DrawingsCompareFrm.
    /// </summary>
    public class DrawingsCompareFrm : ilForm, IDrawingsCompareFrm
    {
        /// <summary>
        /// The tab pages are added in the order Overlay, Original, Modified, and CurDoc compares
        /// against these fields to find the visible document.
        /// </summary>
        private DevExpress.XtraTab.XtraTabControl xtcDrawings;
        private DevExpress.XtraTab.XtraTabPage xtpOverlay;
        private DevExpress.XtraTab.XtraTabPage xtpOriginal;
        private DevExpress.XtraTab.XtraTabPage xtpModified;
        /// <summary>
        /// There is one framed control per tab, and each has its own active document, so zooming on
        /// one tab leaves the others unchanged.
        /// </summary>
        private vdControls.vdFramedControl vdfcOverlay;
        private vdControls.vdFramedControl vdfcOriginal;
        private vdControls.vdFramedControl vdfcModified;
        /// <summary>
        /// Owns the Tools bar with the zoom and exit buttons; the main menu and status bars are
        /// created hidden.
        /// </summary>
        private BarManager bmDrawingsCompare;
        private Bar bar1;
        private BarButtonItem bbiZoomIn;
        private BarButtonItem bbiZoomOut;
        private BarButtonItem bbiZoomExtents;
        private BarButtonItem bbiZoomWindow;
        private BarButtonItem bbiExit;
        private Bar bar2;
        private Bar bar3;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        /// <summary>
        /// Holds the BarManager, which is created with this container, so Dispose releases it.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="operationId">Id of current operation</param>
        public DrawingsCompareFrm(Guid operationId) : base(operationId)
        {
            // Must run first because it creates bmDrawingsCompare, which PrepareControls receives
            // next.
            InitializeComponent();

            //Apply normal/dark mode (if so selected)
            PrepareControls(bmDrawingsCompare, null, null, false);
        }

        /// <summary>
        /// Form load event handler
        /// </summary>
        /// <param name="sender">Control that triggered event</param>
        /// <param name="e">Event arguments</param>
        private void DrawingsCompareFrm_Load(object sender, EventArgs e)
        {
            AdjustScreenSize();

            // Reads Overlay, Original and Modified, so these must be assigned before the form is
            // shown.
            InitDocs();
            // InitDocs ends with the Modified tab selected, so the Overlay tab is selected again
            // here as the opening view.
            xtcDrawings.SelectedTabPage = xtpOverlay;

        }

        /// <summary>
        /// Get Current Document
        /// </summary>
        private vdDocument CurDoc
        {
            get
            {
                // Any tab other than Overlay or Original falls through to the Modified document.
                if (xtcDrawings.SelectedTabPage == xtpOverlay)
                    return vdfcOverlay.BaseControl.ActiveDocument;
                else if (xtcDrawings.SelectedTabPage == xtpOriginal)
                    return vdfcOriginal.BaseControl.ActiveDocument;
                else
                    return vdfcModified.BaseControl.ActiveDocument;
            }
        }

        #region Doc Events

        /// <summary>
        /// Initialize all tabs
        /// </summary>
        private void InitDocs()
        {
            // Each tab is selected before its control is set up, and the three blocks repeat this
            // order.
            xtcDrawings.SelectedTabPage = xtpOverlay;
            vdFramedControlExt.HideStyles(vdfcOverlay);
            vdDocumentExt.DuplicateDocument(Overlay, vdfcOverlay.BaseControl.ActiveDocument);
            vdfcOverlay.BaseControl.ActiveDocument.ZoomExtents();
            vdfcOverlay.BaseControl.ActiveDocument.Redraw(true);
            // The same handler is attached to all three documents, and it forwards to the shared
            // vdDocumentExt logic.
            vdfcOverlay.BaseControl.ActiveDocument.OnActionJobLoopEx += Doc_OnActionJobLoopEx;

            xtcDrawings.SelectedTabPage = xtpOriginal;
            vdFramedControlExt.HideStyles(vdfcOriginal);
            vdDocumentExt.DuplicateDocument(Original, vdfcOriginal.BaseControl.ActiveDocument);
            // Only the Original and Modified views get a black background; the overlay keeps its
            // palette.
            vdfcOriginal.BaseControl.ActiveDocument.Palette.Background = Color.Black;
            vdfcOriginal.BaseControl.ActiveDocument.ZoomExtents();
            vdfcOriginal.BaseControl.ActiveDocument.Redraw(true);
            vdfcOriginal.BaseControl.ActiveDocument.OnActionJobLoopEx += Doc_OnActionJobLoopEx;

            xtcDrawings.SelectedTabPage = xtpModified;
            vdFramedControlExt.HideStyles(vdfcModified); 
            vdDocumentExt.DuplicateDocument(Modified, vdfcModified.BaseControl.ActiveDocument);
            vdfcModified.BaseControl.ActiveDocument.Palette.Background = Color.Black;
            vdfcModified.BaseControl.ActiveDocument.ZoomExtents();
            vdfcModified.BaseControl.ActiveDocument.Redraw(true);
            vdfcModified.BaseControl.ActiveDocument.OnActionJobLoopEx += Doc_OnActionJobLoopEx;
        }

        /// <summary>
        /// Handle Action Begin/Reset on document
        /// </summary>
        private void Doc_OnActionJobLoopEx(object sender, object action, MessageManager.MSG msg, ref bool cancel)
        {
            // Passes cancel by reference so the shared helper can stop the action.
            vdDocumentExt.HandleDocOnActionJobLoopExEvent(sender, action, msg, ref cancel);
        }

        /// <summary>
        /// Doc rendered with result of VectorComparison function
        /// </summary>
        public vdDocument Overlay { get; set; }

        /// <summary>
        /// Original Source doc for comparison
        /// </summary>
        public vdDocument Original { get; set; }

        /// <summary>
        /// Modified Target doc for comparison
        /// </summary>
        public vdDocument Modified { get; set; }
        #endregion

        #region Form Events
        /// <summary>
        /// Handle FormClosing Event
        /// </summary>
        /// <param name="sender">Control that fired the event</param>
        /// <param name="e">Event Arguments</param>
        private void DrawingsCompareFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Actions are cancelled in every document, not just the visible one, because each may
            // hold a running action.
            vdDocumentExt.CancelAllActions(vdfcOverlay.BaseControl.ActiveDocument);
            vdDocumentExt.CancelAllActions(vdfcOriginal.BaseControl.ActiveDocument);
            vdDocumentExt.CancelAllActions(vdfcModified.BaseControl.ActiveDocument);

            //Restore form if minimized
            if (WindowState == FormWindowState.Minimized)
                WindowState = FormWindowState.Normal;
        }

        private void bbiExit_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Closing raises FormClosing, which cancels the documents' actions.
            Close();
        }

        /// <summary>
        /// Handles zoom operations
        /// </summary>
        private void bbiZoomAction_ItemClick(object sender, ItemClickEventArgs e)
        {
            // CurDoc is evaluated again for the call. e.Item tells the helper which of the four
            // zoom buttons was pressed.
            if (CurDoc != null)
                vdDocumentExt.ZoomAction(CurDoc, e.Item);
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the three tabs fill the form under a top dock, and the four zoom
        /// buttons share one click handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.xtcDrawings = new DevExpress.XtraTab.XtraTabControl();
            this.xtpOverlay = new DevExpress.XtraTab.XtraTabPage();
            this.vdfcOverlay = new vdControls.vdFramedControl();
            this.xtpOriginal = new DevExpress.XtraTab.XtraTabPage();
            this.vdfcOriginal = new vdControls.vdFramedControl();
            this.xtpModified = new DevExpress.XtraTab.XtraTabPage();
            this.vdfcModified = new vdControls.vdFramedControl();
            this.bmDrawingsCompare = new DevExpress.XtraBars.BarManager(this.components);
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.bbiZoomIn = new DevExpress.XtraBars.BarButtonItem();
            this.bbiZoomOut = new DevExpress.XtraBars.BarButtonItem();
            this.bbiZoomExtents = new DevExpress.XtraBars.BarButtonItem();
            this.bbiZoomWindow = new DevExpress.XtraBars.BarButtonItem();
            this.bbiExit = new DevExpress.XtraBars.BarButtonItem();
            this.bar2 = new DevExpress.XtraBars.Bar();
            this.bar3 = new DevExpress.XtraBars.Bar();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            ((System.ComponentModel.ISupportInitialize)(this.xtcDrawings)).BeginInit();
            this.xtcDrawings.SuspendLayout();
            this.xtpOverlay.SuspendLayout();
            this.xtpOriginal.SuspendLayout();
            this.xtpModified.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bmDrawingsCompare)).BeginInit();
            this.SuspendLayout();
            // 
            // ttcCommon
            // 
            this.ttcCommon.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.ttcCommon.Appearance.Options.UseFont = true;
            // 
            // xtcDrawings
            // 
            this.xtcDrawings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtcDrawings.Location = new System.Drawing.Point(0, 49);
            this.xtcDrawings.Name = "xtcDrawings";
            this.xtcDrawings.SelectedTabPage = this.xtpOverlay;
            this.xtcDrawings.Size = new System.Drawing.Size(760, 509);
            this.xtcDrawings.TabIndex = 0;
            this.xtcDrawings.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtpOverlay,
            this.xtpOriginal,
            this.xtpModified});
            // 
            // xtpOverlay
            // 
            this.xtpOverlay.Controls.Add(this.vdfcOverlay);
            this.xtpOverlay.Name = "xtpOverlay";
            this.xtpOverlay.Size = new System.Drawing.Size(754, 481);
            this.xtpOverlay.Text = "Overlay";
            // 
            // vdfcOverlay
            // 
            this.vdfcOverlay.AccessibleRole = System.Windows.Forms.AccessibleRole.Pane;
            this.vdfcOverlay.DisplayPolarCoord = false;
            this.vdfcOverlay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vdfcOverlay.HistoryLines = ((uint)(3u));
            this.vdfcOverlay.Location = new System.Drawing.Point(0, 0);
            this.vdfcOverlay.Name = "vdfcOverlay";
            this.vdfcOverlay.PropertyGridWidth = ((uint)(300u));
            this.vdfcOverlay.Size = new System.Drawing.Size(754, 481);
            this.vdfcOverlay.TabIndex = 0;
            // 
            // xtpOriginal
            // 
            this.xtpOriginal.Controls.Add(this.vdfcOriginal);
            this.xtpOriginal.Name = "xtpOriginal";
            this.xtpOriginal.Size = new System.Drawing.Size(754, 481);
            this.xtpOriginal.Text = "Original";
            // 
            // vdfcOriginal
            // 
            this.vdfcOriginal.AccessibleRole = System.Windows.Forms.AccessibleRole.Pane;
            this.vdfcOriginal.DisplayPolarCoord = false;
            this.vdfcOriginal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vdfcOriginal.HistoryLines = ((uint)(3u));
            this.vdfcOriginal.Location = new System.Drawing.Point(0, 0);
            this.vdfcOriginal.Name = "vdfcOriginal";
            this.vdfcOriginal.PropertyGridWidth = ((uint)(300u));
            this.vdfcOriginal.Size = new System.Drawing.Size(754, 481);
            this.vdfcOriginal.TabIndex = 0;
            // 
            // xtpModified
            // 
            this.xtpModified.Controls.Add(this.vdfcModified);
            this.xtpModified.Name = "xtpModified";
            this.xtpModified.Size = new System.Drawing.Size(754, 481);
            this.xtpModified.Text = "Modified";
            // 
            // vdfcModified
            // 
            this.vdfcModified.AccessibleRole = System.Windows.Forms.AccessibleRole.Pane;
            this.vdfcModified.DisplayPolarCoord = false;
            this.vdfcModified.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vdfcModified.HistoryLines = ((uint)(3u));
            this.vdfcModified.Location = new System.Drawing.Point(0, 0);
            this.vdfcModified.Name = "vdfcModified";
            this.vdfcModified.PropertyGridWidth = ((uint)(300u));
            this.vdfcModified.Size = new System.Drawing.Size(754, 481);
            this.vdfcModified.TabIndex = 0;
            // 
            // bmDrawingsCompare
            // 
            this.bmDrawingsCompare.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar1,
            this.bar2,
            this.bar3});
            this.bmDrawingsCompare.DockControls.Add(this.barDockControlTop);
            this.bmDrawingsCompare.DockControls.Add(this.barDockControlBottom);
            this.bmDrawingsCompare.DockControls.Add(this.barDockControlLeft);
            this.bmDrawingsCompare.DockControls.Add(this.barDockControlRight);
            this.bmDrawingsCompare.Form = this;
            this.bmDrawingsCompare.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.bbiZoomIn,
            this.bbiZoomOut,
            this.bbiZoomExtents,
            this.bbiZoomWindow,
            this.bbiExit});
            this.bmDrawingsCompare.MainMenu = this.bar2;
            this.bmDrawingsCompare.MaxItemId = 9;
            this.bmDrawingsCompare.StatusBar = this.bar3;
            // 
            // bar1
            // 
            this.bar1.BarName = "Tools";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiZoomIn, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiZoomOut),
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiZoomExtents),
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiZoomWindow),
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiExit, true)});
            this.bar1.OptionsBar.AllowQuickCustomization = false;
            this.bar1.OptionsBar.DrawDragBorder = false;
            this.bar1.OptionsBar.UseWholeRow = true;
            this.bar1.Text = "Tools";
            // 
            // bbiZoomIn
            // 
            this.bbiZoomIn.Caption = "ZoomIn";
            this.bbiZoomIn.Id = 3;
            this.bbiZoomIn.Name = "bbiZoomIn";
            this.bbiZoomIn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiZoomAction_ItemClick);
            // 
            // bbiZoomOut
            // 
            this.bbiZoomOut.Caption = "ZoomOut";
            this.bbiZoomOut.Id = 4;
            this.bbiZoomOut.Name = "bbiZoomOut";
            this.bbiZoomOut.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiZoomAction_ItemClick);
            // 
            // bbiZoomExtents
            // 
            this.bbiZoomExtents.Caption = "ZoomExtents";
            this.bbiZoomExtents.Id = 5;
            this.bbiZoomExtents.Name = "bbiZoomExtents";
            this.bbiZoomExtents.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiZoomAction_ItemClick);
            // 
            // bbiZoomWindow
            // 
            this.bbiZoomWindow.Caption = "ZoomWindow";
            this.bbiZoomWindow.Id = 6;
            this.bbiZoomWindow.Name = "bbiZoomWindow";
            this.bbiZoomWindow.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiZoomAction_ItemClick);
            // 
            // bbiExit
            // 
            this.bbiExit.Caption = "Exit";
            this.bbiExit.Id = 8;
            this.bbiExit.Name = "bbiExit";
            this.bbiExit.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiExit_ItemClick);
            // 
            // bar2
            // 
            this.bar2.BarName = "Main menu";
            this.bar2.DockCol = 0;
            this.bar2.DockRow = 1;
            this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar2.OptionsBar.MultiLine = true;
            this.bar2.OptionsBar.UseWholeRow = true;
            this.bar2.Text = "Main menu";
            this.bar2.Visible = false;
            // 
            // bar3
            // 
            this.bar3.BarName = "Status bar";
            this.bar3.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            this.bar3.DockCol = 0;
            this.bar3.DockRow = 0;
            this.bar3.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.bar3.OptionsBar.AllowQuickCustomization = false;
            this.bar3.OptionsBar.DrawDragBorder = false;
            this.bar3.OptionsBar.UseWholeRow = true;
            this.bar3.Text = "Status bar";
            this.bar3.Visible = false;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.bmDrawingsCompare;
            this.barDockControlTop.Size = new System.Drawing.Size(760, 49);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 558);
            this.barDockControlBottom.Manager = this.bmDrawingsCompare;
            this.barDockControlBottom.Size = new System.Drawing.Size(760, 23);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 49);
            this.barDockControlLeft.Manager = this.bmDrawingsCompare;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 509);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(760, 49);
            this.barDockControlRight.Manager = this.bmDrawingsCompare;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 509);
            // 
            // DrawingsCompareFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(760, 581);
            this.Controls.Add(this.xtcDrawings);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "DrawingsCompareFrm";
            this.ShowInTaskbar = false;
            this.Text = "DrawingsCompareFrm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DrawingsCompareFrm_FormClosing);
            this.Load += new System.EventHandler(this.DrawingsCompareFrm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.xtcDrawings)).EndInit();
            this.xtcDrawings.ResumeLayout(false);
            this.xtpOverlay.ResumeLayout(false);
            this.xtpOriginal.ResumeLayout(false);
            this.xtpModified.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.bmDrawingsCompare)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
