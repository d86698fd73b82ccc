/*
 * Keeps a drawing's display and calibration settings as name/value text rows in the project's
 * DrawingProperties table, one row per property. Get starts from the defaults of the drawing's
 * type, read from the Drawings table, and lays every stored row over them through SetValue. Edit
 * loads the values, lets the user change a copy in DrawingPropertiesFrm, stores it with Store,
 * then compares old and new values to send sheet notifications and write the sheet title. Values
 * and SetValue must agree on names and text forms: invariant culture, round-trip doubles, ARGB hex
 * for the colour, "1"/"0" for flags and "x,y,z" for points.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using bririzoMediatorLib;
using ILVSLib;
using ILVSLib.Notifications;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdObjects;
using bririzoLib;

namespace bririzoDrawings
{
    /// <summary>
    /// The properties of a project drawing, kept as rows (DrawingGID, PropName, PropValue) of the
    /// project's DrawingProperties table. A drawing without rows has no properties set; it is then
    /// shown with the defaults of its type.
    /// </summary>
    public class DrawingProperties : IDrawingProperties
    {
        /// <summary>
        /// PropsTable looks this table up by name; its rows carry the DrawingGID, PropName and
        /// PropValue columns.
        /// </summary>
        public const string TableName = "DrawingProperties";

        /// <summary>
        /// Every number is written and read with the invariant culture, so a stored 0.5 is "0.5" on
        /// any user locale and reads back as 0.5.
        /// </summary>
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// The named scales offered for vector drawings.
        /// </summary>
        static readonly string[] m_NamedScales =
            { "1:1", "1:2", "1:5", "1:10", "1:20", "1:25", "1:50", "1:100", "1:200", "1:250", "1:500", "1:1000", "1:2000", "1:5000" };

        /// <summary>
        /// Without a type the vector defaults apply, so the background is black.
        /// </summary>
        public DrawingProperties() : this(DrawingType.dtVector) { }

        public DrawingProperties(DrawingType drawingType)
        {
            // Non-vector drawings default to a white background, every other type to black.
            BackgroundColor = drawingType == DrawingType.dtNonVector ? Color.White : Color.Black;
            Unit = "m";
            UnitsType = (int)LUnits.LUnitType.luDecimal;
            DecimalsNo = 2;
            ScaleDecimalsNo = 2;
            RotationAngle = 0;
            // ScaleSpec gets whatever its parameterless constructor holds; Values writes the same
            // default when ScaleSpec is null.
            ScaleSpec = new ScaleSpec();
            ScaleStartPt = new gPoint(0, 0, 0);
            ScaleEndPt = new gPoint(0, 0, 0);
            ScaleLength = 0;
            ShowScaleDimensions = false;
            OriginX = 0;
            OriginY = 0;
            ShowOriginAxes = false;
            SheetTitle = "";
        }

        #region IDrawingProperties
        public Color BackgroundColor { get; set; }
        public string Unit { get; set; }
        public int UnitsType { get; set; }
        public int DecimalsNo { get; set; }
        public int ScaleDecimalsNo { get; set; }
        public double RotationAngle { get; set; }
        public ScaleSpec ScaleSpec { get; set; }
        public gPoint ScaleStartPt { get; set; }
        public gPoint ScaleEndPt { get; set; }
        public double ScaleLength { get; set; }
        public bool ShowScaleDimensions { get; set; }
        public double OriginX { get; set; }
        public double OriginY { get; set; }
        public bool ShowOriginAxes { get; set; }
        public string SheetTitle { get; set; }

        /// <summary>
        /// The document is not used; with no ScaleSpec, which CopyFrom can set, the factor is 1.
        /// </summary>
        public double ScaleX(vdDocument doc)
        {
            return ScaleSpec != null ? ScaleSpec.X : 1;
        }

        public double ScaleY(vdDocument doc)
        {
            return ScaleSpec != null ? ScaleSpec.Y : 1;
        }

        /// <summary>
        /// Named scales are paper scales: they fit vector drawings only, so a sheet of a
        /// non-vector drawing gets none.
        /// </summary>
        public Dictionary<string, double> GetDrawingScale(vdDocument doc)
        {
            var res = new Dictionary<string, double>();
            // A null document or a sheet of a non-vector drawing gives an empty dictionary, never
            // null.
            if (doc == null || !vdDocumentExt.DrngOfSheetIsVector(doc)) return res;
            foreach (string name in m_NamedScales)
                res.Add(name, ScaleSpec.NamedScaleFactor(name));
            return res;
        }

        public ScaleSpec GlobalScale(string scaleName)
        {
            // A NaN factor counts as an unknown name and is refused; a known name gets the same
            // factor on X and Y.
            double f = ScaleSpec.NamedScaleFactor(scaleName);
            if (double.IsNaN(f)) throw new ArgumentException(string.Format("'{0}' is not a scale", scaleName));
            return new ScaleSpec(scaleName, f, f);
        }

        public void CopyFrom(IDrawingProperties source)
        {
            BackgroundColor = source.BackgroundColor;
            Unit = source.Unit;
            UnitsType = source.UnitsType;
            DecimalsNo = source.DecimalsNo;
            ScaleDecimalsNo = source.ScaleDecimalsNo;
            RotationAngle = source.RotationAngle;
            // The scale spec and points are copied into new objects, so changing this instance
            // leaves the source's objects as they were; null stays null.
            ScaleSpec = source.ScaleSpec == null ? null : new ScaleSpec(source.ScaleSpec.Name, source.ScaleSpec.X, source.ScaleSpec.Y);
            ScaleStartPt = source.ScaleStartPt == null ? null : new gPoint(source.ScaleStartPt);
            ScaleEndPt = source.ScaleEndPt == null ? null : new gPoint(source.ScaleEndPt);
            ScaleLength = source.ScaleLength;
            ShowScaleDimensions = source.ShowScaleDimensions;
            OriginX = source.OriginX;
            OriginY = source.OriginY;
            ShowOriginAxes = source.ShowOriginAxes;
            SheetTitle = source.SheetTitle;
        }
        #endregion

        #region project data
        static DataTable PropsTable(IProjectDomainExt proj)
        {
            // The collection's string indexer gives null for a missing table, which is turned into
            // an exception here.
            DataTable t = proj.ProjData.Tables[TableName];
            if (t == null) throw new InvalidOperationException(string.Format("The project has no {0} table", TableName));
            return t;
        }

        static List<DataRow> PropRows(IProjectDomainExt proj, string drawingGID)
        {
            var res = new List<DataRow>();
            // Deleted rows are skipped because reading their fields throws; GIDs are compared as
            // text, ignoring case.
            foreach (DataRow row in PropsTable(proj).Rows)
                if (row.RowState != DataRowState.Deleted && string.Equals(row["DrawingGID"].ToString(), drawingGID, StringComparison.OrdinalIgnoreCase))
                    res.Add(row);
            return res;
        }

        /// <summary>
        /// The drawing's type from the Drawings table (vector when the drawing is unknown).
        /// </summary>
        static DrawingType TypeOfDrawing(IProjectDomainExt proj, string drawingGID)
        {
            // A missing Drawings table or an unknown GID both fall through to the vector type.
            DataTable drawings = proj.ProjData.Tables["Drawings"];
            if (drawings != null)
                foreach (DataRow row in drawings.Rows)
                    if (row.RowState != DataRowState.Deleted && string.Equals(row["DrawingGID"].ToString(), drawingGID, StringComparison.OrdinalIgnoreCase))
                        return (DrawingType)Convert.ToInt32(row["DRNGType"], Inv);
            return DrawingType.dtVector;
        }

        static DataRow SheetRow(IProjectDomainExt proj, string sheetGID)
        {
            // Looks in the project's Sheets table; null when no live row has the GID.
            foreach (DataRow row in proj.Sheets.Rows)
                if (row.RowState != DataRowState.Deleted && string.Equals(row["SheetGID"].ToString(), sheetGID, StringComparison.OrdinalIgnoreCase))
                    return row;
            return null;
        }

        static string SheetTitleOf(IProjectDomainExt proj, string sheetGID)
        {
            DataRow row = SheetRow(proj, sheetGID);
            // An unknown sheet gives an empty title.
            return row != null ? row["SheetTitle"].ToString() : "";
        }

        /// <summary>
        /// True when the drawing's properties are set (it has rows in DrawingProperties).
        /// </summary>
        public static bool AreSet(IProjectDomainExt proj, string drawingGID)
        {
            return PropRows(proj, drawingGID).Count > 0;
        }

        /// <summary>
        /// The drawing's properties: its stored values over the defaults of its type. With a
        /// sheet, SheetTitle is that sheet's title.
        /// </summary>
        public static IDrawingProperties Get(IProjectDomainExt proj, string drawingGID, string sheetGID = null)
        {
            // Defaults of the drawing's type come first; each stored row then overrides one
            // property, and rows with unknown names change nothing.
            var props = new DrawingProperties(TypeOfDrawing(proj, drawingGID));
            foreach (DataRow row in PropRows(proj, drawingGID))
                props.SetValue(row["PropName"].ToString(), row["PropValue"].ToString());
            // Without a sheet the title stays at its default "".
            if (!string.IsNullOrEmpty(sheetGID)) props.SheetTitle = SheetTitleOf(proj, sheetGID);
            return props;
        }

        /// <summary>
        /// Stores the defaults of the drawing type as the drawing's properties.
        /// </summary>
        public static void StoreDefaultValues(IProjectDomainExt proj, DrawingType drawingType, string drawingGID)
        {
            // Store deletes any rows the drawing had, so this also resets properties already set.
            new DrawingProperties(drawingType).Store(proj, drawingGID);
        }

        /// <summary>
        /// Shows the drawing properties dialog; dlgParams is "DrawingGID=..;SheetGID=..;MsgCode=..":
        /// with a SheetGID the sheet's title is edited too, MsgCode=1 shows NewVectorDocMsg. OK
        /// stores the values (the title into the sheet's row), tells the drawing's open sheets
        /// what changed and returns true; Cancel stores nothing and returns false.
        /// </summary>
        public static bool Edit(Guid operationId, IProjectDomainExt proj, string dlgParams)
        {
            // ReadToken gives "" for a missing token; "DrawingGID=..;MsgCode=1" thus yields
            // sheetGID "", no title editing and the NewVectorDocMsg text.
            string drawingGID = ilLIB.ReadToken("DrawingGID", dlgParams, ";");
            string sheetGID = ilLIB.ReadToken("SheetGID", dlgParams, ";");
            DrawingType drawingType = TypeOfDrawing(proj, drawingGID);
            // old is kept unchanged for the comparisons after the dialog; props is a separate
            // copy, since CopyFrom also copies the scale spec and points.
            IDrawingProperties old = Get(proj, drawingGID, sheetGID);
            var props = new DrawingProperties(drawingType);
            props.CopyFrom(old);

            // The named scales are those of a sheet of this drawing's type.
            var typeDoc = new vdDocument();
            typeDoc.SetXProp(vdDocumentExt.DrawingTypeProp, (int)drawingType);
            string message = ilLIB.ReadToken("MsgCode", dlgParams, ";") == "1" ? ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("NewVectorDocMsg") : "";
            // The fourth argument is true only when a sheet was named, so only then is the title
            // offered for editing.
            using (var frm = new DrawingPropertiesFrm(operationId, props, props.GetDrawingScale(typeDoc), sheetGID != "", message))
            {
                // Cancel returns before Store, so the table is not touched; the using block
                // disposes the form on both paths.
                if (frm.ShowDialog() != DialogResult.OK) return false;
                frm.GetValues(props);
            }
            // Rows are written before any notification goes out, so code reading the table while
            // handling one finds the new values.
            props.Store(proj, drawingGID);

            SheetNotificationMessageCode code = SheetNotificationMessageCode.None;
            // Scale specs are compared by their text, the form they are stored in; the angle is
            // compared exactly.
            if (old.ScaleSpec.ToString() != props.ScaleSpec.ToString()) code |= SheetNotificationMessageCode.ScaleChanged;
            if (old.RotationAngle != props.RotationAngle) code |= SheetNotificationMessageCode.RotationAngleChanged;
            // Axes and dimensions are redrawn in place when the drawing moved under them.
            bool moved = code != SheetNotificationMessageCode.None;
            // Example: when only the scale changed, code becomes ScaleChanged | ShowOriginAxes |
            // ShowScaleDimensions; when only the origin moved, just ShowOriginAxes.
            if (moved || old.ShowOriginAxes != props.ShowOriginAxes || old.OriginX != props.OriginX || old.OriginY != props.OriginY)
                code |= SheetNotificationMessageCode.ShowOriginAxes;
            if (moved || old.ShowScaleDimensions != props.ShowScaleDimensions) code |= SheetNotificationMessageCode.ShowScaleDimensions;
            // ARGB values are compared because Color equality also weighs whether a colour is
            // named, so Color.White and Color.FromArgb(Color.White.ToArgb()) would differ.
            if (old.BackgroundColor.ToArgb() != props.BackgroundColor.ToArgb()) code |= SheetNotificationMessageCode.BackgroundColorChanged;
            if (code != SheetNotificationMessageCode.None)
                NotificationsManager.SendNotification(new SheetNotificationMessage(code, proj.ProjGID, new SheetSpecNtfMsg() { DrawingId = new Guid(drawingGID) }));

            // The title is written only when the sheet row exists and the new title is non-empty
            // and differs; an emptied title is dropped.
            DataRow sheet = sheetGID != "" ? SheetRow(proj, sheetGID) : null;
            if (sheet != null && props.SheetTitle != "" && props.SheetTitle != old.SheetTitle)
            {
                // The title goes straight into the sheet's row, since Values leaves it out.
                sheet["SheetTitle"] = props.SheetTitle;
                NotificationsManager.SendNotification(new SheetNotificationMessage(SheetNotificationMessageCode.SheetTitleChanged, proj.ProjGID, new SheetSpecNtfMsg() { SheetId = new Guid(sheetGID) }));
            }
            return true;
        }

        /// <summary>
        /// Writes every property as the drawing's rows (earlier rows replaced).
        /// </summary>
        void Store(IProjectDomainExt proj, string drawingGID)
        {
            // A missing table throws here, before any row is deleted.
            DataTable t = PropsTable(proj);
            // Delete removes rows added since the last AcceptChanges and marks the others Deleted,
            // which PropRows skips, so storing twice never doubles the rows.
            foreach (DataRow row in PropRows(proj, drawingGID)) row.Delete();
            // Values yields fourteen pairs, so each drawing gets fourteen rows.
            foreach (KeyValuePair<string, string> v in Values())
            {
                DataRow row = t.NewRow();
                row["DrawingGID"] = drawingGID;
                row["PropName"] = v.Key;
                row["PropValue"] = v.Value;
                t.Rows.Add(row);
            }
        }

        /// <summary>
        /// The stored form of the properties (SheetTitle belongs to the sheet, not stored here).
        /// </summary>
        IEnumerable<KeyValuePair<string, string>> Values()
        {
            // Example: Color.Black has ARGB -16777216, stored as "FF000000"; SetValue's hex parse
            // turns that back into -16777216.
            yield return Pair("BackgroundColor", BackgroundColor.ToArgb().ToString("X8", Inv));
            yield return Pair("Unit", Unit);
            yield return Pair("UnitsType", UnitsType.ToString(Inv));
            yield return Pair("DecimalsNo", DecimalsNo.ToString(Inv));
            yield return Pair("ScaleDecimalsNo", ScaleDecimalsNo.ToString(Inv));
            // "R" keeps every digit, so the double read back equals the one stored.
            yield return Pair("RotationAngle", RotationAngle.ToString("R", Inv));
            // A null spec is stored as the default spec's text, so the row always holds a spec.
            yield return Pair("ScaleSpec", (ScaleSpec ?? new ScaleSpec()).ToString());
            // A null point becomes "", which ParsePoint rejects, so reading it back keeps the
            // default point.
            yield return Pair("ScaleStartPt", PointText(ScaleStartPt));
            yield return Pair("ScaleEndPt", PointText(ScaleEndPt));
            yield return Pair("ScaleLength", ScaleLength.ToString("R", Inv));
            yield return Pair("ShowScaleDimensions", ShowScaleDimensions ? "1" : "0");
            yield return Pair("OriginX", OriginX.ToString("R", Inv));
            yield return Pair("OriginY", OriginY.ToString("R", Inv));
            yield return Pair("ShowOriginAxes", ShowOriginAxes ? "1" : "0");
        }

        static KeyValuePair<string, string> Pair(string name, string value)
        {
            // Null values become "" so the PropValue cell always holds text.
            return new KeyValuePair<string, string>(name, value ?? "");
        }

        /// <summary>
        /// Sets one property from its stored text; unknown names and unreadable values are skipped,
        /// so the default stays.
        /// </summary>
        void SetValue(string name, string value)
        {
            int i;
            double d;
            // The case names must match those written by Values; a row this switch does not know
            // is ignored.
            switch (name)
            {
                case "BackgroundColor":
                    if (int.TryParse(value, NumberStyles.HexNumber, Inv, out i)) BackgroundColor = Color.FromArgb(i);
                    break;
                case "Unit":
                    // An empty unit keeps the default "m".
                    if (value != "") Unit = value;
                    break;
                case "UnitsType":
                    if (int.TryParse(value, NumberStyles.Integer, Inv, out i)) UnitsType = i;
                    break;
                case "DecimalsNo":
                    if (int.TryParse(value, NumberStyles.Integer, Inv, out i)) DecimalsNo = i;
                    break;
                case "ScaleDecimalsNo":
                    if (int.TryParse(value, NumberStyles.Integer, Inv, out i)) ScaleDecimalsNo = i;
                    break;
                case "RotationAngle":
                    if (double.TryParse(value, NumberStyles.Float, Inv, out d)) RotationAngle = d;
                    break;
                case "ScaleSpec":
                    ScaleSpec s = ScaleSpec.Parse(value);
                    // An unreadable spec, for which Parse gives null, keeps the default.
                    if (s != null) ScaleSpec = s;
                    break;
                case "ScaleStartPt":
                    gPoint p1 = ParsePoint(value);
                    if (p1 != null) ScaleStartPt = p1;
                    break;
                case "ScaleEndPt":
                    gPoint p2 = ParsePoint(value);
                    if (p2 != null) ScaleEndPt = p2;
                    break;
                case "ScaleLength":
                    if (double.TryParse(value, NumberStyles.Float, Inv, out d)) ScaleLength = d;
                    break;
                case "ShowScaleDimensions":
                    // Any text other than "1", even "true", reads as false.
                    ShowScaleDimensions = value == "1";
                    break;
                case "OriginX":
                    if (double.TryParse(value, NumberStyles.Float, Inv, out d)) OriginX = d;
                    break;
                case "OriginY":
                    if (double.TryParse(value, NumberStyles.Float, Inv, out d)) OriginY = d;
                    break;
                case "ShowOriginAxes":
                    ShowOriginAxes = value == "1";
                    break;
            }
        }

        static string PointText(gPoint p)
        {
            // Example: (1.5, 2, 0) gives "1.5,2,0", the form ParsePoint reads.
            return p == null ? "" : string.Format(Inv, "{0:R},{1:R},{2:R}", p.x, p.y, p.z);
        }

        static gPoint ParsePoint(string s)
        {
            string[] parts = (s ?? "").Split(',');
            // Exactly three parts are needed; "" splits into one part and gives null.
            if (parts.Length != 3) return null;
            double[] v = new double[3];
            for (int i = 0; i < 3; i++)
                if (!double.TryParse(parts[i], NumberStyles.Float, Inv, out v[i])) return null;
            return new gPoint(v[0], v[1], v[2]);
        }
        #endregion
    }
}
