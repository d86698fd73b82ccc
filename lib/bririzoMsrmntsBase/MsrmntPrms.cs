using System;
using VectorDraw.Professional.vdPrimaries;
using bririzoDrawings;
using bririzoLib;

namespace bririzoMsrmntsBase
{
    /// <summary>
    /// How a measurement is duplicated: the copy's layer, the sheet it belongs to and the source
    /// measurement.
    /// </summary>
    public class MsrmntDuplicateInfo
    {
        public Guid ParentId { get; set; }
        public vdLayer NewLayer { get; set; }
        public Guid SourceMsrmntId { get; set; }
    }

    /// <summary>
    /// How a measurement is saved: with its sheet document, with a notification to the project
    /// view, and the action that records the save for undo.
    /// </summary>
    public class MsrmntSaveParams
    {
        public bool NotifyAfterSave { get; set; }
        public bool SaveMeasurementDoc { get; set; }
        public IAction Action { get; set; }
    }

    /// <summary>
    /// Parameters of the measurement actions: the list they go to and the measurement.
    /// </summary>
    public class MsrmntActionParams : ActionParams
    {
        public IMsrmntBase Info { get; set; }
    }
}
