/*
 * Shows a DevExpress TreeList for the project's 2D measurement sheets and keeps it in step with
 * the open documents. Loading hands the real setup to AfterLoad, which restores the saved layout
 * and then calls the virtual SetupImages, SetupTree and UpdateTree hooks that subclasses fill in.
 * HandleNotification routes this project's save, close and view messages to the matching handlers.
 * Visibility changes are not applied to the tree itself but are passed to the active document
 * control that CurDocCtrl returns. The protected fields carry focus state from a refresh's start
 * message to its end message, so those two messages must come as a pair.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using VectorDraw.Professional.ActionCollection;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.Constants;
using VectorDraw.Serialize;
using VectorDraw.Geometry;
using VectorDraw.Actions;
using VectorDraw.Professional.Utilities;

using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

using bririzoLib;
using HostServices;
using ILVSLib;
using ILStandardLIB;


namespace renleVio
{
	public partial class Base2dTreeCtrl : MainCtrl
	{
		/// <summary>
		/// Is non-null only while the active module is a 2D measurement UI, so every caller here
		/// checks it for null before passing anything on.
		/// </summary>
		public IDocMsrmnts2dCtrl CurDocCtrl
		{ 
			get
			{
				return (ProjUI.ActiveModule is IProjectModuleMsrmnts2dUI)
								?  (ProjUI.ActiveModule as IProjectModuleMsrmnts2dUI).CurDocCtrl
								: null;
			}
		}

		public TreeList TreeList { get { return tlMain; } }
        /// <summary>
        /// Set by GoToFirstNode after its first call, so later calls no longer move focus back to
        /// the top.
        /// </summary>
        protected bool TreeListSorted { get; set; }

        /// <summary>
        /// Holds the key of the node that had focus when a refresh started. Both RefreshOperation
        /// and DrawingSelectedPageChanged restore focus from it, and the end of a refresh clears
        /// it.
        /// </summary>
        protected object m_CurFocusedNodeKey = null;
        protected bool m_SettingMeasurementVisibility = false;
        protected int m_Loading = 0;
        /// <summary>
        /// True only between a refresh's START message and its closing message.
        /// </summary>
        protected bool m_SkipFocusingNode = false;

        public Base2dTreeCtrl()
		{
			InitializeComponent();
		}

		public Base2dTreeCtrl(IProjectUI projUI)
			: base(projUI)
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
            tlMain.Tag = CtrlAuxName;
            sccMainTree.Tag = CtrlAuxName;
        }

		public override void ExportFormToXLS(string XLSFilename)
		{
			ilLIB.ExportFormControls(XLSFilename, this, bmMain);
		}

        /// <summary>
        /// Activating this control always puts keyboard focus in the tree.
        /// </summary>
        protected override void ActivateCtrl()
        {
            tlMain.Select();
            tlMain.Focus();
        }

        /// <summary>
        /// Whatever the sender, clicks are treated as coming from the tree.
        /// </summary>
        protected override System.Windows.Forms.Control GetClickedControl(object sender)
        {
            return tlMain;
        }
        
        /// <summary>
        /// After the base class handles a menu item, the tree is set up again and refreshed with
        /// focus at the top.
        /// </summary>
        protected override void HandleDXItemOnClick(object sender, EventArgs args)
        {
            base.HandleDXItemOnClick(sender, args);
            SetupTree();
            UpdateTree(true);
        }

        /// <summary>
        /// Hiding Panel2 lets the tree fill the splitter. AfterLoad is posted with BeginInvoke so
        /// that it runs after Load returns, when FindForm and the saved layout can be used.
        /// </summary>
        private void Base2dTreeCtrl_Load(object sender, EventArgs e)
        {
            sccMainTree.PanelVisibility = SplitPanelVisibility.Panel1;
            BeginInvoke(new MethodInvoker(AfterLoad));
        }

        /// <summary>
        /// In the designer nothing is restored or built. The layout key is made from the host
        /// form's name and matches the key that ProjectClosing saves under.
        /// </summary>
        protected virtual void AfterLoad()
        {
            if (ilLIB.InDesignMode(this))
                return;
            ilLIB.RestoreControlLayout(this,@"Obletix\" + FindForm().Name);

            PrepareControls(null, null, "", false);

            SetupImages();
            SetupTree();
            UpdateTree(true);

            ppMain.BeforePopup += ppMain_BeforePopup;
            tlMain.OptionsMenu.ShowExpandCollapseItems = false;
        }

        protected virtual void BeforePopup()
        {
        }

        private void ppMain_BeforePopup(object sender, CancelEventArgs e)
        {
            BeforePopup();
        }
        
        /// <summary>
        /// On a right click outside the current selection, the selection shrinks to the clicked
        /// node, or to the old focused node when empty space was clicked, so the menu acts on what
        /// the user pointed at. A right click inside a multi-selection leaves it as it is.
        /// </summary>
        protected void TreeList_MouseDown(object sender, MouseEventArgs e)
        {
            TreeList tl = sender as TreeList;
            if (e.Button == MouseButtons.Right)
            {
                TreeListHitInfo info = tl.CalcHitInfo(e.Location);
                if (info.Node == null || !tl.Selection.Contains(info.Node))
                {
                    TreeListNode OldFocusedNode = tl.FocusedNode;
                    tl.Selection.UnselectAll();
                    if (info.Node != null)
                        tl.SetFocusedNode(info.Node);
                    else
                        tl.SetFocusedNode(OldFocusedNode);
                    tl.Selection.SelectNode(tl.FocusedNode);
                }

                // No context menu is shown over the summary footer.
                if (info.HitInfoType != HitInfoType.SummaryFooter)
                    ppMain.ShowPopup(Control.MousePosition);
            }
            else
			{
                // With Shift or Ctrl held, focus is left alone so the TreeList's own multi-select
                // handling can run.
                bool bShiftPressed = (ModifierKeys & Keys.Shift) == Keys.Shift;
                bool bControlPressed = (ModifierKeys & Keys.Control) == Keys.Control;

                if (!bShiftPressed && !bControlPressed)
                {
                    TreeListHitInfo info = tl.CalcHitInfo(e.Location);
                    if (info.Node != null)
                        tl.FocusedNode = info.Node;
                }
            }
        }
                
        protected void GoToFirstNode()
        {
            if (!TreeListSorted)
            {
                tlMain.SetFocusedNode(tlMain.GetNodeByVisibleIndex(0));
                TreeListSorted = true;
            }
        }

        protected virtual void SetMeasurementVisibility(string Id, bool Set2Visible)
		{
		}

        /// <summary>
        /// Only measurement layers count, and a frozen layer means hidden. EndUpdate sits in
        /// finally so the tree is never left locked when a call throws.
        /// </summary>
        protected void SetSheetMeasurementsVisibility(vdDocument doc)
        {
            if (doc == null) return;

            try
            {
                tlMain.BeginUpdate();

                foreach (vdLayer Layer in doc.Layers)
                    if (Layer.IsMeasurementLayer())
                        SetMsrmntVisibility(Layer.MeasurementGID(), !Layer.IsFrozen());
            }
            finally
            {
                tlMain.EndUpdate();
            }
        }

        /// <summary>
        /// A key saved by a refresh wins. Otherwise the node whose key is the current sheet's GUID,
        /// parsed from its string form, gets focus.
        /// </summary>
        protected virtual void DrawingSelectedPageChanged()
        {
            tlMain.Refresh();

            if (m_CurFocusedNodeKey != null)
                tlMain.SetFocusedNode(tlMain.FindNodeByKeyID(m_CurFocusedNodeKey));
            else if (CurDocCtrl != null)
                tlMain.FocusedNode = tlMain.FindNodeByKeyID(TypeDescriptor.GetConverter(typeof(Guid)).ConvertFrom(CurDocCtrl.SheetGID));
        }

        protected virtual void SetupTree()
        {
            tlMain.SelectImageList = bmMain.Images;
            tlMain.OptionsNavigation.AutoFocusNewNode = true;

            foreach (TreeListColumn c in tlMain.Columns)
            {
                c.OptionsColumn.ReadOnly = true;
                c.OptionsColumn.AllowEdit = false;
                c.OptionsColumn.AllowFocus = false;
            }
        }

        /// <summary>
        /// The base version only sets how selection looks and does not use focusToTop.
        /// </summary>
        protected virtual void UpdateTree(bool focusToTop)
        {
            tlMain.OptionsSelection.EnableAppearanceFocusedCell = false;
            tlMain.OptionsSelection.InvertSelection = true;
            tlMain.OptionsSelection.UseIndicatorForSelection = true;
        }

		protected virtual void RefreshTree()
		{
            tlMain.Refresh();
		}

		protected virtual void SetupImages()
		{
		}

		protected virtual void SetNodeImage(GetSelectImageEventArgs e)
		{
		}

        /// <summary>
        /// Saves the layout only when the control is visible and sits on a form, since FindForm
        /// supplies the key.
        /// </summary>
        protected virtual void ProjectClosing()
        {
			if (Visible && FindForm() != null)
                ilLIB.SaveControlLayout(this, @"Obletix\" + FindForm().Name, null);
		}

		protected virtual void SaveProject()
		{
		}

        /// <summary>
        /// Expects a list of page-id strings; anything else is ignored. A sheet is opened only when
        /// exactly one page was added, but the first added page gets tree focus in every case.
        /// </summary>
        protected void SheetsAdded(object data, DrawingOperationMode drawingOperationMode)
        {
            List<string> lOpenedPageIDs = data as List<string>;
            if (lOpenedPageIDs != null && lOpenedPageIDs.Count > 0)
            {
                if (lOpenedPageIDs.Count == 1)
                    MsrmntsBaseUIIntfc.OpenSheet(Proj, lOpenedPageIDs[0], true, drawingOperationMode);

                tlMain.FocusedNode = tlMain.FindNodeByKeyID(TypeDescriptor.GetConverter(typeof(Guid)).ConvertFrom(lOpenedPageIDs[0]));
            }
        }

        /// <summary>
        /// The flag is inverted: select = true hides every measurement and false shows them.
        /// </summary>
        protected void SetMsrmntsSelection(bool select)
		{
			if (CurDocCtrl != null)
			{
                try
                {
                    tlMain.BeginUpdate();
				    CurDocCtrl.SetAllMeasurementsVisibility(!select);
                }
                finally
                {
                    tlMain.EndUpdate();
                }
			}
		}

		/// <summary>
		/// Has no effect when no 2D measurement document is active.
		/// </summary>
		public void SetMsrmntVisibility(string msrmntId = null, bool set2Visible = true)
		{
			if (CurDocCtrl != null)
				CurDocCtrl.MsrmntVisibilityNotification(msrmntId, set2Visible);
		}

        /// <summary>
        /// A null data value updates every open document tab. A document control or a vdDocument
        /// limits the update to the tab that matches it.
        /// </summary>
        private void SynchronizeMeasurementsVisibility(object data)
        {
            for (int i = 0; i < ProjUI.DocsContainer.TabPages.Count; i++)
            {
                IDocMsrmnts2dCtrl dc = ProjUI.DocsContainer.FormInTabPage(ProjUI.DocsContainer.TabPages[i]) as IDocMsrmnts2dCtrl;
                if (dc != null && (data == null || (data as IDocMsrmnts2dCtrl) == dc || (data as vdDocument) == dc.vdDoc))
                    SetSheetMeasurementsVisibility(dc.vdDoc);
            }
        }

        /// <summary>
        /// Only "START" opens a refresh; any other code closes it. For example, if the saved key
        /// still exists after the rebuild, that node gets focus again; otherwise focus falls to the
        /// first visible node.
        /// </summary>
        private void RefreshOperation(string code)
        {
            bool startRefresh = (code == "START");
            if (startRefresh)
            {
                m_SkipFocusingNode = true;
                m_CurFocusedNodeKey = (tlMain.FocusedNode != null) ? tlMain.FocusedNode[tlMain.KeyFieldName] : null;
                tlMain.BeginUpdate();
            }
            else
            {
                tlMain.EndUpdate();
                UpdateRepositoryItems(true);

                m_SkipFocusingNode = false;
                TreeListNode n;
                if ((n = tlMain.FindNodeByKeyID(m_CurFocusedNodeKey)) != null)
                    tlMain.SetFocusedNode(n);
                else
                    tlMain.SetFocusedNode(tlMain.GetNodeByVisibleIndex(0));
                m_CurFocusedNodeKey = null;
            }

        }

        protected virtual void SetVisibilityColumnFocus(TreeListNode node)
        {
        }

        /// <summary>
        /// Only messages carrying this project's GUID are handled, and the method always returns
        /// true.
        /// </summary>
        public override bool HandleNotification(INotificationMessage message)
		{
            base.HandleNotification(message);

            if (message is ProjectDomainNotificationMessage)
			{
				ProjectDomainNotificationMessage msg = message as ProjectDomainNotificationMessage;
				if (msg.ProjId == Proj.ProjGID)
				{
					switch (msg.Code)
					{
						case ProjectDomainNotificationCode.Save:
                            // A hidden control skips its save hook.
                            if (Visible)
                                SaveProject();
							break;
                        case ProjectDomainNotificationCode.Close:
                            ProjectClosing(); break;
					}
				}
			}
            else if (message is ProjectViewNotificationMessage)
            {
                ProjectViewNotificationMessage msg = message as ProjectViewNotificationMessage;
                if (msg.ProjId == Proj.ProjGID)
                {
                    switch (msg.Code)
                    {
                        case ProjectViewNotificationCode.SheetActivated:
                            DrawingSelectedPageChanged();
                            // Runs after the page change so that it gets the node that was just
                            // focused.
                            SetVisibilityColumnFocus(tlMain.FocusedNode);
                            break;

                        case ProjectViewNotificationCode.RefreshMeasurement:
                            SynchronizeMeasurementsVisibility(msg.Data);
                            break;

                        case ProjectViewNotificationCode.RefreshCalloutMeasurement:
                            RefreshOperation(msg.Data.ToString());
                            break;

                        case ProjectViewNotificationCode.InitializeLayout:
                            // Runs once per control, and only when it is visible, because
                            // IsInitialized is set on the first pass.
                            if (Visible && !IsInitialized)
                            {
                                tlMain.OptionsLayout.LayoutVersion = LayoutVersion;
                                PrepareDXPopupMenuItem(tlMain, "ResetLayout");
                                IsInitialized = true;
                            }
                            break;

                        case ProjectViewNotificationCode.OperationInProgress:
                            // A true value opens a batched update and false closes it; any other
                            // data is ignored.
                            if (msg.Data is bool)
                            {
                                if ((bool)msg.Data)
                                    tlMain.BeginUpdate();
                                else
                                    tlMain.EndUpdate();
                            }
                            break;
                    }
                }
            }

			return true;
		}
	}

	/// <summary>
	/// Keeps four image indexes, one for each display state of a node.
	/// </summary>
	public class TreeListImageStatus
	{
		public int Normal;
		public int Focused;
		public int Selected;
		public int Disabled;
	}
}
