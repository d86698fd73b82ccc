using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VectorDraw.Actions;
using VectorDraw.Geometry;
using VectorDraw.Professional.ActionUtilities;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using bririzoDrawings;

namespace bririzoLib
{
    /// <summary>
    /// Sheet document helpers. A sheet document holds its drawing as an insert of a block whose
    /// extended property XRefIsMain is 1 (the main drawing) and one layer per measurement.
    /// SheetFromDB stores the drawing's GID and type and the sheet's GID as extended properties of
    /// the document.
    /// </summary>
    public static class vdDocumentExt
    {
        public const string XRefIsMainProp = "XRefIsMain";
        public const string DrawingGIDProp = "DrawingGID";
        public const string DrawingTypeProp = "DRNGType";
        public const string SheetGIDProp = "SheetGID";
        public const string OsnapModeProp = "OsnapMode";
        /// <summary>Extended property of an insert of a comparison's overlay.</summary>
        public const string OverlayProp = "CompareOverlay";
        const string EmptyLayerName = "EmptyLayer";

        #region drawing of the sheet
        /// <summary>
        /// GID of the sheet's drawing ("" when the document is not a sheet).
        /// </summary>
        public static string DrawingGID(vdDocument doc)
        {
            string gid = vdLayerExt.XPropStr(doc, DrawingGIDProp);
            if (gid != "") return gid;
            vdInsert main = MainDrawing(doc);
            return main != null && main.Block != null ? vdLayerExt.XPropStr(main.Block, DrawingGIDProp) : "";
        }

        /// <summary>
        /// The insert of the main drawing (its block has XRefIsMain = 1), or null.
        /// </summary>
        public static vdInsert MainDrawing(this vdDocument doc)
        {
            foreach (vdFigure fig in doc.Model.Entities)
            {
                vdInsert ins = fig as vdInsert;
                if (ins != null && !ins.Deleted && ins.Block != null && vdLayerExt.XPropStr(ins.Block, XRefIsMainProp) == "1")
                    return ins;
            }
            return null;
        }

        /// <summary>
        /// Moves every figure of the model into a new block named blockName and puts one insert of
        /// it at the origin (scale 1, no rotation) on layer 0. Returns the insert.
        /// </summary>
        public static vdInsert DocToInsert(vdDocument doc, string blockName)
        {
            vdBlock blk = doc.Blocks.Add(blockName);
            foreach (vdFigure fig in doc.Model.Entities)
            {
                doc.Model.Entities.RemoveItem(fig);
                if (!fig.Deleted) blk.Entities.AddItem(fig);
            }
            blk.Update();
            vdInsert ins = new vdInsert(doc);
            ins.setDocumentDefaults();
            ins.Layer = Layer0(doc);
            ins.Block = blk;
            ins.InsertionPoint = new gPoint(0, 0, 0);
            doc.Model.Entities.AddItem(ins);
            return ins;
        }

        /// <summary>
        /// True unless the sheet's drawing is a non-vector drawing (an image or a scanned page).
        /// </summary>
        public static bool DrngOfSheetIsVector(this vdDocument doc)
        {
            string type = vdLayerExt.XPropStr(doc, DrawingTypeProp);
            if (type != "") return Convert.ToInt32(type) != (int)DrawingType.dtNonVector;
            return GetImageDrawing(doc) == null;
        }

        /// <summary>
        /// The image of the main drawing (a non-vector drawing is one image), or null.
        /// </summary>
        public static vdImage GetImageDrawing(vdDocument doc)
        {
            vdInsert main = MainDrawing(doc);
            vdEntities ents = main != null && main.Block != null ? main.Block.Entities : doc.Model.Entities;
            foreach (vdFigure fig in ents)
                if (fig is vdImage && !fig.Deleted) return fig as vdImage;
            return null;
        }

        /// <summary>
        /// The properties of the sheet's drawing (with the sheet's title).
        /// </summary>
        public static IDrawingProperties DrawingPropsOfSheet(this vdDocument doc, IProjectDomainExt proj)
        {
            return DrawingProperties.Get(proj, DrawingGID(doc), vdLayerExt.XPropStr(doc, SheetGIDProp));
        }

        /// <summary>
        /// The length unit of the sheet's drawing.
        /// </summary>
        public static string DrngUnit(vdDocument doc, IProjectDomainExt proj)
        {
            return DrawingPropsOfSheet(doc, proj).Unit;
        }

        /// <summary>
        /// Sets the main drawing's scale and rotation (degrees); a given insertion point moves it
        /// there and a given block origin becomes the point of the block placed at it. A scale of 0
        /// (none set yet) reads as 1.
        /// </summary>
        public static void AdjustDrawing(vdDocument doc, double scaleX, double scaleY, double rotationDeg, gPoint insertionPoint, gPoint blockOrigin, bool redraw)
        {
            vdInsert ins = MainDrawing(doc);
            if (ins == null) return;
            if (blockOrigin != null && ins.Block != null) ins.Block.Origin = new gPoint(blockOrigin);
            if (insertionPoint != null) ins.InsertionPoint = new gPoint(insertionPoint);
            ins.Xscale = scaleX == 0 ? 1 : scaleX;
            ins.Yscale = scaleY == 0 ? 1 : scaleY;
            ins.Rotation = Globals.DegreesToRadians(rotationDeg);
            ins.Update();
            if (redraw) doc.Redraw(true);
        }

        /// <summary>
        /// The figure of the main drawing under the mouse, with the insert that places it, or null.
        /// </summary>
        public static TransformedFigure GetMainDrawingFigureOnMouse(this vdDocument doc)
        {
            vdInsert ins = MainDrawing(doc);
            gPoint mouse = doc.ActiveLayOut.OverAllActiveAction.MouseLocation;
            if (ins == null || ins.Block == null || mouse == null) return null;
            gPoint local = vdInsertExt.WorldToBlock(ins, mouse);
            double tol = PickTolerance(doc) / Math.Max(Math.Abs(ins.Xscale), 1e-12);
            vdFigure best = null;
            double bd = double.MaxValue;
            foreach (vdFigure fig in ins.Block.Entities)
            {
                if (fig.Deleted || (fig.Layer != null && fig.Layer.Frozen)) continue;
                gPoint c = fig.getClosestPointTo(local);
                if (c == null) continue;
                double d = c.Distance2D(local);
                if (d <= tol && d < bd) { bd = d; best = fig; }
            }
            return best == null ? null : new TransformedFigure(best, ins);
        }
        #endregion

        #region layers
        /// <summary>
        /// Layer "0".
        /// </summary>
        public static vdLayer Layer0(this vdDocument doc)
        {
            return doc.Layers.FindName("0") ?? doc.Layers[0];
        }

        /// <summary>
        /// The layer that holds no figures, made active when the active layer is frozen (created
        /// when missing).
        /// </summary>
        public static vdLayer EmptyLayer(this vdDocument doc)
        {
            vdLayer lr = doc.Layers.FindName(EmptyLayerName);
            if (lr == null || lr.Deleted) lr = doc.Layers.Add(EmptyLayerName);
            return lr;
        }

        /// <summary>
        /// The first layer whose extended property name equals value (case-insensitive), or null.
        /// </summary>
        public static vdLayer GetLayerOnXProp(vdDocument doc, string name, string value)
        {
            if (doc == null || string.IsNullOrEmpty(value)) return null;
            foreach (vdLayer lr in doc.Layers)
                if (!lr.Deleted && string.Equals(vdLayerExt.XPropStr(lr, name), value, StringComparison.OrdinalIgnoreCase))
                    return lr;
            return null;
        }

        public static vdLayer GetMeasurementLayer(vdDocument doc, string msrmntGID)
        {
            return GetLayerOnXProp(doc, vdLayerExt.MsrmntGIDProp, msrmntGID);
        }

        /// <summary>
        /// The measurement layers of the sheet that belong to its owners (see
        /// ProjectDrawingsManagement.BelongsToOwner2dOrRebars); with onlyVisible, the thawed ones.
        /// </summary>
        public static List<vdLayer> GetMsrmntLayers(vdDocument doc, ProjectDrawingsManagement pdm, bool onlyVisible)
        {
            List<vdLayer> res = new List<vdLayer>();
            foreach (vdLayer lr in doc.Layers)
                if (!lr.Deleted && lr.IsMeasurementLayer() && pdm.BelongsToOwner2dOrRebars(lr) && (!onlyVisible || !lr.Frozen))
                    res.Add(lr);
            return res;
        }

        /// <summary>
        /// Shows the measurement layers named in visibleLayers and hides the other measurement
        /// layers (the active layer is never frozen).
        /// </summary>
        public static void SetMsrmntLayers(vdDocument doc, List<string> visibleLayers)
        {
            foreach (vdLayer lr in doc.Layers)
            {
                if (lr.Deleted || !lr.IsMeasurementLayer()) continue;
                bool show = visibleLayers.Contains(lr.Name, StringComparer.OrdinalIgnoreCase);
                if (!show && lr == doc.ActiveLayer) continue;
                lr.SetFrozen(!show, false, true);
            }
        }

        public static bool HasMeasurements(vdDocument doc)
        {
            return doc.Layers.Any(lr => !lr.Deleted && lr.IsMeasurementLayer());
        }

        /// <summary>
        /// The names of the thawed layers as ";name1;name2;" (also put in layers).
        /// </summary>
        public static string GetVisibleLayers(this vdDocument doc, ref string layers)
        {
            string res = ";";
            foreach (vdLayer lr in doc.Layers)
                if (!lr.Deleted && !lr.Frozen) res += lr.Name + ";";
            layers = res;
            return res;
        }

        /// <summary>
        /// Shows the layers named in layersToShow (names separated by ';', or "ALL") and hides the
        /// others; layer 0 stays shown with keepLayer0. Each layer is set through
        /// setLayerVisibility (layer, hide) when given.
        /// </summary>
        public static void SetLayersVisibility(this vdDocument doc, string layersToShow, bool keepLayer0, bririzoLibExt.LayerVisibilitySet setLayerVisibility = null, bool regen = false)
        {
            bool all = string.Equals(layersToShow, "ALL", StringComparison.OrdinalIgnoreCase);
            HashSet<string> names = new HashSet<string>((layersToShow ?? "").Split(';'), StringComparer.OrdinalIgnoreCase);
            foreach (vdLayer lr in doc.Layers)
            {
                if (lr.Deleted) continue;
                bool hide = !all && !names.Contains(lr.Name) && !(keepLayer0 && lr.Name == "0");
                if (hide && lr == doc.ActiveLayer && setLayerVisibility == null) continue;
                if (setLayerVisibility != null) setLayerVisibility(lr, hide);
                else lr.SetFrozen(hide, false, true);
            }
            if (regen) doc.CommandAction.RegenAll();
        }

        /// <summary>
        /// Makes lr the active layer; a frozen layer is thawed first.
        /// </summary>
        public static void SetActiveLayer(this vdDocument doc, vdLayer lr)
        {
            if (lr == null) return;
            if (lr.Frozen) lr.SetFrozen(false, false, false);
            doc.ActiveLayer = lr;
        }
        #endregion

        #region special figures
        /// <summary>
        /// Draws the origin axes of the sheet's drawing on the OriginAxes layer (two arrows from the
        /// origin along the drawing's x and y, a fifth of the shorter side of the drawing long,
        /// placed through the main insert) when its properties ask for them; earlier axes are removed.
        /// </summary>
        public static void DrawOriginAxes(vdDocument doc, IProjectDomainExt proj)
        {
            doc.FreezeModifyEvents.Push(true);
            try { DrawOriginAxesFrozen(doc, proj); }
            finally { doc.FreezeModifyEvents.Pop(); }
        }

        static void DrawOriginAxesFrozen(vdDocument doc, IProjectDomainExt proj)
        {
            DeleteSpecialFigures(doc, SpecialLayers.OriginAxes);
            IDrawingProperties props = DrawingPropsOfSheet(doc, proj);
            if (props == null || !props.ShowOriginAxes) return;

            Box box = DrawingBox(doc);
            if (box.IsEmpty) return;
            double len = Math.Min(box.Width, box.Height) / 5.0;
            if (len <= 0) len = Math.Max(box.Width, box.Height) / 5.0;
            if (len <= 0) return;
            vdLayer lr = SpecialLayer(doc, SpecialLayers.OriginAxes);
            gPoint o = new gPoint(props.OriginX, props.OriginY, 0);
            AddArrow(doc, lr, OnSheet(doc, o), OnSheet(doc, new gPoint(o.x + len, o.y, 0)), Color.Red);
            AddArrow(doc, lr, OnSheet(doc, o), OnSheet(doc, new gPoint(o.x, o.y + len, 0)), Color.Red);
        }

        /// <summary>
        /// Draws the scale dimension of the sheet's drawing (between the two points its scale was
        /// set on, placed through the main insert, with the scale length as text) on the
        /// ScaleDimensions layer when its properties
        /// ask for it; earlier ones are removed. With redraw the document is redrawn.
        /// </summary>
        public static void DrawScaleDimensions(vdDocument doc, IProjectDomainExt proj, bool redraw)
        {
            doc.FreezeModifyEvents.Push(true);
            try { DrawScaleDimensionsFrozen(doc, proj); }
            finally { doc.FreezeModifyEvents.Pop(); }
            if (redraw) doc.Redraw(true);
        }

        static void DrawScaleDimensionsFrozen(vdDocument doc, IProjectDomainExt proj)
        {
            DeleteSpecialFigures(doc, SpecialLayers.ScaleDimensions);
            IDrawingProperties props = DrawingPropsOfSheet(doc, proj);
            if (props != null && props.ShowScaleDimensions && props.ScaleStartPt != null && props.ScaleEndPt != null
                && !props.ScaleStartPt.IsEqual(props.ScaleEndPt, 1e-9))
            {
                vdDimension dim = LineDim4Scale(doc, OnSheet(doc, props.ScaleStartPt), OnSheet(doc, props.ScaleEndPt));
                dim.Layer = SpecialLayer(doc, SpecialLayers.ScaleDimensions);
                dim.dimText = props.ScaleLength.ToString(System.Globalization.CultureInfo.InvariantCulture);
                doc.Model.Entities.AddItem(dim);
            }
        }

        /// <summary>
        /// A dimension from p1 to p2 with the document's defaults (not added to the document).
        /// </summary>
        public static vdDimension LineDim4Scale(vdDocument doc, gPoint p1, gPoint p2)
        {
            vdDimension dim = new vdDimension(doc);
            dim.setDocumentDefaults();
            dim.DefPoint1 = new gPoint(p1);
            dim.DefPoint2 = new gPoint(p2);
            return dim;
        }

        /// <summary>
        /// Deletes the figures of the special layer (when the document has it).
        /// </summary>
        static void DeleteSpecialFigures(vdDocument doc, SpecialLayers sl)
        {
            vdLayer lr = doc.Layers.FindName(sl.ToString());
            if (lr == null) return;
            foreach (vdFigure fig in lr.GetReferenceObjects()) fig.Deleted = true;
        }

        static vdLayer SpecialLayer(vdDocument doc, SpecialLayers sl)
        {
            vdLayer lr = doc.Layers.FindName(sl.ToString());
            if (lr == null || lr.Deleted) lr = doc.Layers.Add(sl.ToString());
            return lr;
        }

        /// <summary>
        /// The box of the drawing in its own coordinates (the main insert's block).
        /// </summary>
        static Box DrawingBox(vdDocument doc)
        {
            vdInsert main = MainDrawing(doc);
            return main != null && main.Block != null ? main.Block.Entities.GetBoundingBox(true, false) : doc.Model.Entities.GetBoundingBox(true, false);
        }

        /// <summary>
        /// A point of the drawing in the sheet's coordinates: placed by the main insert (as is
        /// without one).
        /// </summary>
        static gPoint OnSheet(vdDocument doc, gPoint p)
        {
            vdInsert main = MainDrawing(doc);
            return main != null ? vdInsertExt.BlockToWorld(main, p) : new gPoint(p);
        }

        static void AddArrow(vdDocument doc, vdLayer lr, gPoint p1, gPoint p2, Color color)
        {
            vdcoArrowLine line = new vdcoArrowLine(doc);
            line.setDocumentDefaults();
            line.StartPoint = new gPoint(p1);
            line.EndPoint = new gPoint(p2);
            line.Layer = lr;
            line.PenColor = new vdColor(color);
            doc.Model.Entities.AddItem(line);
        }

        /// <summary>
        /// Area traces (closed polylines) are hatched with color while area hatching is on.
        /// </summary>
        public static void SetAreaHatch(vdDocument doc, vdColor color, bool on)
        {
            doc.PolylineHatchColor = on ? color : null;
        }

        /// <summary>
        /// Switches area hatching off.
        /// </summary>
        public static void ResetAreaHatch(vdDocument doc)
        {
            SetAreaHatch(doc, null, false);
        }

        /// <summary>
        /// Colours the figures gray (faces layers light gray); measurement layers keep their
        /// colours unless includeMsrmntLayers.
        /// </summary>
        public static void AllEntitiesToGray(this vdDocument doc, Color gray, Color lightGray, bool includeMsrmntLayers, List<vdLayer> facesLayers)
        {
            foreach (vdFigure fig in AllFigures(doc))
            {
                if (fig.Layer != null && fig.Layer.IsMeasurementLayer() && !includeMsrmntLayers) continue;
                fig.PenColor = new vdColor(facesLayers != null && facesLayers.Contains(fig.Layer) ? lightGray : gray);
            }
        }

        internal static IEnumerable<vdFigure> AllFigures(vdDocument doc)
        {
            foreach (vdFigure fig in doc.Model.Entities) if (!fig.Deleted) yield return fig;
            foreach (vdBlock blk in doc.Blocks)
                if (!blk.Deleted)
                    foreach (vdFigure fig in blk.Entities) if (!fig.Deleted) yield return fig;
        }
        #endregion

        #region selection and highlight
        public static vdSelection GetGripsCollection(vdDocument doc, bool purgeDeleted)
        {
            return doc.GetGripsCollection(purgeDeleted);
        }

        public static void ClearAllGrips(vdDocument doc, vdSelection selection)
        {
            doc.ClearAllGrips(selection);
        }

        /// <summary>
        /// Makes fig the only selected figure (null clears the selection).
        /// </summary>
        public static void SelectFigure(vdDocument doc, vdFigure fig)
        {
            vdSelection grips = doc.GetGripsCollection(false);
            doc.ClearAllGrips(grips);
            if (fig != null && grips.AddItem(fig, true, vdSelection.AddItemCheck.RemoveInVisibleEntities))
                fig.ShowGrips = true;
            doc.Redraw(true);
        }

        /// <summary>
        /// Switches off the highlight of every figure.
        /// </summary>
        public static void ClearHighlighted(vdDocument doc)
        {
            foreach (vdFigure fig in AllFigures(doc))
                if (fig.HighLight) fig.HighLight = false;
        }

        /// <summary>
        /// The visible figure of the active layout nearest to pt, within the pick tolerance, or null.
        /// Of equally near figures the one drawn last wins (a trace on a drawing line, not the drawing).
        /// </summary>
        public static vdFigure GetFigureAtPoint(vdDocument doc, gPoint pt)
        {
            double tol = PickTolerance(doc);
            vdFigure best = null;
            double bd = double.MaxValue;
            foreach (vdFigure fig in doc.ActiveLayOut.Entities)
            {
                if (fig.Deleted || (fig.Layer != null && fig.Layer.Frozen)) continue;
                gPoint c = fig.getClosestPointTo(pt);
                if (c == null) continue;
                double d = c.Distance2D(pt);
                if (d <= tol && d <= bd) { bd = d; best = fig; }
            }
            return best;
        }

        static double PickTolerance(vdDocument doc)
        {
            return 5 * doc.ActiveLayOut.ActiveActionRender.PixelSize;
        }

        /// <summary>
        /// Prepares the document for the figure mouse-over events: the figure under the cursor is
        /// looked for on the active layout (pick tolerance set, no automatic grips).
        /// </summary>
        public static void PrepareOnFigureMouseOverEvent(vdDocument doc)
        {
            doc.EnableAutoGripOn = false;
            doc.ToolTipText = "";
        }
        #endregion

        #region actions
        /// <summary>
        /// True while an action (a command or a pick) runs in the document.
        /// </summary>
        public static bool InAction(this vdDocument doc)
        {
            return doc.CommandAction.OpenLoops > 0;
        }

        /// <summary>
        /// Cancels the running command and every action still open.
        /// </summary>
        public static void CancelAllActions(this vdDocument doc)
        {
            if (doc == null) return;
            doc.CommandAction.Cancel();
            while (doc.CommandAction.OpenLoops > 0)
                doc.ActiveLayOut.ActiveAction.CancelAction(doc.ActiveLayOut.ActiveAction);
        }

        const int WM_KEYDOWN = 0x100;
        const int VK_ESCAPE = 0x1B;

        /// <summary>
        /// The action loop of a document: Esc pressed cancels the running action; a given toolTip
        /// is shown while the action runs.
        /// </summary>
        public static void HandleDocOnActionJobLoopExEvent(object sender, object action, VectorDraw.WinMessages.MessageManager.MSG msg, ref bool cancel, string toolTip = "")
        {
            vdDocument doc = sender as vdDocument;
            if (msg.message == WM_KEYDOWN && msg.wParam.ToInt64() == VK_ESCAPE) cancel = true;
            if (doc != null && !string.IsNullOrEmpty(toolTip)) doc.ToolTipText = toolTip;
        }

        /// <summary>
        /// True when a mouse click may select or move grips: the left button with no action
        /// running.
        /// </summary>
        public static bool HandleMouseDown(vdDocument doc, MouseEventArgs e)
        {
            return e.Button == MouseButtons.Left && doc.CommandAction.OpenLoops == 0;
        }
        #endregion

        #region osnaps
        /// <summary>
        /// The object snaps a document starts with.
        /// </summary>
        public static OsnapMode DefaultOsnapMode
        {
            get { return OsnapMode.END | OsnapMode.MID | OsnapMode.INTERSECTION | OsnapMode.NEA; }
        }

        /// <summary>
        /// The osnap mode stored with the document (see ProjectDrawingsManagement.DocToDB), or its
        /// current mode; switched off or none gives the default mode.
        /// </summary>
        public static int GetOsnapMode(vdDocument doc)
        {
            string stored = vdLayerExt.XPropStr(doc, OsnapModeProp);
            OsnapMode mode = stored != "" ? (OsnapMode)Convert.ToInt32(stored) : doc.osnapMode;
            if (mode == OsnapMode.DISABLE || mode == OsnapMode.None) mode = DefaultOsnapMode;
            return (int)mode;
        }

        /// <summary>
        /// With switchOff the object snaps are switched off and their mode kept in curOsnapMode;
        /// otherwise the mode in curOsnapMode is switched back on.
        /// </summary>
        public static void SetOsnap(vdDocument doc, bool switchOff, ref OsnapMode curOsnapMode)
        {
            if (switchOff)
            {
                if (doc.osnapMode != OsnapMode.DISABLE) curOsnapMode = doc.osnapMode;
                doc.osnapMode = OsnapMode.DISABLE;
            }
            else
                doc.osnapMode = curOsnapMode;
        }
        #endregion

        #region view
        /// <summary>
        /// Zooms to a window whose two corners the user picks.
        /// </summary>
        public static void ZoomW(this vdDocument doc)
        {
            gPoint p1, p2;
            if (doc.ActionUtility.getUserPoint(out p1) != StatusCode.Normal) return;
            if (doc.ActionUtility.getUserRefPoint(p1, out p2) != StatusCode.Normal) return;
            Box b = new Box();
            b.AddPoint(p1);
            b.AddPoint(p2);
            if (b.Width <= 0 && b.Height <= 0) return;
            // Fitted as zoom extents fits the drawing: the width counts over the view's aspect.
            System.Windows.Forms.Control c = doc.ActiveLayOut.ActiveActionRender.control;
            double aspect = (c != null && c.ClientSize.Width > 0 && c.ClientSize.Height > 0) ? (double)c.ClientSize.Width / c.ClientSize.Height : 1.0;
            doc.ViewCenter = b.MidPoint;
            doc.ViewSize = Math.Max(b.Height, b.Width / aspect);
            doc.Redraw(true);
        }

        /// <summary>
        /// Runs the zoom of a zoom button (by its name: ZoomIn, ZoomOut, ZoomExtents, ZoomWindow).
        /// </summary>
        public static void ZoomAction(vdDocument doc, DevExpress.XtraBars.BarItem item)
        {
            string name = item.Name ?? "";
            if (name.EndsWith("ZoomIn")) vdCommandAction.ZoomIn_Ex(doc);
            else if (name.EndsWith("ZoomOut")) vdCommandAction.ZoomOut_Ex(doc);
            else if (name.EndsWith("ZoomExtents")) vdCommandAction.ZoomE_Ex(doc);
            else if (name.EndsWith("ZoomWindow")) ZoomW(doc);
        }

        /// <summary>
        /// Makes target a copy of source.
        /// </summary>
        public static void DuplicateDocument(vdDocument source, vdDocument target)
        {
            if (source == null || target == null) return;
            target.LoadFromString(source.SaveToString());
        }
        #endregion
    }
}
