using System;
using System.Collections.Generic;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdCollections;

namespace bririzoLib
{
    /// <summary>
    /// Layer helpers. A measurement layer is a layer whose extended property MSRMNTGID holds the
    /// measurement's GID; its result text is in the extended property MSRMNTRes.
    /// </summary>
    public static class vdLayerExt
    {
        public const string MsrmntGIDProp = "MSRMNTGID";
        public const string MsrmntResProp = "MSRMNTRes";

        /// <summary>
        /// The text of an extended property, "" when it is not set.
        /// </summary>
        internal static string XPropStr(vdPrimary obj, string name)
        {
            object v = obj == null ? null : obj.GetXProp(name);
            return v == null ? "" : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static bool IsMeasurementLayer(this vdLayer lr)
        {
            return lr != null && XPropStr(lr, MsrmntGIDProp) != "";
        }

        public static string MeasurementGID(this vdLayer lr)
        {
            return XPropStr(lr, MsrmntGIDProp);
        }

        public static string MeasurementRes(this vdLayer lr)
        {
            return XPropStr(lr, MsrmntResProp);
        }

        /// <summary>
        /// True when the layer is the special layer sl (by name, case-insensitive).
        /// </summary>
        public static bool LayerIs(this vdLayer lr, SpecialLayers sl)
        {
            return lr != null && string.Equals(lr.Name, sl.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsFrozen(this vdLayer lr)
        {
            return lr.Frozen;
        }

        /// <summary>
        /// Freezes or thaws the layer. With unselectFigures a frozen layer's figures leave the grip
        /// selection; with redraw the document is redrawn.
        /// </summary>
        public static void SetFrozen(this vdLayer lr, bool frozen, bool redraw, bool unselectFigures)
        {
            lr.Frozen = frozen;
            vdDocument doc = lr.Document;
            if (doc == null) return;
            if (frozen && unselectFigures)
            {
                vdSelection grips = doc.GetGripsCollection(false);
                foreach (vdFigure fig in lr.GetReferenceObjects())
                    if (grips.FindItem(fig))
                    {
                        fig.ShowGrips = false;
                        grips.RemoveItem(fig);
                    }
            }
            if (redraw) doc.Redraw(true);
        }

        /// <summary>
        /// The first figure of the layer whose extended property key equals val, or null.
        /// </summary>
        public static vdFigure GetObjectInLayer(vdLayer lr, string key, string val)
        {
            foreach (vdFigure fig in lr.GetReferenceObjects())
                if (string.Equals(XPropStr(fig, key), val, StringComparison.OrdinalIgnoreCase)) return fig;
            return null;
        }

        /// <summary>
        /// Deletes the figures of the layer whose extended property key equals val.
        /// </summary>
        public static void DeleteObjectsInLayer(vdLayer lr, string key, string val)
        {
            foreach (vdFigure fig in lr.GetReferenceObjects())
                if (string.Equals(XPropStr(fig, key), val, StringComparison.OrdinalIgnoreCase)) fig.Deleted = true;
        }

        /// <summary>
        /// Deletes every figure of the layer and purges them from the document.
        /// </summary>
        public static void Clear(vdLayer lr)
        {
            if (lr == null) return;
            foreach (vdFigure fig in lr.GetReferenceObjects()) fig.Deleted = true;
            if (lr.Document != null) lr.Document.ClearEraseItems();
        }

        /// <summary>
        /// A copy of the layer ("name (n)", same pen, lock and measurement properties) holding
        /// copies of its model figures.
        /// </summary>
        public static vdLayer Duplicate(this vdLayer lr)
        {
            vdDocument doc = lr.Document;
            int n = 1;
            while (doc.Layers.FindName(string.Format("{0} ({1})", lr.Name, n)) != null) n++;
            vdLayer copy = doc.Layers.Add(string.Format("{0} ({1})", lr.Name, n));
            copy.PenColor = lr.PenColor.ByLayer ? new vdColor() : new vdColor(lr.PenColor.SystemColor);
            copy.Lock = lr.Lock;
            foreach (string prop in new[] { MsrmntGIDProp, MsrmntResProp })
                if (lr.GetXProp(prop) != null) copy.SetXProp(prop, lr.GetXProp(prop));
            foreach (vdFigure fig in doc.Model.Entities)
                if (fig.Layer == lr && !fig.Deleted)
                {
                    vdFigure c = fig.Clone();
                    c.Layer = copy;
                    doc.Model.Entities.AddItem(c);
                }
            return copy;
        }
    }
}
