using System;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdObjects;

namespace bririzoLib
{
    /// <summary>
    /// Settings of measuring on sheets (the application's, shared by every sheet).
    /// </summary>
    public class MeasurementSettings
    {
        public static MeasurementSettings MsrmntSettings { get; } = new MeasurementSettings();

        /// <summary>Angle step of polar tracking when locked, in degrees.</summary>
        public double PolarTrackAngle { get; set; } = 15;
        /// <summary>Grip size in pixels.</summary>
        public int GripSize { get; set; } = 10;
        /// <summary>Offset of the tooltip from the cross hair, in pixels.</summary>
        public int ToolTipOffset { get; set; } = 10;

        /// <summary>
        /// Applies the settings to a sheet document.
        /// </summary>
        public static void PrepareDoc(vdDocument doc)
        {
            if (doc == null) return;
            doc.PolarTrackAngle = Globals.DegreesToRadians(MsrmntSettings.PolarTrackAngle);
            doc.GlobalRenderProperties.GripSize = MsrmntSettings.GripSize;
            doc.ToolTipDispProps.SetOffsetXY(MsrmntSettings.ToolTipOffset, MsrmntSettings.ToolTipOffset);
        }
    }
}
