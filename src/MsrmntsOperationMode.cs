using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdPrimaries;
using bririzoDrawings;
using bririzoLib;
using bririzoMediatorLib;
using bririzoMsrmntsBase;

namespace renleVio
{
  /// <summary>
  /// The operation mode of a measurements sheet: a click selects, the popup menu acts on the figure
  /// under the mouse, and the sheet's bar items run the base's selection, node and layer commands.
  /// </summary>
  public class MsrmntsOperationMode : OperationModeBase
  {
    public MsrmntsOperationMode(DocCtrl docCtrl)
      : base(docCtrl)
    {
      Buttons.Add(docCtrl.bbiUndo, bbiUndo_ItemClick);
      Buttons.Add(docCtrl.bbiDeleteX__Selected, (s, e) => DeleteSelection());
      Buttons.Add(docCtrl.bbiMove__Selection, (s, e) => MoveSelection());
      Buttons.Add(docCtrl.bbiRotate__Selection, docCtrl.bbiRotate__Selection_ItemClick);
      Buttons.Add(docCtrl.bbiRotate_Anticlockwise90, docCtrl.bbiRotate_90_ItemClick);
      Buttons.Add(docCtrl.bbiRotate_Clockwise90, docCtrl.bbiRotate_90_ItemClick);
      Buttons.Add(docCtrl.bbiMirrorHorizontally, docCtrl.bbiMirror_ItemClick);
      Buttons.Add(docCtrl.bbiMirrorVertically, docCtrl.bbiMirror_ItemClick);
      Buttons.Add(docCtrl.bbiAddNodeToPolyline, (s, e) => AddNodeToPolyline(m_FigureOnMouseInPopup as vdPolyline));
      Buttons.Add(docCtrl.bbiDeleteNodeFromPolyline, (s, e) => DeleteNodeFromPolyline(m_FigureOnMouseInPopup as vdPolyline));
      Buttons.Add(docCtrl.bbiFigLayerNonVis, (s, e) => HideLayer(m_FigureOnMouseInPopup));
      Buttons.Add(docCtrl.bbiFigLayerVisOnly, (s, e) => ShowThisLayerOnly(m_FigureOnMouseInPopup, false));
      Buttons.Add(docCtrl.bbiShowAllLayers, (s, e) => ShowThisLayerOnly(m_FigureOnMouseInPopup, true));
      foreach (BarItem barItem in Buttons.Keys)
        barItem.ItemClick += docCtrl.HandleOperationModeButton_ItemClick;
    }

    /// <summary>
    /// A click selects; a right click also keeps the figure the popup menu acts on.
    /// </summary>
    public override void BaseControl_vdMouseDown(MouseEventArgs e, ref bool cancel)
    {
      if (e.Button == MouseButtons.Right)
        m_FigureOnMouseInPopup = GetPopupFigure();
      HandleSelect(e, ref cancel);
    }

    /// <summary>
    /// The selection items are on when figures are selected, the node items when the popup figure
    /// is a polyline; none while drawing or on a read-only sheet.
    /// </summary>
    public override void EnableButtons(DrawingOperationMode dom, bool enable)
    {
      DocCtrl d = m_DocCtrl;
      bool selection = enable && vdDocumentExt.GetGripsCollection(vdDoc, true).Count > 0;
      foreach (BarItem barItem in new BarItem[] { d.bbiDeleteX__Selected, d.bbiMove__Selection, d.bbiRotate, d.bbiRotate__Selection, d.bbiRotate_Anticlockwise90, d.bbiRotate_Clockwise90, d.bbiMirrorHorizontally, d.bbiMirrorVertically })
        barItem.Enabled = selection;
      bool node = enable && m_FigureOnMouseInPopup is vdPolyline;
      d.bbiAddNodeToPolyline.Enabled = node;
      d.bbiDeleteNodeFromPolyline.Enabled = node;
    }

    public override void DeleteFigure(vdFigure fig, IActionsList actionsList)
    {
      IAction action = ActionsList.CreateAction(typeof(DrngDeleteFiguresAction), new ActionParams { ParentActionsList = actionsList });
      fig.Deleted = true;
      action.Actions.Add(action, new List<vdFigure> { fig }, true);
    }

    /// <summary>
    /// When every figure of the measurement is given the measurement is deleted (the sheet is saved
    /// by the caller), otherwise the given figures one by one.
    /// </summary>
    public override void DeleteMsrmntFigures(KeyValuePair<vdLayer, List<vdFigure>> msrmntFigs, IActionsList actionsList)
    {
      if (msrmntFigs.Key.GetReferenceObjects().All(fig => msrmntFigs.Value.Contains(fig)))
      {
        IMsrmntBase msrmnt = Proj.MdtrExec(ProjMdtrActions.GetIMsrmntBase, msrmntFigs.Key, false) as IMsrmntBase;
        msrmnt.Delete(false, ActionsList.CreateAction(typeof(MsrmntDeleteAction),
          new MsrmntActionParams() { Info = msrmnt, ParentActionsList = actionsList }));
      }
      else
        foreach (vdFigure fig in msrmntFigs.Value)
          DeleteFigure(fig, actionsList);
    }

    /// <summary>
    /// The measurement of the figure's layer (empty when the layer is no measurement).
    /// </summary>
    public override Guid GetFigureFocusId(vdFigure fig)
    {
      Guid msrmntId;
      return Guid.TryParse(fig.Layer.MeasurementGID(), out msrmntId) ? msrmntId : Guid.Empty;
    }
  }
}
