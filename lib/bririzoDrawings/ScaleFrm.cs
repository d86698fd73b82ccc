/*
 * A modal dialog with one number box for the length and, beside it, a label showing the drawing's
 * unit; the caller reads ScaleLength once the dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ILVSLib;

namespace bririzoDrawings
{
    /// <summary>
    /// Asks the real length of the segment the scale is set on, in the drawing's unit.
    /// </summary>
    public class ScaleFrm : ilFormDialog
    {
        NumericUpDown seScaleLength;

        public ScaleFrm(Guid operationId, IDrawingProperties drawingProps)
            : base(operationId)
        {
            Name = "ScaleFrm";
            Text = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("ScaleLength");
            ClientSize = new Size(300, 50 + pcDialog.Height);
            // Decimals are clamped to 0..10, and the minimum is one step of the last decimal: with
            // 2 decimals it is 0.01, so the length can never be zero or negative.
            int dec = Math.Max(0, Math.Min(drawingProps.DecimalsNo, 10));
            Label lbl = new Label() { Name = "lblUnit", Text = drawingProps.Unit, Location = new Point(224, 16), AutoSize = true };
            seScaleLength = new NumericUpDown()
            {
                Name = "seScaleLength",
                Location = new Point(16, 12),
                Width = 200,
                DecimalPlaces = dec,
                Minimum = (decimal)Math.Pow(10, -dec),
                Maximum = 1000000000m,
                Value = 1
            };
            Controls.Add(seScaleLength);
            Controls.Add(lbl);
        }

        /// <summary>
        /// Starts at 1 if the user leaves the box unchanged.
        /// </summary>
        public double ScaleLength { get { return (double)seScaleLength.Value; } }
    }
}
