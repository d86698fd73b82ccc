using System.Collections.Generic;
using System.Drawing;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdObjects;

namespace bririzoDrawings
{
    /// <summary>
    /// The properties of a project drawing: how its sheets show it (background, rotation, scale,
    /// origin) and how lengths on it are written (unit, unit type, decimals).
    /// </summary>
    public interface IDrawingProperties
    {
        Color BackgroundColor { get; set; }

        /// <summary>Length unit of the drawing ("m", "mm", ...).</summary>
        string Unit { get; set; }
        /// <summary>How lengths are written (VectorDraw LUnits.LUnitType).</summary>
        int UnitsType { get; set; }
        int DecimalsNo { get; set; }
        int ScaleDecimalsNo { get; set; }

        /// <summary>Rotation of the drawing in its sheets, in degrees.</summary>
        double RotationAngle { get; set; }

        /// <summary>Scale of the drawing in its sheets.</summary>
        ScaleSpec ScaleSpec { get; set; }
        /// <summary>The points (drawing coordinates) and the real length a scale set on the
        /// drawing was taken from.</summary>
        gPoint ScaleStartPt { get; set; }
        gPoint ScaleEndPt { get; set; }
        double ScaleLength { get; set; }
        bool ShowScaleDimensions { get; set; }

        double OriginX { get; set; }
        double OriginY { get; set; }
        bool ShowOriginAxes { get; set; }

        /// <summary>Title of the sheet the properties were read for ("" when read for the
        /// drawing only).</summary>
        string SheetTitle { get; set; }

        double ScaleX(vdDocument doc);
        double ScaleY(vdDocument doc);

        /// <summary>The named scales ("1:100") that fit the drawing of the sheet doc, with their
        /// factors.</summary>
        Dictionary<string, double> GetDrawingScale(vdDocument doc);
        /// <summary>The scale of a named scale ("1:100").</summary>
        ScaleSpec GlobalScale(string scaleName);

        void CopyFrom(IDrawingProperties source);
    }
}
