using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace bririzoLib
{
    /// <summary>
    /// Display flags of a sheet, kept in its Sheets.SheetFlags text: black and white, and the layers
    /// the user hid. The text has one flag a line: "BW=1" and one "Hidden=layer name" line per
    /// hidden layer.
    /// </summary>
    public class SheetFlags
    {
        const string BWKey = "BW";
        const string HiddenKey = "Hidden";
        /// <summary>Extended property of a figure that black and white grayed: its own colour.</summary>
        internal const string BWColorProp = "BWColor";

        readonly IProjectDomainExt m_Proj;
        readonly Guid m_SheetId;
        readonly vdDocument m_Doc;
        readonly List<string> m_HiddenLayers = new List<string>();

        SheetFlags(IProjectDomainExt proj, Guid sheetId, vdDocument doc)
        {
            m_Proj = proj;
            m_SheetId = sheetId;
            m_Doc = doc;
        }

        public bool IsBW { get; private set; }

        /// <summary>
        /// The flags of the sheet, read from its row (none set when the row has none).
        /// </summary>
        public static SheetFlags Load(IProjectDomainExt proj, Guid sheetId, vdDocument doc)
        {
            SheetFlags flags = new SheetFlags(proj, sheetId, doc);
            DataRow row = flags.SheetRow();
            string text = row != null && row.Table.Columns.Contains("SheetFlags") ? row["SheetFlags"].ToString() : "";
            foreach (string line in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int i = line.IndexOf('=');
                if (i < 0) continue;
                string key = line.Substring(0, i), val = line.Substring(i + 1);
                if (key == BWKey) flags.IsBW = val == "1";
                else if (key == HiddenKey && val != "" && !flags.m_HiddenLayers.Contains(val, StringComparer.OrdinalIgnoreCase))
                    flags.m_HiddenLayers.Add(val);
            }
            return flags;
        }

        DataRow SheetRow()
        {
            DataRow[] rows = m_Proj.Sheets.Select(string.Format("SheetGID = '{0}'", m_SheetId));
            return rows.Length > 0 ? rows[0] : null;
        }

        /// <summary>
        /// Writes the flags to the sheet's row.
        /// </summary>
        void Save()
        {
            DataRow row = SheetRow();
            if (row == null) return;
            List<string> lines = new List<string>();
            lines.Add(BWKey + "=" + (IsBW ? "1" : "0"));
            foreach (string name in m_HiddenLayers) lines.Add(HiddenKey + "=" + name);
            row["SheetFlags"] = string.Join("\n", lines);
        }

        /// <summary>
        /// Hides the layers the user hid (the active layer stays shown); with hideOnly the other
        /// layers are left as they are, otherwise they are shown.
        /// </summary>
        public void SetLayersVisibility(vdDocument doc, bool hideOnly)
        {
            foreach (vdLayer lr in doc.Layers)
            {
                if (lr.Deleted) continue;
                bool hidden = m_HiddenLayers.Contains(lr.Name, StringComparer.OrdinalIgnoreCase);
                if (hidden && lr != doc.ActiveLayer) lr.SetFrozen(true, false, true);
                else if (!hidden && !hideOnly) lr.SetFrozen(false, false, false);
            }
        }

        /// <summary>
        /// Records whether the layer is hidden and saves the flags.
        /// </summary>
        public void UpdateLayerVisibility(vdLayer lr)
        {
            int i = m_HiddenLayers.FindIndex(n => string.Equals(n, lr.Name, StringComparison.OrdinalIgnoreCase));
            if (lr.Frozen && i < 0) m_HiddenLayers.Add(lr.Name);
            else if (!lr.Frozen && i >= 0) m_HiddenLayers.RemoveAt(i);
            else return;
            Save();
        }

        /// <summary>
        /// Switches the sheet to black and white (the drawing grayed on a white background,
        /// measurements keep their colours) or back to colour, saves the flag and calls
        /// prepareDoc(isBW) to redraw or reload the document.
        /// </summary>
        public void SetDocBackgroundColor(bool isBW, Action<bool> prepareDoc)
        {
            IsBW = isBW;
            Save();
            if (isBW)
            {
                m_Doc.FreezeModifyEvents.Push(true);
                try
                {
                    foreach (VectorDraw.Professional.vdPrimaries.vdFigure fig in vdDocumentExt.AllFigures(m_Doc))
                    {
                        if (fig.Layer != null && fig.Layer.IsMeasurementLayer()) continue;
                        if (vdLayerExt.XPropStr(fig, BWColorProp) == "") fig.SetXProp(BWColorProp, ColorText(fig.PenColor));
                        fig.PenColor = new vdColor(Color.Gray);
                    }
                }
                finally { m_Doc.FreezeModifyEvents.Pop(); }
                m_Doc.Palette.Background = Color.White;
            }
            if (prepareDoc != null) prepareDoc(isBW);
        }

        /// <summary>
        /// Gives the figures grayed by black and white their own colours back.
        /// </summary>
        internal static void RestoreColors(vdDocument doc)
        {
            doc.FreezeModifyEvents.Push(true);
            try
            {
                foreach (VectorDraw.Professional.vdPrimaries.vdFigure fig in vdDocumentExt.AllFigures(doc))
                {
                    string col = vdLayerExt.XPropStr(fig, BWColorProp);
                    if (col == "") continue;
                    fig.PenColor = col == "ByLayer" ? new vdColor() : new vdColor(ColorTranslator.FromHtml(col));
                    fig.SetXProp(BWColorProp, "");
                }
            }
            finally { doc.FreezeModifyEvents.Pop(); }
        }

        static string ColorText(vdColor c)
        {
            return c == null || c.ByLayer ? "ByLayer" : ColorTranslator.ToHtml(Color.FromArgb(c.SystemColor.ToArgb()));
        }
    }
}
