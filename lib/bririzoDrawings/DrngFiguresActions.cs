using System;
using System.Collections.Generic;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using bririzoLib;

namespace bririzoDrawings
{
    /// <summary>
    /// Parameters of the actions on the figures of a sheet: the project, the sheet and the layers
    /// whose figures the action changes.
    /// </summary>
    public class DrngActionParams : ActionParams
    {
        public IProjectDomainExt Proj { get; set; }
        public Guid DocId { get; set; }
        public List<vdLayer> Layers { get; set; }
    }

    /// <summary>
    /// A change of the geometry of the figures of some layers. The action is created before the
    /// change and keeps the figures' geometry; undo puts it back. It is recorded with the names
    /// of the layers.
    /// </summary>
    public abstract class DrngFiguresAction : ActionBase
    {
        readonly List<KeyValuePair<vdFigure, string>> m_Figures = new List<KeyValuePair<vdFigure, string>>();
        readonly vdDocument m_Doc = null;

        protected DrngFiguresAction(DrngActionParams prms) : base(prms)
        {
            if (prms.Layers == null) return;
            foreach (vdLayer lr in prms.Layers)
            {
                if (m_Doc == null) m_Doc = lr.Document;
                foreach (vdFigure fig in lr.GetReferenceObjects())
                    m_Figures.Add(new KeyValuePair<vdFigure, string>(fig, fig.GeometryText()));
            }
        }

        /// <summary>
        /// Puts back the geometry of the figures (deleted ones stay deleted).
        /// </summary>
        public override void Undo(object undoData)
        {
            foreach (KeyValuePair<vdFigure, string> f in m_Figures)
                if (!f.Key.Deleted) f.Key.SetGeometryText(f.Value);
            if (m_Doc != null) m_Doc.Redraw(true);
        }
    }

    /// <summary>
    /// The selection moved.
    /// </summary>
    public class DrngMoveFiguresAction : DrngFiguresAction
    {
        public DrngMoveFiguresAction(DrngActionParams prms) : base(prms) { }
    }

    /// <summary>
    /// The selection rotated.
    /// </summary>
    public class DrngRotateFiguresAction : DrngFiguresAction
    {
        public DrngRotateFiguresAction(DrngActionParams prms) : base(prms) { }
    }

    /// <summary>
    /// The selection mirrored.
    /// </summary>
    public class DrngMirrorFiguresAction : DrngFiguresAction
    {
        public DrngMirrorFiguresAction(DrngActionParams prms) : base(prms) { }
    }

    /// <summary>
    /// Figures deleted; undo puts them back in the document (also when the document has purged
    /// them). Recorded with the list of the figures.
    /// </summary>
    public class DrngDeleteFiguresAction : ActionBase
    {
        public DrngDeleteFiguresAction(ActionParams prms) : base(prms) { }

        public override void Undo(object undoData)
        {
            foreach (vdFigure fig in (List<vdFigure>)undoData)
            {
                vdDocument doc = fig.Document;
                if (doc.Model.Entities.FindFromId(fig.Id) != fig) doc.Model.Entities.AddItem(fig);
                fig.Deleted = false;
                doc.Redraw(true);
            }
        }
    }
}
