using bririzoDrawings;
using bririzoLib;

namespace bririzoMsrmntsBase
{
    /// <summary>
    /// The copies of one duplicate session, undone together.
    /// </summary>
    public class DuplicateMsrmntActionsList : ActionsList
    {
        public DuplicateMsrmntActionsList(IActionsList parentActionsList) : base(parentActionsList) { }
    }

    /// <summary>
    /// A measurement saved as a copy of another; undo deletes the copy. Recorded with the copy.
    /// </summary>
    public class MsrmntDuplicateAction : ActionBase
    {
        public MsrmntDuplicateAction(MsrmntActionParams prms) : base(prms) { }

        public override void Undo(object undoData)
        {
            ((IMsrmntBase)undoData).Delete(true, null);
        }
    }

    /// <summary>
    /// A deleted measurement; undo brings its layer, figures and project row back. Recorded with
    /// the deleted measurement.
    /// </summary>
    public class MsrmntDeleteAction : ActionBase
    {
        public MsrmntDeleteAction(MsrmntActionParams prms) : base(prms) { }

        public override void Undo(object undoData)
        {
            ((MsrmntBase)undoData).Restore();
        }
    }
}
