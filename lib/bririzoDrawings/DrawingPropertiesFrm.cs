/*
 * Builds a properties dialog for a drawing one row at a time and fills each editor from an
 * IDrawingProperties; GetValues later writes the edited values back into the same or another
 * props. Row places each label and editor at the shared vertical cursor m_Y and moves it down, so
 * rows appear in call order and the final m_Y sets the form height. Number builds the numeric
 * editors and clamps each starting value into range. Choosing a named scale copies its factor into
 * both X and Y, and GetValues stores either that named scale or a custom one built from the two
 * factors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ILVSLib;
using VectorDraw.Geometry;

namespace bririzoDrawings
{
    /// <summary>
    /// Edits a drawing's properties: scale (a named scale or X/Y factors), rotation, unit, unit
    /// type and decimals, background colour, origin, origin axes, scale dimensions and, for a
    /// sheet, its title. With a message the text is shown above the editors.
    /// </summary>
    public class DrawingPropertiesFrm : ilFormDialog
    {
        ComboBox cbScale;
        NumericUpDown seScaleX;
        NumericUpDown seScaleY;
        NumericUpDown seRotation;
        TextBox teUnit;
        ComboBox cbUnitsType;
        NumericUpDown seDecimalsNo;
        Button btnBackgroundColor;
        NumericUpDown seOriginX;
        NumericUpDown seOriginY;
        CheckBox ceShowOriginAxes;
        CheckBox ceShowScaleDimensions;
        TextBox teSheetTitle;
        readonly Dictionary<string, double> m_NamedScales;
        /// <summary>
        /// Top of the next row in pixels: it starts at 12, the message adds 28 and each Row adds
        /// 30, so five rows end at 162.
        /// </summary>
        int m_Y = 12;

        /// <summary>
        /// namedScales: the named scales that fit the drawing with their factors; withTitle shows
        /// the sheet title editor; message (if not empty) is shown on top.
        /// </summary>
        public DrawingPropertiesFrm(Guid operationId, IDrawingProperties props, Dictionary<string, double> namedScales, bool withTitle, string message)
            : base(operationId)
        {
            Name = "DrawingPropertiesFrm";
            Text = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("DrawingProperties");
            m_NamedScales = namedScales;
            if (!string.IsNullOrEmpty(message))
            {
                Controls.Add(new Label() { Name = "lblMessage", Text = message, Location = new Point(16, m_Y), Size = new Size(340, 20) });
                m_Y += 28;
            }
            if (withTitle) teSheetTitle = Row("Sheet title", new TextBox() { Name = "teSheetTitle", Text = props.SheetTitle });

            cbScale = Row("Scale", new ComboBox() { Name = "cbScale", DropDownStyle = ComboBoxStyle.DropDownList });
            // Index 0 is an empty entry meaning a custom scale, so GetValues then builds the
            // ScaleSpec from the X and Y factors.
            cbScale.Items.Add("");
            foreach (string name in m_NamedScales.Keys) cbScale.Items.Add(name);
            string scaleName = props.ScaleSpec != null ? props.ScaleSpec.Name : "";
            // A current scale that is missing from the named scales falls back to the empty entry,
            // and its factors stay editable in the X/Y rows.
            cbScale.SelectedIndex = m_NamedScales.ContainsKey(scaleName) ? cbScale.Items.IndexOf(scaleName) : 0;
            seScaleX = Row("Scale X", Number("seScaleX", 6, 0.000001m, props.ScaleX(null)));
            seScaleY = Row("Scale Y", Number("seScaleY", 6, 0.000001m, props.ScaleY(null)));
            // The handler is attached only after the initial selection, so setting SelectedIndex
            // above does not overwrite the factors read from props.
            cbScale.SelectedIndexChanged += cbScale_SelectedIndexChanged;

            seRotation = Row(ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("RotationAngle"), Number("seRotation", 2, -360, props.RotationAngle));
            // Number set a maximum of 1e9, so lowering it to 360 here also clamps a larger stored
            // angle down to 360.
            seRotation.Maximum = 360;
            teUnit = Row("Unit", new TextBox() { Name = "teUnit", Text = props.Unit });
            cbUnitsType = Row("Units type", new ComboBox() { Name = "cbUnitsType", DropDownStyle = ComboBoxStyle.DropDownList });
            foreach (LUnits.LUnitType t in Enum.GetValues(typeof(LUnits.LUnitType))) cbUnitsType.Items.Add(t);
            cbUnitsType.SelectedItem = (LUnits.LUnitType)props.UnitsType;
            seDecimalsNo = Row("Decimals", Number("seDecimalsNo", 0, 0, props.DecimalsNo));
            // The same clamping applies here: a stored count above 10 shows as 10.
            seDecimalsNo.Maximum = 10;
            btnBackgroundColor = Row("Background", new Button() { Name = "btnBackgroundColor", BackColor = props.BackgroundColor });
            btnBackgroundColor.Click += btnBackgroundColor_Click;
            seOriginX = Row("Origin X", Number("seOriginX", 3, -1000000000m, props.OriginX));
            seOriginY = Row("Origin Y", Number("seOriginY", 3, -1000000000m, props.OriginY));
            ceShowOriginAxes = Row("", new CheckBox() { Name = "ceShowOriginAxes", Text = "Show origin axes", Checked = props.ShowOriginAxes });
            ceShowScaleDimensions = Row("", new CheckBox() { Name = "ceShowScaleDimensions", Text = "Show scale dimensions", Checked = props.ShowScaleDimensions });
            // The height is the last row's bottom plus an 8 pixel margin plus the height of
            // pcDialog.
            ClientSize = new Size(380, m_Y + 8 + pcDialog.Height);
        }

        /// <summary>
        /// Adds a labelled editor as the next row.
        /// </summary>
        T Row<T>(string caption, T editor) where T : Control
        {
            if (caption != "") Controls.Add(new Label() { Text = caption, Location = new Point(16, m_Y + 4), AutoSize = true });
            editor.Location = new Point(140, m_Y);
            editor.Width = 220;
            Controls.Add(editor);
            m_Y += 30;
            return editor;
        }

        /// <summary>
        /// NumericUpDown throws when Value is out of range, so the value is first clamped to
        /// [minimum, 1e9]; for example, a scale of 0 with minimum 0.000001 shows as 0.000001.
        /// </summary>
        static NumericUpDown Number(string name, int decimals, decimal minimum, double value)
        {
            var res = new NumericUpDown() { Name = name, DecimalPlaces = decimals, Minimum = minimum, Maximum = 1000000000m };
            res.Value = Math.Max(minimum, Math.Min(res.Maximum, (decimal)value));
            return res;
        }

        /// <summary>
        /// A named scale sets both factors.
        /// </summary>
        void cbScale_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The empty entry (0) or no selection (-1) leaves the factors as they are for manual
            // editing.
            if (cbScale.SelectedIndex <= 0) return;
            // In a DropDownList, Text is the selected name, which is a key of m_NamedScales; one
            // factor is set for both axes.
            seScaleX.Value = seScaleY.Value = (decimal)m_NamedScales[cbScale.Text];
        }

        void btnBackgroundColor_Click(object sender, EventArgs e)
        {
            // The picker opens on the current colour; the chosen colour is kept only as the
            // button's BackColor, which GetValues reads.
            using (var dlg = new ColorDialog() { Color = btnBackgroundColor.BackColor })
                if (dlg.ShowDialog(this) == DialogResult.OK) btnBackgroundColor.BackColor = dlg.Color;
        }

        /// <summary>
        /// Puts the edited values into props.
        /// </summary>
        public void GetValues(IDrawingProperties props)
        {
            // With a named scale selected, the X/Y editors are ignored and props.GlobalScale
            // supplies the spec for that name.
            props.ScaleSpec = cbScale.SelectedIndex > 0 ? props.GlobalScale(cbScale.Text) : new ScaleSpec("", (double)seScaleX.Value, (double)seScaleY.Value);
            props.RotationAngle = (double)seRotation.Value;
            props.Unit = teUnit.Text.Trim();
            props.UnitsType = (int)(LUnits.LUnitType)cbUnitsType.SelectedItem;
            props.DecimalsNo = (int)seDecimalsNo.Value;
            props.BackgroundColor = btnBackgroundColor.BackColor;
            props.OriginX = (double)seOriginX.Value;
            props.OriginY = (double)seOriginY.Value;
            props.ShowOriginAxes = ceShowOriginAxes.Checked;
            props.ShowScaleDimensions = ceShowScaleDimensions.Checked;
            // teSheetTitle is null unless the form was built with withTitle, so in that case the
            // title in props is left unchanged.
            if (teSheetTitle != null) props.SheetTitle = teSheetTitle.Text.Trim();
        }
    }
}
