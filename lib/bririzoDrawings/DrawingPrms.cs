using System;
using System.Windows.Forms;
using bririzoLib;
using VectorDraw.Professional.vdObjects;

namespace bririzoDrawings
{
    /// <summary>
    /// Parameters of the mediator's SetOverlay action: the sheet document gets the compared
    /// drawing laid over it and the compare form gets the three documents.
    /// </summary>
    public class SetOverlayPrms
    {
        public vdDocument sheetDoc;
        public Guid docGID;
        public IDrawingsComparisonParams parameters;
        public IDrawingsCompareFrm drawingsCompareForm;
        public Control hostForm;
    }

    /// <summary>
    /// Parameters of the mediator's RotateDrawing action.
    /// </summary>
    public class RotateDrawingPrms
    {
        public vdDocument sheetDoc;
        public double angleInDegrees;
    }
}
