/*
 * Defines the contract for a sheet control's operation mode. The control passes its mouse, key,
 * double-click and document events to the mode, and the mode runs the selection commands,
 * recording, calculation toggles and undo. Its two read-only flags report state back to the
 * control.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdPrimaries;
using bririzoLib;

namespace bririzoDrawings
{
    /// <summary>
    /// An operation mode of a sheet control: it gets the control's mouse, key and document events
    /// and runs the selection commands (delete, rotate, mirror, undo).
    /// </summary>
    public interface IOperationModeBase
    {
        bool InMeasurement { get; }
        bool Disable_vdDoc_FilterActionPoint { get; }

        void HandleButton(object sender, ItemClickEventArgs e);
        void EnableButtons(DrawingOperationMode dom, bool enable);

        /// <summary>
        /// The event handlers take cancel by reference, so the mode can set it and report back to
        /// the control.
        /// </summary>
        void BaseControl_vdMouseDown(MouseEventArgs e, ref bool cancel);
        void BaseControl_vdKeyDown(KeyEventArgs e, ref bool cancel);
        void BaseControl_vdDoubleClick(EventArgs e, ref bool cancel);
        void vdDoc_OnFigureMouseOver(object sender, vdFigure.FigureMouseEventArgs args);
        bool vdDoc_OnAfterModifyObject(object sender, string propertyname);
        bool vdDoc_OnBeforeModifyObject(object sender, string propertyname, object newvalue, ref bool cancel);
        /// <summary>
        /// pt is passed by reference, so an implementation can replace the point the action
        /// receives.
        /// </summary>
        void vdDoc_FilterActionPoint(object sender, object action, ref gPoint pt);
        bool FigIsModified(vdFigure fig, string propertyName);
        Guid GetFigureFocusId(vdFigure fig);

        void StartRecording(bool enableRbutton);
        void StopRecording(bool disableRbutton = true);
        void DisableCalc();
        void EnableCalc();

        void HandleUndo(IUndoInfo undoInfo);
        void DeleteSelection();
        /// <summary>
        /// These selection commands each return a vdSelection to the caller.
        /// </summary>
        vdSelection RotateSelection();
        vdSelection Rotate90(bool clockwise);
        vdSelection Mirror(bool horizontally);
        void LabelSearch();
    }
}
