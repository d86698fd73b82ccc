/*
 * Runs the default behaviour of an operation mode on a 2D drawing sheet. It reacts to mouse, key
 * and figure events passed in from the document controller, and keeps the grip selection up to
 * date through click and window selection, where Shift toggles figures in and out. It drags grips,
 * deletes, moves, rotates and mirrors selected figures, and adds or removes polyline nodes,
 * recording edits as actions in the controller's actions list. The figure under the mouse is
 * stored by the mouse-over handler and read later by selection and popup code. Paired calls must
 * stay balanced, and try/finally keeps them so: DisableCalc/EnableCalc, FreezeModifyEvents
 * Push/Pop and SetAuxAction(true/false).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ILStandardLIB;
using VectorDraw.Generics;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.ActionUtilities;
using VectorDraw.Actions;
using Actions = VectorDraw.Professional.CommandActions;
using VectorDraw.Professional.vdFigures;
using bririzoDrawings;
using VectorDraw.Render;
using bririzoLib;
using ILVSLib;
using ILVSLib.Notifications;
using System.Windows.Forms;
using HostServices;
using DevExpress.XtraBars;
using VectorDraw.WinMessages;

namespace renleVio 
{
  /// <summary>
  /// Base class whose virtual members mostly do nothing or return false, null or Guid.Empty, so
  /// derived modes override only what they need. Every member that reaches the document goes
  /// through m_DocCtrl.
  /// </summary>
  public class OperationModeBase: ILVSLib.INotificationClient, IOperationModeBase
  {
    #region Notifications

    public Guid NtfctnClientId
    { get { return Guid.Empty; } }

    /// <summary>
    /// Reads the project id through m_DocCtrl, so it needs the controller to be a DocCtrl instance.
    /// </summary>
    public Guid NtfctnGroupId
    { get { return Proj.ProjGID; } }

    public ILVSLib.NotificationClientClass NtfctnClass
    { get { return NotificationClientClass.IOperationMode; } }

    #endregion Notifications
    #region Properties

    #region Controller

    /// <summary>
    /// Typed as the interface, but m_DocCtrl casts it with 'as'. If the assigned object is not a
    /// DocCtrl, m_DocCtrl is null and every member that uses it throws NullReferenceException.
    /// </summary>
    public IDocMsrmnts2dCtrl DocCtrl { get; set; }

    #endregion Controller
    #region Doc

    public DocCtrl m_DocCtrl
    { get { return DocCtrl as DocCtrl; } }

    public VectorDraw.Professional.vdObjects.vdDocument vdDoc
    {
      get { return m_DocCtrl.vdDoc; }
    }

    /// <summary>
    /// Parses the controller's SheetGID string each time it is read. new Guid throws
    /// FormatException if the text is not in a GUID format.
    /// </summary>
    protected Guid vdDocId
    {
      get { return new Guid(m_DocCtrl.SheetGID); }
    }

    protected PopupMenu ppRightClick
    {
      get { return m_DocCtrl.ppRightClick; }
    }

    /// <summary>
    /// Passes through to the controller. When true, vdDoc_OnFigureMouseOver writes the hover
    /// tooltip. The move and rotate commands set it false while they run and set it back to true
    /// afterwards, not to its earlier value.
    /// </summary>
    public bool m_ControlTooltipInEvent
    {
      get { return m_DocCtrl.m_ControlTooltipInEvent; }
      set { m_DocCtrl.m_ControlTooltipInEvent = value; }
    }

    #endregion Doc
    #region Calculations

    /// <summary>
    /// Nesting counter: CalcEnabled is true only when every DisableCalc has been matched by an
    /// EnableCalc. For example, two DisableCalc calls followed by one EnableCalc leave the counter
    /// at 1, so CalcEnabled stays false.
    /// </summary>
    private int m_DisableCalc = 0;
    public bool CalcEnabled
    {
      get { return m_DisableCalc == 0; }
    }

    #endregion
    #region Recording

    /// <summary>
    /// Set by StartRecording and cleared by StopRecording. HideLayer reads it to keep the
    /// controller's DocAL layer visible while recording.
    /// </summary>
    private bool m_Recording = false;
    public bool Recording
    {
      get { return m_Recording; }
    }

    #endregion Recording

    #endregion Properties

    public IProjectDomainExt Proj
    { get { return m_DocCtrl.Proj; } }

    #region Fields

    protected vdFigure m_FigureOnMouseInPopup = null;

    protected vdFigure m_FigureOnMouseInPopup2 = null;

    /// <summary>
    /// Main figure under the mouse. It is set on MouseIn over an unlocked layer and cleared on
    /// MouseOut. DoSelect and GetPopupFigure read it.
    /// </summary>
    protected vdFigure m_FigureOnMouse = null;

    /// <summary>
    /// Copy of the mouse location taken when m_FigureOnMouse was set. It is cleared together with
    /// it.
    /// </summary>
    protected gPoint m_PointOnFigure = null;

    /// <summary>
    /// Maps each toolbar item to its real handler. HandleButton looks the clicked item up here, so
    /// each button routed through it must be registered.
    /// </summary>
    public Dictionary<BarItem, ItemClickEventHandler> Buttons = new Dictionary<BarItem, ItemClickEventHandler>();

    protected IAction m_ActionItem = null;

    #endregion Fields

    #region Constructor

    public OperationModeBase(DocCtrl docCtrl)
    {
      DocCtrl = docCtrl;
    }

    #endregion Constructor
    #region Virtual Methods

    public bool Disable_BaseControl_vdMouseDown { get; set; }
    public virtual void BaseControl_vdMouseDown(MouseEventArgs e, ref bool cancel)
    {}

    public bool Disable_BaseControl_vdKeyDown { get; set; }
    /// <summary>
    /// Escape first closes the right-click popup if it is open and cancels the key. Only when no
    /// popup is shown does it clear all grips and make the document the selected object.
    /// </summary>
    public virtual void BaseControl_vdKeyDown(KeyEventArgs e, ref bool cancel)
    {
      if (e.KeyCode == Keys.Escape)
      {
        if (ppRightClick.Visible)
        {
          ppRightClick.HidePopup();
          cancel = true;
        }
        else
        {
          vdDocumentExt.ClearAllGrips(vdDoc, vdDocumentExt.GetGripsCollection(vdDoc, false));
          m_DocCtrl.SetSelectedObject(vdDoc);
        }
      }
    }

    public bool Disable_BaseControl_vdDoubleClick { get; set; }
    public virtual void BaseControl_vdDoubleClick(EventArgs e, ref bool cancel)
    {}

    public bool Disable_vdDoc_OnFigureMouseOver { get; set; }
    public virtual void vdDoc_OnFigureMouseOver(object sender, vdFigure.FigureMouseEventArgs args)
    {
      // Figures on locked layers are not recorded on MouseIn, but MouseOut clears the stored
      // figure whatever the layer.
      if (args.MouseAction == vdFigure.FigureMouseEventArgs.FigureMouseAction.MouseIn && !args.Entity.Layer.Lock)
      {
        m_FigureOnMouse = AlcMultiline.GetMainFig(args.Entity);
        m_PointOnFigure = new gPoint(vdDoc.ActiveLayOut.OverAllActiveAction.MouseLocation);
      }
      else if (args.MouseAction == vdFigure.FigureMouseEventArgs.FigureMouseAction.MouseOut)
      {
        m_FigureOnMouse = null;
        m_PointOnFigure = null;
      }
      if (m_ControlTooltipInEvent)
      {
        // The tooltip does not check the figure's lock. For a locked measurement layer named "A1"
        // with result "12.5", the text is "A1 : 12.5 (Locked)". An empty result drops the " : "
        // part.
        if (args.MouseAction == vdFigure.FigureMouseEventArgs.FigureMouseAction.MouseIn)
        {
          var layer = AlcMultiline.GetMainFig(args.Entity).Layer;
          if (layer != null && layer.IsMeasurementLayer())
          {
            string res = layer.MeasurementRes();
            vdDoc.ToolTipText = string.Format("{0}{1}", layer.Name, (string.IsNullOrEmpty(res) ? "" : " : " + res)) + (layer.Lock ? " (Locked)" : "");
          }
          else
            vdDoc.ToolTipText = "";
        }
        else if (args.MouseAction == vdFigure.FigureMouseEventArgs.FigureMouseAction.MouseOut)
          vdDoc.ToolTipText = "";
      }
    }

    public bool Disable_vdDoc_OnAfterModifyObject { get; set; }
    /// <summary>
    /// Returns false for the HighLight and ShowGrips properties and true for any other property.
    /// Derived modes override this to react to real edits.
    /// </summary>
    public virtual bool vdDoc_OnAfterModifyObject(object sender, string propertyname)
    {
      if (ilLIB.IsEqual(propertyname, "HighLight") || ilLIB.IsEqual(propertyname, "ShowGrips"))
        return false;

      return true;
    }

    public bool Disable_vdDoc_OnBeforeModifyObject { get; set; }
    /// <summary>
    /// Same property split as the after-modify handler. cancel is never set here, so the change
    /// goes ahead.
    /// </summary>
    public virtual bool vdDoc_OnBeforeModifyObject(object sender, string propertyname, object newvalue, ref bool cancel)
    {
      if (ilLIB.IsEqual(propertyname, "HighLight") || ilLIB.IsEqual(propertyname, "ShowGrips"))
        return false;

      return true;
    }

    public bool Disable_vdDoc_FilterActionPoint { get; set; }
    public virtual void vdDoc_FilterActionPoint(object sender, object action, ref VectorDraw.Geometry.gPoint pt)
    {}

    #endregion Virtual Methods
    #region Event Handling

    protected void bbiUndo_ItemClick(object sender, ItemClickEventArgs e)
    {
      // While a command action is running, "U" is sent to that command so the undo acts inside it.
      // Otherwise the undo goes to the controller's actions list through HandleUndo with no undo
      // info.
      if (vdDoc.InAction())
        vdDoc.SendCommandActionString("U");
      else
        HandleUndo(null);
    }

    #endregion Event Handling

    /// <summary>
    /// For Revert.
    /// </summary>
    public virtual Guid GetFigureFocusId(vdFigure fig)
    {
      return Guid.Empty;
    }

    public virtual void HandleUndo(IUndoInfo undoInfo)
    {
      m_DocCtrl.m_ActionsList.Undo(undoInfo);
    }

    /// <summary>
    /// Common click handler for toolbar items. It looks up e.Item in Buttons and calls the stored
    /// handler with the original sender and arguments. A null item, a missing entry or a null
    /// handler is reported through ilLIB.ThrowExceptionSNH.
    /// </summary>
    public void HandleButton(object sender, ItemClickEventArgs e)
    {
      BarItem barItem = e.Item;
      if (barItem == null)
        ilLIB.ThrowExceptionSNH("Sender is not BarItem");
      ItemClickEventHandler hndlr = null;
      if (Buttons.TryGetValue(barItem, out hndlr))
      {
        if (hndlr == null)
          ilLIB.ThrowExceptionSNH(string.Format("Event handler is null ({0})", barItem.Name));
        hndlr(sender, e);
      }
      else
        ilLIB.ThrowExceptionSNH("Button not found");
    }

    /// <summary>
    /// Gets the length of line or polyline on which the mouse is.
    /// </summary>
    /// <param name="r">measured length</param>
    /// <returns>true if length is measured on the figure that mouse is on</returns>
    public virtual bool GetLength(ref double r)
    {
      return false;
    }

    public virtual void LabelSearch()
    {}

    public virtual void ZoomOnMsrmnt(Guid msrmntId)
    {}

    public virtual void ZoomOnLabel(vdInsert label)
    {}

    /// <summary>
    /// Edits a measurement.
    /// </summary>
    /// <param name="flag">+, -, * (create new object)</param>
    /// <returns>true if action is finished successfuly</returns>
    public virtual bool EditMeasurement(string flag, IActionsList actionsList = null)
    {
      return false;
    }

    /// <summary>
    /// For multiline/polyline measurements.
    /// </summary>
    public virtual void ContinueMeasurement(bool IsPlus, Guid msrmntId)
    {}

    /// <summary>
    /// If the operation mode supports qdefined measurements.
    /// </summary>
    /// <param name="msrmntType">Type of figure being added (DrawingOperationMode or 3D measurements)</param>
    /// <param name="msrmntSpecId">Id of YMsrmntSpec</param>
    /// <param name="msrmntParentId">Id of YMsrmnt figure</param>
    /// <returns>IMsrmntBase2d</returns>
    public virtual IMsrmntBase AddMeasurement(int msrmntType, Guid msrmntSpecId, Guid msrmntParentId, string msrmntDescr = "")
    {
      return null;
    }

    public virtual void EnableButtons(DrawingOperationMode dom, bool enable)
    {}

    public virtual void DeleteFigure(vdFigure fig, IActionsList actionsList)
    {}

    public virtual void DeleteMsrmntFigures(KeyValuePair<vdLayer, List<vdFigure>> msrmntFigs, IActionsList actionsList)
    {}

    /// <summary>
    /// For the control.
    /// </summary>
    public virtual void DeleteSelection()
    {
      // Deletes in two passes over the grip selection. The first pass deletes figures on the
      // listed special layers through DeleteFigure. The second groups the remaining
      // measurement-layer figures by layer. Figures already marked Deleted, including those
      // removed by the first pass, are skipped both times. SetButtons runs even when nothing was
      // selected.
      vdSelection GripSelection = vdDoc.GetGripsCollection(false);
      if (GripSelection.Count > 0)
      {
        try
        {
          // Child actions list under the controller's list. DeleteFigure and DeleteMsrmntFigures
          // both record into it, so the whole delete can be added to the parent as one entry.
          ActionsList deleteFiguresActionsList = new DeleteFiguresActionsList(m_DocCtrl.m_ActionsList);
          // Calculations stay off for the whole delete. The outer finally turns them back on even
          // if a step throws.
          DisableCalc();

          foreach (vdFigure fig in GripSelection)
          {
            if (fig.Deleted)
              continue;

            vdLayer layer = fig.Layer;
            if (layer.LayerIs(SpecialLayers.Average) || layer.LayerIs(SpecialLayers.Alignment) || layer.LayerIs(SpecialLayers.Section) || layer.LayerIs(SpecialLayers.Edge) || layer.LayerIs(SpecialLayers.TempAxis) || layer.LayerIs(SpecialLayers.Measure) || layer.LayerIs(SpecialLayers.Mesh))
              DeleteFigure(fig, deleteFiguresActionsList);
          }

          // Grouping lets DeleteMsrmntFigures see each layer once with all of its figures. Figures
          // a and b on L1 and c on L2 give two entries: L1 with [a, b] and L2 with [c].
          Dictionary<vdLayer, List<vdFigure>> msrmntFigs = new Dictionary<vdLayer, List<vdFigure>>();
          foreach (vdFigure fig in GripSelection)
          {
            if (fig.Deleted)
              continue;

            if (fig.Layer.IsMeasurementLayer())
            {
              List<vdFigure> figs = null;
              if (!msrmntFigs.TryGetValue(fig.Layer, out figs))
              {
                figs = new List<vdFigure>();
                msrmntFigs.Add(fig.Layer, figs);
              }
              figs.Add(fig);
            }
          }

          // The grip selection is emptied and the screen refreshed before the measurement figures
          // are deleted.
          vdSelectionExt.RemoveAllElements(GripSelection);
          vdDoc.ClearEraseItems();
          vdDoc.ActiveLayOut.RefreshGraphicsControl(vdDoc.ActiveLayOut.ActiveActionRender.control);

          try
          {
            // START and END notifications bracket the per-layer deletes and the save. END is sent
            // from the finally, so listeners get it even when a delete or SaveDoc throws.
            NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.DeletingMeasurement, Proj.ProjGID, "START"));
            foreach (KeyValuePair<vdLayer, List<vdFigure>> msrmntFig in msrmntFigs)
              DeleteMsrmntFigures(msrmntFig, deleteFiguresActionsList);

            m_DocCtrl.SaveDoc();
          }
          finally
          {
            NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.DeletingMeasurement, Proj.ProjGID, "END"));
          }

          // Reached only if nothing above threw. An exception skips this registration and goes
          // straight to the outer finally.
          deleteFiguresActionsList.ParentActionsList.Add(deleteFiguresActionsList, null, false);
        }
        finally
        {
          EnableCalc();
          m_DocCtrl.DocDraw(false);
        }
      }
      m_DocCtrl.SetButtons();
    }

    /// <summary>
    /// Each call must be matched by one EnableCalc, as done here with try/finally. The counter has
    /// no floor, so an extra EnableCalc drives it below zero and CalcEnabled reads false.
    /// </summary>
    public void DisableCalc()
    { m_DisableCalc++; }

    public void EnableCalc()
    { m_DisableCalc--; }

    /// <summary>
    /// The controller's recording state is changed only when enableRbutton is true. The local flag
    /// is set either way.
    /// </summary>
    public void StartRecording(bool enableRbutton)
    { m_Recording = true; if (enableRbutton) m_DocCtrl.SetRecording(true); }

    public void StopRecording(bool disableRbutton)
    {
      // Cancels the command action, then cancels the active action again and again until no open
      // loops remain, so nested actions are unwound before the flag is cleared. The loop ends only
      // if each CancelAction lowers OpenLoops.
      vdDoc.CommandAction.Cancel();
      while (vdDoc.CommandAction.OpenLoops > 0)
      {
        vdDoc.ActiveLayOut.ActiveAction.CancelAction(vdDoc.ActiveLayOut.ActiveAction);
      }
      m_Recording = false;
      if (disableRbutton)
        m_DocCtrl.SetRecording(false);
    }

    /// <summary>
    /// A null document cancels the event. Otherwise a lock-layer method is pushed for the duration
    /// of the pick: Default, plus EnableGetObjects when the document's current method includes
    /// OnWhenModifyActive. It is popped on both the success path and the failed-window path.
    /// </summary>
    protected void DoSelect(MouseEventArgs e, ref bool cancel)
    {
      if (vdDoc == null)
      {
        cancel = true;
        return;
      }
      vdDoc.ActiveLayOut.Document.LockLayerMethodStack.Push(vdDocument.LockLayerMethodEnum.Default | ((vdDoc.ActiveLayOut.Document.LockLayerMethod & vdDocument.LockLayerMethodEnum.OnWhenModifyActive) != 0 ? vdDocument.LockLayerMethodEnum.EnableGetObjects : vdDocument.LockLayerMethodEnum.Default));
      vdFigure fig;
      // A figure under the mouse takes priority over window selection. If the window pick fails,
      // the event is cancelled and the selected object is not updated.
      if ((fig = m_FigureOnMouse) != null)
        DoSelectFigure(fig, ref cancel);
      else if (!DoWindowSelection(e))
      {
        vdDoc.ActiveLayOut.Document.LockLayerMethodStack.Pop();
        cancel = true;
        return;
      }
      vdDoc.ActiveLayOut.Document.LockLayerMethodStack.Pop();
      // One grip figure becomes the selected object, several make the selection itself the
      // selected object, and none falls back to the document.
      vdSelection gripSelection = vdDocumentExt.GetGripsCollection(vdDoc, false);
      if (gripSelection.Count == 1)
        m_DocCtrl.SetSelectedObject(gripSelection[0]);
      else if (gripSelection.Count > 0)
        m_DocCtrl.SetSelectedObject(gripSelection);
      else
        m_DocCtrl.SetSelectedObject(vdDoc);
    }

    /// <summary>
    /// Auto grips are switched off so this method decides what gets grips. A right click is
    /// cancelled while InMeasurement is true; otherwise it selects first. Then, if HandleMouseDown
    /// allows it, a grip drag is tried. If a drag ran (DoGripMove returned false), the event is
    /// cancelled; otherwise the click becomes a selection.
    /// </summary>
    protected void HandleSelect(MouseEventArgs e, ref bool cancel)
    {
      vdDoc.EnableAutoGripOn = false;
      if (e.Button == MouseButtons.Right)
      {
        if (InMeasurement)
        {
          cancel = true;
          return;
        }
        DoSelect(e, ref cancel);
      }
      if (!vdDocumentExt.HandleMouseDown(vdDoc, e))
        return;

      if (!DoGripMove())
        cancel = true;
      else
        DoSelect(e, ref cancel);
    }

    /// <summary>
    /// Select a figure. If the method returns false, the content of gripEntities may still have been changed.
    /// </summary>
    /// <param name="fig">Figure to be selected</param>
    /// <param name="gripEntities">All Figures's that are selected (add fig)</param>
    /// <returns>True if the figures selection (content of GripEntities) changed</returns>
    protected virtual bool SelectFigure(vdSelection gripEntities, vdFigure fig)
    {
      // A null figure or one already in the selection returns false and leaves ShowGrips
      // untouched. Otherwise ShowGrips is set before AddItem runs, and the result of AddItem with
      // the RemoveInVisibleEntities check is returned.
      if(fig == null)
        return false;

      if (! gripEntities.FindItem(fig))
      {
        fig.ShowGrips = true;
        return gripEntities.AddItem(fig, false, vdSelection.AddItemCheck.RemoveInVisibleEntities);
      }
      return false;
    }

    /// <summary>
    /// Asks the user for a selection window starting at the click point. If the status is not
    /// Success, false is returned and the grip selection is left alone.
    /// </summary>
    private bool DoWindowSelection(MouseEventArgs e)
    {
      vdDocument doc = vdDoc;
      vdSelection GripSelection = vdDoc.GetGripsCollection(false);
      // Shift toggles figures in and out of the selection instead of replacing it.
      bool shiftDown = ((Control.ModifierKeys & Keys.Shift) == Keys.Shift);
      vdSelection returnSelection = null;
      VectorDraw.Actions.StatusCode status = doc.ActiveLayOut.ActionUtility.getUserStartWindowSelection(new System.Drawing.Point(e.X, e.Y), out returnSelection);

      if (status != StatusCode.Success)
        return false;

      // The existing grips are replaced only when Shift is up and the PickAdd setting is off.
      // Otherwise window results are merged into them.
      if (!shiftDown && !doc.ActiveLayOut.ActiveActionRender.GlobalProperties.PickAdd)
        vdDoc.ClearAllGrips(GripSelection);

      // Events are frozen while the loop edits the selection and released afterwards. With Shift,
      // each windowed figure is toggled: selection {A, B} plus a Shift window over {B, C} gives
      // {A, C}.
      GripSelection.FreezeEvents = true;
      foreach (vdFigure fig in returnSelection)
      {
        if (shiftDown)
        {
          if (GripSelection.FindItem(fig))
          {
            fig.ShowGrips = false;
            GripSelection.RemoveItem(fig);
          }
          else
            SelectFigure(GripSelection, fig);
        }
        else
          SelectFigure(GripSelection, fig);
      }

      GripSelection.FreezeEvents = false;
      // The temporary window selection is emptied once its figures have been copied into the grip
      // selection.
      returnSelection.RemoveAllElements();

      doc.ActiveLayOut.RefreshGraphicsControl(doc.ActiveLayOut.ActiveActionRender.control);

      DrawGrips(GripSelection);

      return true;
    }

    /// <summary>
    /// Without Shift, all grips are cleared before the figure is resolved to its main figure.
    /// </summary>
    protected void DoSelectFigure(vdFigure fig, ref bool cancel)
    {
      var GripSelection = vdDoc.GetGripsCollection(false);
      bool shiftDown = ((Control.ModifierKeys & Keys.Shift) == Keys.Shift);

      if (!shiftDown)
        vdDoc.ClearAllGrips(GripSelection);

      fig = AlcMultiline.GetMainFig(fig);
      // Shift-clicking a figure that is already selected removes it, hides its grips, redraws the
      // remaining grips and cancels the event.
      if (shiftDown && GripSelection.FindItem(fig))
      {
        GripSelection.RemoveItem(fig);
        fig.ShowGrips = false;
        vdDoc.ActiveLayOut.RefreshGraphicsControl(vdDoc.ActiveLayOut.ActiveActionRender.control);
        DrawGrips(GripSelection);
        cancel = true;
        return;
      }

      // The event is cancelled only when the selection actually changed. A figure that could not
      // be added leaves cancel as it was.
      if (SelectFigure(GripSelection, fig))
      {
        DrawGrips(GripSelection);
        cancel = true;
      }
    }

    /// <summary>
    /// An empty selection draws nothing. Otherwise the render is switched to screen mode and
    /// drawing is started if it was not already running. Grips are drawn in the grip colour, then
    /// pen, draw state and screen mode are restored. EndDraw is called only when this method
    /// started the draw.
    /// </summary>
    protected void DrawGrips(vdSelection GripSelection)
    {
      if (GripSelection.Count == 0)
        return;
      var doc = vdDoc;
      var setScreenMode = doc.ActiveLayOut.ActiveActionRender.SetScreenMode(true);
      var started = doc.ActiveLayOut.ActiveActionRender.Started;
      if (!started)
        doc.ActiveLayOut.ActiveActionRender.StartDraw(true);

      doc.ActiveLayOut.ActiveActionRender.PushPenstyle(doc.ActiveLayOut.ActiveActionRender.GlobalProperties.GripColor, 0, null);

      int numGrips = 0;
      foreach (vdFigure figure in GripSelection)
      {
        figure.DrawGrips(doc.ActiveLayOut.ActiveActionRender);
        numGrips++;
        // Stops drawing further grips as soon as a message is waiting in the queue, so pending
        // input is not held up by a long selection.
        if (!MessageManager.IsMessageQueEmpty(System.IntPtr.Zero, MessageManager.BreakMessageMethod.Dpi))
        {
          break;
        }
      }
      doc.ActiveLayOut.ActiveActionRender.PopPenstyle();
      if (!started)
        doc.ActiveLayOut.ActiveActionRender.EndDraw();
      doc.ActiveLayOut.ActiveActionRender.SetScreenMode(setScreenMode);
    }

    /// <summary>
    /// Returns false when a grip drag was run and true when no grip was hit, so the caller can go
    /// on to select. It only looks for grips when no modifier key is held.
    /// </summary>
    protected bool DoGripMove()
    {
      vdDocument doc = vdDoc;
      // Without a mouse location no grip can be hit, so true lets the click be treated as a
      // possible selection instead.
      if ((doc.ActiveLayOut.OverAllActiveAction.MouseLocation == null))
        return true;
      if (Control.ModifierKeys == Keys.None)
      {
        // The hit box is centred on the mouse point in view coordinates and grows by GripSize ×
        // PixelSize / 2. For example, a grip size of 10 and a pixel size of 0.2 gives 10 × 0.2 / 2
        // = 1 unit.
        gPoint pt = doc.ActiveLayOut.ActiveActionRender.CurrentMatrix.Transform(doc.ActiveLayOut.OverAllActiveAction.MouseLocation);
        Box box = new Box();
        box.AddPoint(pt);
        box.AddWidth(doc.ActiveLayOut.ActiveActionRender.GlobalProperties.GripSize * doc.ActiveLayOut.ActiveActionRender.PixelSize / 2);
        vdSelection ent = new vdSelection();
        var gripindex = new vdArray<VectorDraw.Geometry.Int32Array>();
        // Mouse location in user coordinates. It is the start point handed to the grip-move
        // command.
        gPoint TransUsrPt = doc.World2UserMatrix.Transform(doc.ActiveLayOut.OverAllActiveAction.MouseLocation);
        var sel = vdDocumentExt.GetGripsCollection(vdDoc, false);
        foreach (vdFigure fig in sel)
        {
          try
          {
            // A figure is taken only if some of its grips fall in the box and its layer passes
            // CanModifyFigure. An exception from one figure is swallowed so the remaining figures
            // are still checked.
            Int32Array r = doc.ActiveLayOut.getGripIndexes(fig, box);
            if (r.Count != 0 && CanModifyFigure(fig))
            {
              ent.AddItem(fig, false, vdSelection.AddItemCheck.Nochecking);
              gripindex.AddItem(r);
            }
          }
          catch
          { }
        }
        if (ent.Count > 0)
        {
          // The polar-track button state is saved, tracking is turned off for the drag, and the
          // saved state is restored in the finally.
          bool polarTrackLockDown = m_DocCtrl.bbiPolarTrackLock.Down;
          try
          {
            m_DocCtrl.SetPolarTrackMode(false, true);
            CmdMoveGripPoints action = new CmdMoveGripPoints(TransUsrPt, doc.ActiveLayOut, ent, gripindex);
            doc.ActiveLayOut.ActionAdd(action);
            m_DocCtrl.SetAuxAction(true);
            // Blocks until the grip-move command ends. The aux-action flag stays set for that
            // whole time.
            action.WaitToFinish();
          }
          finally
          {
            m_DocCtrl.SetAuxAction(false);
            m_DocCtrl.SetPolarTrackMode(polarTrackLockDown, false);
          }
          return false;
        }
      }
      return true;
    }

    protected vdFigure GetPopupFigure()
    {
      // When the figure under the mouse resolves to the main drawing, the figure inside it under
      // the mouse is used instead. That is either a vdFigure or the Entity of a TransformedFigure,
      // and null when there is none.
      var ret = AlcMultiline.GetMainFig(m_FigureOnMouse);
      if (ret == vdDoc.MainDrawing())
      {
        var transformedFigure = vdDoc.GetMainDrawingFigureOnMouse();
        if (transformedFigure != null)
        {
          object ent = transformedFigure;
          ret = ent is vdFigure ? ent as vdFigure : (ent as TransformedFigure).Entity;
        }
        else
          ret = null;
      }
      return ret;
    }

    /// <summary>
    /// Hook for derived modes. nodeNo counts from 1 and isAdd tells an insert from a removal.
    /// </summary>
    protected virtual void UpdateFigureOnNodeChange(vdPolyline pl, int nodeNo, bool isAdd)
    {}

    protected void AddNodeToPolyline(vdPolyline pl)
    {
      // Only polylines on a measurement layer are edited.
      if (pl == null || !pl.Layer.IsMeasurementLayer())
        return;
      var doc = vdDoc;
      OsnapMode osnapMode = doc.osnapMode;
      try
      {
        m_DocCtrl.SetAuxAction(true);
        vdDocumentExt.SelectFigure(vdDoc, pl);
        m_DocCtrl.SetToolTip(ilStandardLIB.RsrcMngr.GetStrRsrc("AddNodeToPolyline"));
        // Object snap is turned off so the picked point is not snapped. The saved mode is restored
        // in the finally, along with the aux-action flag and tooltip, even on the early returns.
        doc.osnapMode = OsnapMode.None;
        gPoint currentPoint = GetTempPoint();
        if (currentPoint == null)
        {
          return;
        }
        vdFigure visibleFigure = vdDocumentExt.GetFigureAtPoint(doc, currentPoint);
        // The pick must land on the same polyline, otherwise nothing changes.
        if (pl != visibleFigure)
        {
          return;
        }
        gPoint pt = visibleFigure.getClosestPointTo(currentPoint);
        // Only vdLine segments are tested, and the first one containing the point gets the new
        // vertex right after its start vertex. For a point on segment 0 the vertex goes to index
        // 1. A point on any other kind of segment adds nothing.
        for (int i = 0; i <= pl.VertexList.Count - 1; i++)
        {
          vdFigure seg = pl.GetFigureAtSegmentIndex(i);
          if (seg is vdLine)
          {
            if ((seg as vdLine).PointOnCurve(pt, false))
            {
              Vertex v = new Vertex(pt);
              pl.InsertVertex(i + 1, v);
              AlcMultilineAction.DoExpand(Proj, null, pl);
              // Reports i + 2, the node number counted from 1, for the node now at index i + 1.
              UpdateFigureOnNodeChange(pl, i + 2, true);
              break;
            }
          }
        }
        m_DocCtrl.DocDraw(false);
      }
      finally
      {
        m_DocCtrl.SetAuxAction(false);
        m_DocCtrl.ResetToolTip();
        doc.osnapMode = osnapMode;
      }
    }

    /// <summary>
    /// Returns the index of the removed vertex, or -1 when the polyline is not on a measurement
    /// layer, the pick was cancelled or the pick missed the polyline. Otherwise the result is
    /// whatever FindVertexPoint returned for the closest point; a negative value means no vertex
    /// was removed.
    /// </summary>
    protected virtual int DeleteNodeFromPolyline(vdPolyline pl)
    {
      if (pl == null || !pl.Layer.IsMeasurementLayer())
        return -1;
      var doc = vdDoc;
      int linePos = -1;
      try
      {
        m_DocCtrl.SetAuxAction(true);
        m_DocCtrl.SetToolTip(ilStandardLIB.RsrcMngr.GetStrRsrc("DeleteNodeFromPolyline"));
        vdDocumentExt.SelectFigure(vdDoc, pl);
        gPoint currentPoint = GetTempPoint();
        if (currentPoint == null)
          return -1;
        vdFigure visibleFigure = vdDocumentExt.GetFigureAtPoint(doc, currentPoint);
        if (pl != visibleFigure)
          return -1;
        gPoint pt = visibleFigure.getClosestPointTo(currentPoint);
        linePos = pl.VertexList.FindVertexPoint(pt);
        if (linePos >= 0)
        {
          pl.VertexList.RemoveAt(linePos);
          pl.UpdateEx();
          AlcMultilineAction.DoExpand(Proj, null, pl);
          // Index 2 is reported as node 3, counting from 1 as AddNodeToPolyline does.
          UpdateFigureOnNodeChange(pl, linePos + 1, false);
        }
      }
      finally
      {
        m_DocCtrl.SetAuxAction(false);
        m_DocCtrl.ResetToolTip();
      }
      return linePos;
    }

    /// <summary>
    /// Calculations stay off while the user picks a point and are turned back on even if the pick
    /// throws. Callers treat a null result as no point picked.
    /// </summary>
    public gPoint GetTempPoint()
    {
      try
      {
        DisableCalc();
        return vdDoc.GetTempPoint(null);
      }
      finally
      {
        EnableCalc();
      }
    }

    protected void HideLayer(vdFigure fig)
    {
      if (fig == null)
        return;
      // While recording, the controller's DocAL layer is never hidden. A figure on the layer named
      // after SpecialLayers.Recorded is also left alone.
      if (Recording && fig.Layer == m_DocCtrl.DocAL)
        return;
      if (fig.Layer.Name != SpecialLayers.Recorded.ToString())
      {
        m_DocCtrl.HSLayer(fig.Layer, true);
        m_DocCtrl.DocDraw(false);
      }
    }

    protected void ShowThisLayerOnly(vdFigure fig, bool showAll)
    {
      // showAll works with a null figure; otherwise a figure is required.
      if (fig == null && !showAll)
        return;
      try
      {
        Cursor.Current = Cursors.WaitCursor;
        // The filter is either "ALL" or the figure's layer name, a semicolon, and the text of
        // SpecialLayers.Recorded, so that layer stays visible with the chosen one. HSLayer is
        // passed in as the callback that applies each visibility change.
        vdDoc.SetLayersVisibility(showAll ? "ALL" : fig.Layer.Name + ";" + SpecialLayers.Recorded.ToString(), true, new bririzoLibExt.LayerVisibilitySet(m_DocCtrl.HSLayer), true);
        m_DocCtrl.DocDraw(false);
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }
    }

    #region Move methods

    /// <summary>
    /// Collects distinct layers in first-seen order, with their names in a parallel list in the
    /// same order.
    /// </summary>
    private void GetFiguresLayers(vdSelection sel, List<vdLayer> layersAffected, List<string> LayersNames)
    {
      foreach(vdFigure fig in sel)
        if (!layersAffected.Contains(fig.Layer))
        {
          layersAffected.Add(fig.Layer);
          LayersNames.Add(fig.Layer.Name);
        }
    }

    /// <summary>
    /// The filter loop restarts after each removal, because removing inside a foreach would break
    /// the enumeration. 'deleted' turns true only after a full pass removes nothing. Kept figures
    /// are those not Deleted that sit on a measurement, Section, TempAxis, Measure or Mesh layer.
    /// An empty result returns null.
    /// </summary>
    protected virtual vdSelection MoveSelection()
    {
      vdSelection selection = vdDoc.GetGripsCollection(false);
      bool deleted = false;
      while (!deleted)
      {
        deleted = true;

        foreach (vdFigure fig in selection)
          if (fig.Deleted || (!fig.Layer.IsMeasurementLayer() && (!fig.Layer.LayerIs(SpecialLayers.Section) && !fig.Layer.LayerIs(SpecialLayers.TempAxis) && !fig.Layer.LayerIs(SpecialLayers.Measure) && !fig.Layer.LayerIs(SpecialLayers.Mesh))))
          {
            selection.RemoveItem(fig);
            deleted = false;
            break;
          }
      }
      if (selection.Count == 0)
        return null;

      List<vdLayer> layersAffected = new List<vdLayer>();
      List<string> LayersNames = new List<string>();
      GetFiguresLayers(selection, layersAffected, LayersNames);

      // Polar tracking and modify events are suspended for the move, and hover tooltips are
      // switched off so the "FromPoint" prompt stays. Each is restored in the finally.
      bool polarTrackLockDown = m_DocCtrl.bbiPolarTrackLock.Down;
      try
      {
        m_DocCtrl.SetPolarTrackMode(false, true);
        vdDoc.FreezeModifyEvents.Push(true);
        m_DocCtrl.SetAuxAction(true);
        m_ControlTooltipInEvent = false;
        vdDoc.ToolTipText = ilStandardLIB.RsrcMngr.GetStrRsrc("FromPoint");
        vdDoc.OnActionJobLoop += new vdDocument.ActionJobLoopEventHandler(MoveFigures_OnActionJobLoop);

        // The undoable move action is created before CmdMove runs and added to its list
        // afterwards, together with the names of the affected layers.
        IAction action = ActionsList.CreateAction(typeof(DrngMoveFiguresAction), new DrngActionParams{ParentActionsList = m_DocCtrl.m_ActionsList, Proj = Proj, DocId = new Guid(m_DocCtrl.SheetGID), Layers = layersAffected});
        vdDoc.CommandAction.CmdMove(selection, null, null);
        action.Actions.Add(action, LayersNames, false);
      }
      finally
      {
        m_DocCtrl.SetPolarTrackMode(polarTrackLockDown, false);
        vdDoc.FreezeModifyEvents.Pop();
        // Detaching with a new delegate instance works because delegates compare equal by target
        // and method.
        vdDoc.OnActionJobLoop -= new vdDocument.ActionJobLoopEventHandler(MoveFigures_OnActionJobLoop);
        vdDoc.ToolTipText = "";
        m_ControlTooltipInEvent = true;
        m_DocCtrl.SetAuxAction(false);
      }

      vdDoc.ActiveLayOut.RefreshGraphicsControl(vdDoc.ActiveLayOut.ActiveActionRender.control);

      return selection;
    }

    private void MoveFigures_OnActionJobLoop(object sender, object action, ref bool cancel)
    {
      // Switches the prompt to "ToPoint" once the command asks where to move the selection.
      if (action is Actions.ActionGetTranfromSelection)
        vdDoc.ToolTipText = ilStandardLIB.RsrcMngr.GetStrRsrc("ToPoint");
    }

    /// <summary>
    /// Uses the same restart-after-removal filter as MoveSelection, but the allowed layers differ:
    /// Edge is allowed and TempAxis is not. Deleted figures are not filtered out here.
    /// </summary>
    private vdSelection GetSelectionForRotate()
    {
      vdSelection selection = vdDoc.GetGripsCollection(false);
      bool deleted = false;
      while (!deleted)
      {
        deleted = true;

        foreach (vdFigure fig in selection)
          if (!fig.Layer.IsMeasurementLayer() && !fig.Layer.LayerIs(SpecialLayers.Section) && !fig.Layer.LayerIs(SpecialLayers.Edge) && !fig.Layer.LayerIs(SpecialLayers.Mesh) && !fig.Layer.LayerIs(SpecialLayers.Measure))
          {
            selection.RemoveItem(fig);
            deleted = false;
            break;
          }
      }
      return selection;
    }

    /// <summary>
    /// Interactive rotate. It prompts "BasePoint" first, and the job-loop handler switches the
    /// prompt to "RotationAngle" when a reference point is requested. Unlike MoveSelection, polar
    /// tracking is not changed.
    /// </summary>
    public virtual vdSelection RotateSelection()
    {
      vdSelection selection = GetSelectionForRotate();
      if (selection.Count == 0)
        return null;

      List<vdLayer> layersAffected = new List<vdLayer>();
      List<string> LayersNames = new List<string>();
      GetFiguresLayers(selection, layersAffected, LayersNames);

      try
      {
        vdDoc.FreezeModifyEvents.Push(true);
        m_DocCtrl.SetAuxAction(true);
        m_ControlTooltipInEvent = false;
        vdDoc.ToolTipText = ilStandardLIB.RsrcMngr.GetStrRsrc("BasePoint");
        vdDoc.OnActionJobLoop += new vdDocument.ActionJobLoopEventHandler(RotateFigures_OnActionJobLoop);
        IAction action = ActionsList.CreateAction(typeof(DrngRotateFiguresAction), new DrngActionParams{ParentActionsList = m_DocCtrl.m_ActionsList, Proj = Proj, DocId = new Guid(m_DocCtrl.SheetGID), Layers = layersAffected});
        vdDoc.CommandAction.CmdRotate(selection, null, null);
        action.Actions.Add(action, LayersNames, false);
      }
      finally
      {
        vdDoc.FreezeModifyEvents.Pop();
        vdDoc.OnActionJobLoop -= new vdDocument.ActionJobLoopEventHandler(RotateFigures_OnActionJobLoop);
        vdDoc.ToolTipText = "";
        m_ControlTooltipInEvent = true;
        m_DocCtrl.SetAuxAction(false);
      }

      vdDoc.ActiveLayOut.RefreshGraphicsControl(vdDoc.ActiveLayOut.ActiveActionRender.control);

      return selection;
    }

    private void RotateFigures_OnActionJobLoop(object sender, object action, ref bool cancel)
    {
      if (action is VectorDraw.Actions.ActionGetRefPoint)
        vdDoc.ToolTipText = ilStandardLIB.RsrcMngr.GetStrRsrc("RotationAngle");
    }

    /// <summary>
    /// Rotates about the bounding-box midpoint without any user input. Clockwise passes −π/2 (about
    /// −1.5708 rad) and counterclockwise +π/2.
    /// </summary>
    public virtual vdSelection Rotate90(bool clockwise)
    {
      vdSelection selection = GetSelectionForRotate();
      if (selection.Count == 0)
        return null;

      List<vdLayer> layersAffected = new List<vdLayer>();
      List<string> LayersNames = new List<string>();
      GetFiguresLayers(selection, layersAffected, LayersNames);

      try
      {
        vdDoc.FreezeModifyEvents.Push(true);
        IAction action = ActionsList.CreateAction(typeof(DrngRotateFiguresAction), new DrngActionParams{ParentActionsList = m_DocCtrl.m_ActionsList, Proj = Proj, DocId = new Guid(m_DocCtrl.SheetGID), Layers = layersAffected});
        vdDoc.CommandAction.CmdRotate(selection, selection.GetBoundingBox().MidPoint, (clockwise ? -1 : 1) * Math.PI / 2);
        action.Actions.Add(action, LayersNames, false);
      }
      finally
      {
        vdDoc.FreezeModifyEvents.Pop();
      }
      return selection;
    }

    public virtual vdSelection Mirror(bool horizontally)
    {
      vdSelection selection = GetSelectionForRotate();
      if (selection.Count == 0)
        return null;

      List<vdLayer> layersAffected = new List<vdLayer>();
      List<string> LayersNames = new List<string>();
      GetFiguresLayers(selection, layersAffected, LayersNames);

      try
      {
        vdDoc.FreezeModifyEvents.Push(true);
        // The mirror axis runs through the bounding-box midpoint and a point one unit away. With
        // midpoint (5, 3) and horizontally true, the second point is (6, 3), so the axis is the
        // line y = 3.
        gPoint pt2 = new gPoint(selection.GetBoundingBox().MidPoint);
        if (horizontally)
          pt2.x += 1;
        else
          pt2.y += 1;
        IAction action = ActionsList.CreateAction(typeof(DrngMirrorFiguresAction), new DrngActionParams{ParentActionsList = m_DocCtrl.m_ActionsList, Proj = Proj, DocId = new Guid(m_DocCtrl.SheetGID), Layers = layersAffected});
        vdDoc.CommandAction.CmdMirror(selection, selection.GetBoundingBox().MidPoint, pt2, "");
        action.Actions.Add(action, LayersNames, false);
      }
      finally
      {
        vdDoc.FreezeModifyEvents.Pop();
      }
      return selection;
    }

    #endregion Move methods

    /// <summary>
    /// HandleSelect reads this to cancel right clicks while a measurement is running.
    /// </summary>
    public virtual bool InMeasurement
    { get { return false; } }

    /// <summary>
    /// A null figure or layer is refused. Only measurement layers and the listed special layers
    /// allow grip editing in DoGripMove.
    /// </summary>
    private bool CanModifyFigure(vdFigure fig)
    {
      if (fig == null || fig.Layer == null)
        return false;
      return (fig.Layer.IsMeasurementLayer() || fig.Layer.LayerIs(SpecialLayers.Edge) || fig.Layer.LayerIs(SpecialLayers.Section) || fig.Layer.LayerIs(SpecialLayers.Alignment) || fig.Layer.LayerIs(SpecialLayers.Mesh) || fig.Layer.LayerIs(SpecialLayers.Measure) || fig.Layer.LayerIs(SpecialLayers.TempAxis));
    }

    public virtual bool FigIsModified(vdFigure fig, string propertyName)
    {
        return false;
    }

    protected virtual void ClientAdded()
    {}

    protected virtual void RemovingClient()
    {}

    /// <summary>
    /// Acts only on notification-manager messages whose Data is this very instance, running the
    /// ClientAdded or RemovingClient hook. It returns true for every message.
    /// </summary>
    public bool HandleNotification(INotificationMessage message)
    {
      if (message is NotificationManagerNotificationMessage)
      {
        NotificationManagerNotificationMessage mssg = message as NotificationManagerNotificationMessage;
        if (mssg.Data == this)
        {
          switch (mssg.Code)
          {
            case NotificationManagerNotificationCode.ClientAdded:
            ClientAdded();
            break;

            case NotificationManagerNotificationCode.RemovingClient:
            RemovingClient();
            break;
          }
        }
        return true;
      }

      return true;
    }
  }
}
