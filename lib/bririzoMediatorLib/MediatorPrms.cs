using System;
using bririzoLib;
using bririzoDrawings;
using bririzoMsrmntsBase;
using VectorDraw.Professional.vdObjects;

namespace bririzoMediatorLib
{
    public enum OpeningSheetResult
    {
        Success,
        AlreadyOpen,
        AlreadyActive,
        Error
    }

    /// <summary>
    /// Parameters of CREATE_DOC.
    /// </summary>
    public class CreateDocCtrlPrms
    {
        public IProjectDomainExt Proj { get; set; }
        public string SheetId { get; set; }
        public bool IsNew { get; set; }
        public DrawingOperationMode Dom { get; set; }
    }

    /// <summary>
    /// Narrows a sheet notification: every field left null or empty matches any sheet.
    /// </summary>
    public class SheetSpecNtfMsg
    {
        public IMainCtrl DocCtrl { get; set; }
        public vdDocument SheetDoc { get; set; }
        public Guid DrawingId { get; set; }
        public Guid SheetId { get; set; }
        public bool InBW { get; set; }
    }

    /// <summary>
    /// Data of the FocusToNode notification: the node the tree panels focus.
    /// </summary>
    public class pncFocusNodeInfo
    {
        public Guid FocusToNodeId { get; set; }
    }
}
