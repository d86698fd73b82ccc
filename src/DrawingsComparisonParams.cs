using System;
using bririzoDrawings;
using bririzoLib;
using VectorDraw.Geometry;

namespace renleVio
{
    /// <summary>
    /// Parameters used for Comparison of two drawings
    /// For more information see https://wiki.vectordraw.com/index.php?title=VectorComparison
    /// </summary>
    public class DrawingsComparisonParams : IDrawingsComparisonParams
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DrawingsComparisonParams()
        {
            DrawingProps = new DrawingProperties();

            OriginX = 0;
            OriginY = 0;
            // Only the points are reset; ScaleLength, ScaleX and ScaleY stay 0 until SetScale
            // runs.
            ResetScale();
            Rotation = 0;
            ImageComparisonSensitivity = 50;
            VectorComparisonSensitivity = 5;
            ImageFixedHeight = 768;
        }

        /// <summary>
        /// Copy from source into this
        /// </summary>
        /// <param name="source">Source params</param>
        public void Copy(DrawingsComparisonParams source)
        {
            OriginX = source.OriginX;
            OriginY = source.OriginY;
            CompareImages = source.CompareImages;
            PageNo = source.PageNo;
            DrawingPath = source.DrawingPath;
            ImageComparisonSensitivity = source.ImageComparisonSensitivity;
            VectorComparisonSensitivity = source.VectorComparisonSensitivity;
            ImageFixedHeight = source.ImageFixedHeight;
            Rotation = source.Rotation;
            StartPt = new gPoint(source.StartPt);
            EndPt = new gPoint(source.EndPt);
            ScaleLength = source.ScaleLength;
            ScaleX = source.ScaleX;
            ScaleY = source.ScaleY;
        }

        /// <summary>
        /// X-Coord of drawing origin on second file (default: 0).
        /// </summary>
        public double OriginX { get; set; }

        /// <summary>
        /// Y-Coord of drawing origin on second file (default: 0).
        /// </summary>
        public double OriginY { get; set; }

        /// <summary>
        /// Page number in case of master drawings, ignored if OtherFile-Extention is odf
        /// </summary>
        public int PageNo { get; set; }

        /// <summary>
        /// Path to drawing on system for inital pass which is done through Comparison Object
        /// </summary>
        public string DrawingPath { get; set; }

        /// <summary>
        /// Include Image elements in comparsion calculation
        /// </summary>
        public bool CompareImages { get; set; }

        /// <summary>
        /// Specify fixed Image height used for electrical drawings
        /// </summary>
        public int ImageFixedHeight { get; set; }

        /// <summary>
        /// Compare Image Sensitivity (between 0 and 100, where 0 is no comparison and 100 is max sensitivity)
        /// </summary>
        public int ImageComparisonSensitivity { get; set; }

        /// <summary>
        /// Compare Vector Sensitivity (between 0 and 100, where 0 is no comparison and 100 is max sensitivity)
        /// </summary>
        public int VectorComparisonSensitivity { get; set; }

        /// <summary>
        /// Rotation on second file (default: 0).
        /// </summary>
        public double Rotation { get; set; }

        /// Document Settings
        public IDrawingProperties DrawingProps { get; set; }
        
        /// <summary>
        /// Visible Layers
        /// </summary>
        public string VisibleLayers { get ; set; }

        public gPoint StartPt { get; set; }
        public gPoint EndPt { get; set; }
        public double ScaleLength { get; set; }
        public double ScaleX { get; set; }
        public double ScaleY { get; set; }

        /// <summary>
        /// Calculates a scale factor based on given scale length and two points
        /// </summary>
        /// <param name="scaleLength">Length of scale (from known scale length in Main) of measured length</param>
        /// <param name="startPoint">Start Pnt</param>
        /// <param name="endPoint">End Pnt</param>
        private double CalcScale(double scaleLength, gPoint startPoint, gPoint endPoint)
        {
            // A zero length returns 0 before dividing; SetScale treats 0 as "no scale on this
            // axis".
            if (numericExt.IsZero(scaleLength, 1e-06))
                return 0;

            double result = scaleLength / Math.Abs(endPoint.Distance2D(startPoint));
            // A ScaleDecimalsNo of 2 is raised to 4 decimals; any other value is used as it is.
            var decimalCount = DrawingProps.ScaleDecimalsNo == 2 ? 4 : DrawingProps.ScaleDecimalsNo; // Default 4 decimals for scale
            result = Math.Round(result, decimalCount);

            //handle if scale length is zero because of orthogonality
            if (double.IsInfinity(result) || double.IsNaN(result))
                result = 999;

            return result;
        }

        /// <summary>
        /// Sets the scale length of a measurement and calculates individual x and y scale factors
        /// </summary>
        /// <param name="scaleLength">Length of scale (from known scale length in Main) of measured length</param>
        /// <param name="startPt">Start Pnt</param>
        /// <param name="endPt">End Pnt</param>
        public void SetScale(double scaleLength, gPoint startPt, gPoint endPt)
        {
            ScaleLength = scaleLength;
            StartPt = new gPoint(startPt);
            EndPt = new gPoint(endPt);

            // Splits the reference length along the line's angle into X and Y parts, each scaled
            // against the matching leg of the measured line. Example: scaleLength 10, start (0,0),
            // end (3,4): length 5, cos 0.6, sin 0.8, so X part 6 over leg 3 gives ScaleX 2, and Y
            // part 8 over leg 4 gives ScaleY 2.
            double angle = StartPt.GetAngle(EndPt);
            var length = Math.Abs(EndPt.Distance2D(StartPt));

            // Rounding to 9 decimals turns the tiny cos or sin left at exact right angles into
            // zero, so a horizontal or vertical line gives a zero part and CalcScale returns 0 for
            // it.
            var xScaleLength = Math.Abs(Math.Round(scaleLength * Math.Cos(angle), 9));
            var xEndPt = new gPoint(StartPt.x + Math.Round(length * Math.Cos(angle), 9), StartPt.y);
            ScaleX = CalcScale(xScaleLength, StartPt, xEndPt);

            var yScaleLength = Math.Abs(Math.Round(scaleLength * Math.Sin(angle), 9));
            gPoint yEndPt = new gPoint(StartPt.x, StartPt.y + Math.Round(length * Math.Sin(angle), 9));
            ScaleY = CalcScale(yScaleLength, StartPt, yEndPt);

            //reassign actual scale used if it equals 0
            if (numericExt.IsZero(ScaleX, 1e-06))
                ScaleX = ScaleY;
            else if (numericExt.IsZero(ScaleY, 1e-06))
                ScaleY = ScaleX;
        }

        /// <summary>
        /// Resets the scale points to the origin
        /// </summary>
        public void ResetScale()
        {
            StartPt = new gPoint(0, 0, 0);
            EndPt = new gPoint(0, 0, 0);
        }
    }
}
