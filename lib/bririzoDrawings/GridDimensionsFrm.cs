/*
 * Shows a dialog that asks for the grid step along x and along y. Each step is a numeric editor
 * allowing 0.001 to 1e9 with three decimals and starting at 1. The caller reads XDirLength and
 * YDirLength after the dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ILVSLib;

namespace bririzoDrawings
{
    /// <summary>
    /// Asks the steps of a drawing grid along x and y.
    /// </summary>
    public class GridDimensionsFrm : ilFormDialog
    {
        NumericUpDown seXDir;
        NumericUpDown seYDir;

        public GridDimensionsFrm(Guid operationId)
            : base(operationId)
        {
            Name = "GridDimensionsFrm";
            Text = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("GridDimensions");
            ClientSize = new Size(300, 80 + pcDialog.Height);
            // The y offsets 12 and 44 put each editor level with its label at 16 and 48.
            seXDir = NewLength("seXDir", 12);
            seYDir = NewLength("seYDir", 44);
            Controls.Add(new Label() { Name = "lblXDir", Text = "X", Location = new Point(16, 16), AutoSize = true });
            Controls.Add(new Label() { Name = "lblYDir", Text = "Y", Location = new Point(16, 48), AutoSize = true });
            Controls.Add(seXDir);
            Controls.Add(seYDir);
        }

        static NumericUpDown NewLength(string name, int y)
        {
            return new NumericUpDown()
            {
                Name = name,
                Location = new Point(40, y),
                Width = 200,
                DecimalPlaces = 3,
                Minimum = 0.001m,
                Maximum = 1000000000m,
                Value = 1
            };
        }

        /// <summary>
        /// These return the editor's decimal Value converted to double.
        /// </summary>
        public double XDirLength { get { return (double)seXDir.Value; } }
        public double YDirLength { get { return (double)seYDir.Value; } }
    }
}
