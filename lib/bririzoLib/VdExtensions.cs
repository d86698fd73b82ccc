using System;
using System.Collections.Generic;
using VectorDraw.Actions;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using vdControls;

namespace bririzoLib
{
    /// <summary>
    /// Insert helpers.
    /// </summary>
    public static class vdInsertExt
    {
        /// <summary>
        /// Sets the insert's X and Y scale; a zScale of 0 keeps the Z scale.
        /// </summary>
        public static void Setup(vdInsert ins, double xScale, double yScale, double zScale)
        {
            if (ins == null) return;
            ins.Xscale = xScale;
            ins.Yscale = yScale;
            if (zScale != 0) ins.Zscale = zScale;
            ins.Update();
        }

        /// <summary>
        /// A world point in the coordinates of the insert's block.
        /// </summary>
        internal static gPoint WorldToBlock(vdInsert ins, gPoint pt)
        {
            double dx = pt.x - ins.InsertionPoint.x, dy = pt.y - ins.InsertionPoint.y;
            double c = Math.Cos(-ins.Rotation), s = Math.Sin(-ins.Rotation);
            double rx = dx * c - dy * s, ry = dx * s + dy * c;
            gPoint o = ins.Block != null ? ins.Block.Origin : new gPoint();
            return new gPoint(rx / ins.Xscale + o.x, ry / ins.Yscale + o.y, pt.z - ins.InsertionPoint.z + o.z);
        }

        /// <summary>
        /// A point in the coordinates of the insert's block in world coordinates.
        /// </summary>
        internal static gPoint BlockToWorld(vdInsert ins, gPoint pt)
        {
            gPoint o = ins.Block != null ? ins.Block.Origin : new gPoint();
            double x = (pt.x - o.x) * ins.Xscale, y = (pt.y - o.y) * ins.Yscale;
            double c = Math.Cos(ins.Rotation), s = Math.Sin(ins.Rotation);
            return new gPoint(ins.InsertionPoint.x + x * c - y * s, ins.InsertionPoint.y + x * s + y * c, pt.z - o.z + ins.InsertionPoint.z);
        }
    }

    /// <summary>
    /// Block helpers.
    /// </summary>
    public static class vdBlockExt
    {
        /// <summary>
        /// Deletes the block (and, with deleteInserts, the inserts of it in the model).
        /// </summary>
        public static void DeleteBlock(vdBlock blk, bool deleteInserts)
        {
            vdDocument doc = blk.Document;
            if (deleteInserts && doc != null)
                foreach (vdFigure fig in doc.Model.Entities)
                    if (fig is vdInsert && (fig as vdInsert).Block == blk) fig.Deleted = true;
            blk.Deleted = true;
            if (doc != null) doc.ClearEraseItems();
        }
    }

    /// <summary>
    /// Point picks.
    /// </summary>
    public static class vdPointExt
    {
        /// <summary>
        /// A point picked by the user after prompt (shown as tooltip too), or null when cancelled.
        /// </summary>
        public static gPoint GetTempPoint(this vdDocument doc, string prompt)
        {
            string savedToolTip = doc.ToolTipText;
            try
            {
                if (!string.IsNullOrEmpty(prompt))
                {
                    doc.ToolTipText = prompt;
                    doc.Prompt(prompt);
                }
                gPoint pt;
                return doc.ActionUtility.getUserPoint(out pt) == StatusCode.Normal ? pt : null;
            }
            finally
            {
                doc.ToolTipText = savedToolTip;
            }
        }
    }

    /// <summary>
    /// Selection helpers.
    /// </summary>
    public static class vdSelectionExt
    {
        public static void RemoveAllElements(vdSelection sel)
        {
            if (sel != null) sel.RemoveAllElements();
        }
    }

    /// <summary>
    /// Figure helpers.
    /// </summary>
    public static class vdFigureExt
    {
        /// <summary>
        /// Highlights the figure (or switches it off); with redraw the document is redrawn.
        /// </summary>
        public static void SetHighlight(this vdFigure fig, bool highlight, bool redraw)
        {
            fig.HighLight = highlight;
            if (redraw && fig.Document != null) fig.Document.Redraw(true);
        }

        /// <summary>
        /// The text of the figure's extended property, "" when it is not set.
        /// </summary>
        public static string GetXPropStr(this vdFigure fig, string name)
        {
            return vdLayerExt.XPropStr(fig, name);
        }
    }

    /// <summary>
    /// Action helpers.
    /// </summary>
    public static class vdActionExt
    {
        /// <summary>
        /// The keywords the action's prompt offers (its words between commas, e.g. "Arc,Line,Undo"),
        /// "" when none.
        /// </summary>
        public static string GetAcceptedActions(BaseAction action)
        {
            if (action == null) return "";
            string prompt = action.Prompt;
            int start = prompt.IndexOf('['), end = prompt.IndexOf(']', start + 1);
            return start >= 0 && end > start ? prompt.Substring(start + 1, end - start - 1).Trim() : "";
        }
    }

    /// <summary>
    /// Framed control helpers.
    /// </summary>
    public static class vdFramedControlExt
    {
        /// <summary>
        /// Hides the parts of the framed control around the drawing (the property grid and, unless
        /// showCommandLine, the command line).
        /// </summary>
        public static void HideStyles(this vdFramedControl vdfc, bool showCommandLine = false)
        {
            vdfc.SetLayoutStyle(vdFramedControl.LayoutStyle.PropertyGrid, false);
            vdfc.SetLayoutStyle(vdFramedControl.LayoutStyle.CommandLine, showCommandLine);
        }
    }
}
