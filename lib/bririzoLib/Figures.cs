using System;
using VectorDraw.Actions;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace bririzoLib
{
    /// <summary>
    /// A line drawn with an arrow at its end point.
    /// </summary>
    public class vdcoArrowLine : vdLine
    {
        public vdcoArrowLine() { }
        public vdcoArrowLine(vdDocument doc) : base(doc) { }
    }

    /// <summary>
    /// The arrow line command.
    /// </summary>
    public static class vdcoActionArrowLine
    {
        /// <summary>
        /// Asks for a start and an end point and adds an arrow line between them to the active
        /// layout (on the active layer, with the layer's pen). Null when cancelled.
        /// </summary>
        public static vdcoArrowLine CmdArrowLine(vdDocument doc)
        {
            gPoint p1, p2;
            if (doc.ActionUtility.getUserPoint(out p1) != StatusCode.Normal) return null;
            if (doc.ActionUtility.getUserRefPoint(p1, out p2) != StatusCode.Normal) return null;
            vdcoArrowLine line = new vdcoArrowLine(doc);
            line.setDocumentDefaults();
            line.StartPoint = new gPoint(p1);
            line.EndPoint = new gPoint(p2);
            doc.ActiveLayOut.Entities.AddItem(line);
            doc.Redraw(true);
            return line;
        }
    }

    /// <summary>
    /// A table placed at an insertion point.
    /// </summary>
    public class vdAlcTable : vdInsert
    {
        public vdAlcTable() { }
        public vdAlcTable(vdDocument doc) : base(doc) { }
    }

    /// <summary>
    /// A multiline: a polyline whose segments are measured one by one.
    /// </summary>
    public class AlcMultiline : vdPolyline
    {
        public AlcMultiline() { }
        public AlcMultiline(vdDocument doc) : base(doc) { }

        /// <summary>
        /// The figure that selections and tooltips act on for fig: a multiline is one figure (its
        /// segments are not figures of their own), so every figure stands for itself.
        /// </summary>
        public static vdFigure GetMainFig(vdFigure fig)
        {
            return fig;
        }
    }

    /// <summary>
    /// Actions on multilines.
    /// </summary>
    public static class AlcMultilineAction
    {
        /// <summary>
        /// Rebuilds the parts of a multiline after its vertexes changed; a plain polyline has none.
        /// A multiline's segments are read from its vertexes, so it is updated and its modify
        /// listeners told.
        /// </summary>
        public static void DoExpand(IProjectDomainExt proj, object prms, vdPolyline pl)
        {
            if (pl is AlcMultiline) pl.UpdateEx();
        }
    }

    /// <summary>
    /// A figure of a block together with the insert that places it in the document.
    /// </summary>
    public class TransformedFigure
    {
        public TransformedFigure(vdFigure entity, vdInsert insert)
        {
            Entity = entity;
            Insert = insert;
        }

        public vdFigure Entity { get; private set; }
        public vdInsert Insert { get; private set; }
    }
}
