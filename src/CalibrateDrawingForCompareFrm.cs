/*
 * Loads one drawing page into a VectorDraw framed control and runs one calibration step chosen by
 * a DrawingOps value: setting the scale from two picked points and a typed length, picking an
 * origin, or setting the rotation from a drawn arrow line. A caller builds the form with a project
 * and a DrawingsComparisonParams object, then calls PerformOp, which stores the operation and
 * shows the form modally. The Load handler loads the document, sets snapping and ortho defaults,
 * then posts the chosen routine. Each routine writes its result straight into the shared Params
 * object, and PerformOp reports true only for DialogResult.OK, which in this code only the
 * update-and-close button sets. Osnap state is kept in two fields shared by the routines, the
 * toolbar buttons and the F3 handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ILVSLib;
using bririzoLib;
using bririzoMsrmntsBase ;
using bririzoDrawings;

namespace renleVio
{
    public partial class CalibrateDrawingForCompareFrm : bririzoLib.DrngBaseFrm
    {
        #region Properties
        /// <summary>
        /// Project whose drawings management loads the document; its OperationId is also passed to
        /// the base constructor.
        /// </summary>
        private IProjectDomainExt Proj  { get; set; }

        /// <summary>
        /// Shared with the caller by reference, so scale, rotation and origin changes stay in it
        /// even when the dialog ends without OK.
        /// </summary>
        private DrawingsComparisonParams Params { get; set; }

        /// <summary>
        /// Set by PerformOp before the form is shown, because the Load handler reads it to pick the
        /// routine.
        /// </summary>
        private DrawingOps drngOp { get; set; }

        /// <summary>
        /// Looked up from the control on every access rather than cached.
        /// </summary>
        private VectorDraw.Professional.vdObjects.vdDocument Doc { get { return vdfcOp.BaseControl.ActiveDocument; } }

        private bool IsImage
        { 
            get
            {
                // True only when the active layout holds exactly one entity and that entity is a
                // vdImage.
                return Doc.ActiveLayOut.Entities.Count == 1 && Doc.ActiveLayOut.Entities[0] is VectorDraw.Professional.vdFigures.vdImage ; 
            }
        }
        #endregion
        #region Constructors
        public CalibrateDrawingForCompareFrm(IProjectDomainExt proj, DrawingsComparisonParams parameters)
            : base(proj.OperationId)
        {
            InitializeComponent();
            Proj = proj;
            Params = parameters;
            PrepareControls(bmDrawingOp, null, null, false);
        }
        public override void ExportFormToXLS(string XLSFilename)
        {
            ilLIB.ExportFormControls(XLSFilename, this, bmDrawingOp);
        }
        /// <summary>
        /// Returns true only when the modal form closes with DialogResult.OK.
        /// </summary>
        public bool PerformOp(DrawingOps drngOp)
        {
            this.drngOp = drngOp;
			return (ShowDialog() == DialogResult.OK);
        }
        #endregion
        #region File menu item handlers
        private void CalibrateDrawingForCompareFrm_Load(object sender, EventArgs e)
        {
            vdFramedControlExt.HideStyles(vdfcOp, false);
            AdjustScreenSize(0d);
            Proj.ProjectDrawingsManagement.LoadDoc(Doc, Guid.Empty, Params.DrawingPath, Params.PageNo);
            // Switches to model space, because later entities are added to the active layout and
            // the origin insert is added to Model.
            if (Doc.ActiveLayOut != Doc.Model) Doc.ActiveLayOut = Doc.Model;
            // Wraps the loaded content in an insert named "Drawing" and marks its block with
            // XRefIsMain = 1.
            VectorDraw.Professional.vdFigures.vdInsert insertMain = vdDocumentExt.DocToInsert(Doc, "Drawing");
            insertMain.Block.SetXProp("XRefIsMain", 1);
            Doc.ZoomExtents();
            Doc.Redraw(true);
            Doc.osnapMode = vdDocumentExt.DefaultOsnapMode;
            // Working copy of the osnap mode that the Osnaps button and F3 handler update by
            // reference.
            m_CurOsnapMode = Doc.osnapMode;
            Doc.OsnapModePreserve = true;
            Doc.OrthoMode = false;
            this.bbiOrtho.Down = false;
            Doc.Palette.Background = Color.Black;
            vdfcOp.BaseControl.vdKeyDown +=
                new VectorDraw.Professional.Control.KeyDownEventHandler(this.BaseControl_vdKeyDown);
            Doc.OnActionJobLoopEx += new VectorDraw.Professional.vdObjects.vdDocument.ActionJobLoopExEventHandler(this.Doc_OnActionJobLoopEx);
            InitVDControl(vdfcOp);
            // BeginInvoke posts the routine to the message queue, so it runs after Load returns
            // and the form is up rather than inside the Load event.
            switch (drngOp)
            {
                case DrawingOps.doSetScale:
                    BeginInvoke(new MethodInvoker(this.GetScale));
                    break;
                case DrawingOps.doGetOrigin:
                    BeginInvoke(new MethodInvoker(this.GetOrigin));
                    break;
                case DrawingOps.doRotate:
                    BeginInvoke(new MethodInvoker(this.RotateMainDrawing));
                    break;
                // Any other operation leaves the form as a plain viewer with zoom and snap tools.
                default:
                    break;
            }
        }
        #endregion
        #region Event Handlers
        private void Doc_OnActionJobLoopEx(object sender, object action, VectorDraw.WinMessages.MessageManager.MSG msg,
            ref bool cancel)
        {
            vdDocumentExt.HandleDocOnActionJobLoopExEvent(sender, action, msg, ref cancel);
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Draws a temporary red line between the picked points and asks ScaleFrm for its real
        /// length. On cancel it sets the form's DialogResult to Cancel and returns false with
        /// scaleLen left at 0. The finally block deletes the line whether the length was entered,
        /// cancelled or an exception was thrown.
        /// </summary>
        private bool GetScaleLength(VectorDraw.Geometry.gPoint StartPt,
            VectorDraw.Geometry.gPoint EndPt, ref double scaleLen)
        {
            scaleLen = 0.0;
            VectorDraw.Professional.vdFigures.vdLine line = null;
            try
            {
                line = new VectorDraw.Professional.vdFigures.vdLine(Doc, StartPt, EndPt);
                line.setDocumentDefaults();
                line.PenColor = new VectorDraw.Professional.vdObjects.vdColor(Color.Red);
                Doc.ActiveLayOut.Entities.AddItem(line);
                Doc.Redraw(true);
                using (ScaleFrm scaleFrm = new ScaleFrm(OperationId, Params.DrawingProps))
                {
                    if (scaleFrm.ShowDialog() == DialogResult.Cancel)
                    {
                        DialogResult = DialogResult.Cancel;
                        return false;
                    }
                    scaleLen = scaleFrm.ScaleLength;
                }
            }
            finally { if (line != null) line.Deleted = true; }
            return true;
        }
        /// <summary>
        /// Formats a length with the unit type and decimal count from DrawingProps; for any unit
        /// type other than decimal the value is multiplied by 12 first, so 2.5 is formatted as 30.
        /// </summary>
        private string FormatDim(double len)
        {
            VectorDraw.Geometry.LUnits u = new VectorDraw.Geometry.LUnits();
            u.UType = (VectorDraw.Geometry.LUnits.LUnitType)Params.DrawingProps.UnitsType;
            u.Precision = Params.DrawingProps.DecimalsNo;
            if (u.UType != VectorDraw.Geometry.LUnits.LUnitType.luDecimal) len *= 12 ;  
            return u.FormatLength(len);
        }
        /// <summary>
        /// Keeps at most one scale dimension: the earlier one, found in layer 0 by its DimDirection
        /// = Scale tag, is deleted first. No new one is drawn if the stored points match within
        /// 1e-9. Otherwise the new dimension shows the entered ScaleLength in place of its measured
        /// length and gets the same tag so the next call can find it.
        /// </summary>
        private void DrawScaleDimension()
        {
            string key = "DimDirection" ;
            string val = "Scale" ;
            VectorDraw.Professional.vdPrimaries.vdFigure dim = vdLayerExt.GetObjectInLayer(vdDocumentExt.Layer0(Doc), key, val);
            if (dim != null)
            {
                dim.Deleted = true;
                Doc.CommandAction.RegenAll();
            }
            VectorDraw.Geometry.gPoint p1 = Params.StartPt;
            VectorDraw.Geometry.gPoint p2 = Params.EndPt;
            if (p1.IsEqual(p2, 1e-09)) return; 
            VectorDraw.Professional.vdFigures.vdDimension scaleDim = vdDocumentExt.LineDim4Scale(Doc, p1, p2);
            scaleDim.Layer = vdDocumentExt.Layer0(Doc);
            Doc.ActiveLayOut.Entities.AddItem(scaleDim);
            scaleDim.dimText = FormatDim(Params.ScaleLength);
            scaleDim.SetXProp(key, val);
            Doc.Redraw(true);
        }
        #endregion
        #region Framed Control handlers
        /// <summary>
        /// Saves the osnap mode and rubber-band colour, then sets point snap, ortho and a red
        /// rubber band for picking. The drawing is shown at scale 1,1 with the current rotation, so
        /// the points are picked on the unscaled drawing.
        /// </summary>
        private void GetScale() // running on the main thread
        {
            m_SaveOsnapMode = Doc.osnapMode;
            Color col = Doc.GlobalRenderProperties.RubberBandColor ;
            try
            {
                Doc.GlobalRenderProperties.RubberBandColor = Color.Red; 
                Doc.osnapMode = VectorDraw.Geometry.OsnapMode.Point;
                Doc.ToolTipText = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("InputThePoints");
                Doc.OrthoMode = true;
                vdDocumentExt.AdjustDrawing(Doc, 1, 1, Params.Rotation, null, null, true);
                VectorDraw.Geometry.gPoint StartPt = new VectorDraw.Geometry.gPoint(0.0, 0.0, 0.0);
                VectorDraw.Geometry.gPoint EndPt = new VectorDraw.Geometry.gPoint(0.0, 0.0, 0.0);
                // The loop repeats while again is false. Each pass sets it to true and resets it
                // only when both points coincide, so equal points show a message and ask again.
                bool again = false;
                while (!again)
                {
                    again = true;
                    VectorDraw.Actions.StatusCode sts = Doc.ActionUtility.getUserPoint(out StartPt);
                    // Escape or any other non-Normal status on the first pick ends the routine;
                    // the finally block still restores the settings.
                    if (sts != VectorDraw.Actions.StatusCode.Normal) return;
                    sts = Doc.ActionUtility.getUserRefPoint(StartPt, out EndPt);
                    if (sts != VectorDraw.Actions.StatusCode.Normal && StartPt != EndPt) return;
                    if (StartPt.IsEqual(EndPt, 1e-09))
                    {
                        again = false;
                        ilLIB.MsgBoxRsrc("StartEndPointsAreEqual", false);
                    }
                }
                double distance = 0.0 ;
                if (!GetScaleLength(StartPt, EndPt, ref distance))
                {
                    // Cancelling the length dialog closes the form without changing Params.
                    Close();
                    return;
                }
                // After SetScale the drawing is redrawn with the new ScaleX and ScaleY, so the
                // dimension and zoom match the calibrated size.
                Params.SetScale(distance, StartPt, EndPt);
                vdDocumentExt.AdjustDrawing(Doc, Params.ScaleX, Params.ScaleY, Params.Rotation, null, null, true);
                DrawScaleDimension();
                Doc.ZoomExtents();
                Doc.Redraw(true);
            }
            finally
            {
                // Runs on every exit path, including the early returns, and always leaves ortho
                // off.
                Doc.GlobalRenderProperties.RubberBandColor = col ;
                Doc.osnapMode = m_SaveOsnapMode;
                Doc.ToolTipText = "";
                Doc.OrthoMode = false;
            }
        }
        /// <summary>
        /// Shows the drawing with whatever scale ResetScale leaves and zero rotation, so the user
        /// draws the reference line on the unrotated drawing.
        /// </summary>
        private void RotateMainDrawing() // running on the main thread
        {
            try
            {
                Params.ResetScale();
                vdDocumentExt.AdjustDrawing(Doc, Params.ScaleX, Params.ScaleY, 0, null, null, true); 
                Doc.ToolTipText = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("Select2Points");
                Doc.ActiveLayer.PenColor = new VectorDraw.Professional.vdObjects.vdColor(Color.Blue);
                bririzoLib.vdcoArrowLine vLin = vdcoActionArrowLine.CmdArrowLine(Doc) ;
                VectorDraw.Geometry.gPoint p2, p1;
                // When no arrow line comes back, Params.Rotation keeps its earlier value and the
                // drawing is redrawn with it.
                if (vLin != null)
                {
                    p1 = vLin.StartPoint;
                    p2 = vLin.EndPoint;
                    vLin.Deleted = true;
                    VectorDraw.Geometry.Vector lindim = new VectorDraw.Geometry.Vector(p1, p2);
                    // The rotation is 2π minus the line's direction angle, in degrees; a line
                    // pointing straight up (π/2) gives 3π/2, or 270°.
                    Params.Rotation = VectorDraw.Geometry.Globals.RadiansToDegrees((2 * Math.PI) - lindim.Angle2DDirection());
                }
                vdDocumentExt.AdjustDrawing(Doc, Params.ScaleX, Params.ScaleY, Params.Rotation, null, null, true); 
            }
            finally
            {
                Doc.ToolTipText = "";
            }
        }
        /// <summary>
        /// Unfreezes layer 0, makes it active, and removes any earlier "Origin" block and the
        /// inserts tagged Origin = "1" before drawing new axes. An origin of (0, 0) leaves no axes.
        /// Otherwise two red arrow lines, each one fifth of the smaller side of the layout's
        /// bounding box long, are placed in a block inserted at the origin; a 500 × 200 box gives
        /// axes of 40.
        /// </summary>
        private void DrawOriginAxes(VectorDraw.Professional.vdObjects.vdDocument doc)
        {
            try
            {
                VectorDraw.Professional.vdPrimaries.vdLayer layer0 = vdDocumentExt.Layer0(doc) ;
                vdLayerExt.SetFrozen(layer0, false, false, false); 
                doc.ActiveLayer = layer0;
                string blockName = "Origin";
                VectorDraw.Professional.vdPrimaries.vdBlock oBlk = doc.Blocks.FindName(blockName);
                if (oBlk != null)
                {
                    vdLayerExt.DeleteObjectsInLayer(layer0, blockName, "1");
                    vdBlockExt.DeleteBlock(oBlk, true);
                    doc.CommandAction.RegenAll();
                }
                // Both coordinates must be zero for this return; the finally block still zooms and
                // redraws.
                if (ilLIB.IsZero(Params.OriginX) && ilLIB.IsZero(Params.OriginY)) return;
                VectorDraw.Geometry.gPoint p = new VectorDraw.Geometry.gPoint(Params.OriginX, Params.OriginY, 0.0);
                VectorDraw.Geometry.Box box = doc.ActiveLayOut.Entities.GetBoundingBox(true, false);
                double len = Math.Min(box.Width, box.Height) / 5.0;
                bririzoLib.vdcoArrowLine lineH = new bririzoLib.vdcoArrowLine(doc);
                lineH.SetUnRegisterDocument(doc);
                lineH.setDocumentDefaults();
                lineH.StartPoint = new VectorDraw.Geometry.gPoint(p);
                lineH.EndPoint = new VectorDraw.Geometry.gPoint(p.x + len, p.y, p.z);
                lineH.PenColor = new VectorDraw.Professional.vdObjects.vdColor(Color.Red);
                bririzoLib.vdcoArrowLine lineV = new bririzoLib.vdcoArrowLine(doc);
                lineV.SetUnRegisterDocument(doc);
                lineV.setDocumentDefaults();
                lineV.StartPoint = new VectorDraw.Geometry.gPoint(p);
                lineV.EndPoint = new VectorDraw.Geometry.gPoint(p.x, p.y + len, p.z);
                lineV.PenColor = new VectorDraw.Professional.vdObjects.vdColor(Color.Red);
                oBlk = doc.Blocks.Add(blockName);
                oBlk.Entities.AddItem(lineH);
                oBlk.Entities.AddItem(lineV);
                oBlk.Origin = new VectorDraw.Geometry.gPoint(p);
                oBlk.Update();
                VectorDraw.Professional.vdFigures.vdInsert oInsert = new VectorDraw.Professional.vdFigures.vdInsert();
                oInsert.SetUnRegisterDocument(doc);
                oInsert.setDocumentDefaults();
                oInsert.Block = oBlk;
                oInsert.InsertionPoint = p;
                oInsert.Xscale = 1;
                oInsert.Yscale = 1;
                oInsert.Zscale = 1;
                oInsert.Rotation = 0;
                // AlignToViewSize keeps the marker at a fixed on-screen size whatever the zoom.
                oInsert.AlignToViewSize = 20;
                oInsert.UpdateXProp(blockName, "1");
                doc.Model.Entities.AddItem(oInsert);
            }
            finally
            {
                doc.ZoomExtents();
                doc.Redraw(true);
            }
        }
        /// <summary>
        /// Applies the current scale and rotation first, so the picked origin is in the adjusted
        /// drawing's coordinates, and draws any stored origin before asking for a new one.
        /// </summary>
        private void GetOrigin() // running on the main thread
        {
            try
            {
                vdDocumentExt.AdjustDrawing(Doc, Params.ScaleX, Params.ScaleY, Params.Rotation, null, null, true); 
                DrawOriginAxes(Doc);
                Doc.ToolTipText = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("InputTheOrigin");
                object point = Doc.ActionUtility.getUserPoint();
                Doc.Prompt(null);
                // A cancelled pick returns no gPoint, which leaves the stored origin and its axes
                // unchanged.
                if (point == null || !(point is VectorDraw.Geometry.gPoint)) return;

                VectorDraw.Geometry.gPoint gp = point as VectorDraw.Geometry.gPoint;
                Params.OriginX = gp.x;
                Params.OriginY = gp.y;
                DrawOriginAxes(Doc);
            }
            finally
            {
                Doc.ToolTipText = "";
            }
        }
        #endregion
        #region Button event handlers
        /// <summary>
        /// Cancels any pending action, such as a point pick, before DialogResult.OK closes the
        /// modal form.
        /// </summary>
        private void bbiSave__AndClose_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            vdDocumentExt.CancelAllActions(Doc);
            DialogResult = DialogResult.OK;
        }
        /// <summary>
        /// Also reached through Exit and the window's close box, so no action is left running after
        /// the form closes.
        /// </summary>
        private void CalibrateDrawingForCompareFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            vdDocumentExt.CancelAllActions(Doc);            
        }
        private void bbiZoomIn_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            VectorDraw.Professional.ActionUtilities.vdCommandAction.ZoomIn_Ex(Doc);
        }

        private void bbiZoomOut_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            VectorDraw.Professional.ActionUtilities.vdCommandAction.ZoomOut_Ex(Doc);
        }

        private void bbiZoomExtents_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            VectorDraw.Professional.ActionUtilities.vdCommandAction.ZoomE_Ex(Doc);
        }

        private void bbiZoomWindow_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            vdDocumentExt.ZoomW(Doc) ;
        } 
        private void bbiOsnaps_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The osnap dialog updates m_CurOsnapMode through the reference.
            OSnapsFrm.SetOsnapMode(OperationId, Doc, ref m_CurOsnapMode);
        }
        private void bbiExit_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Written both by GetScale and by pressing the Ortho button, so each overwrites the mode
        /// the other saved.
        /// </summary>
        private VectorDraw.Geometry.OsnapMode m_SaveOsnapMode = VectorDraw.Geometry.OsnapMode.None;
        /// <summary>
        /// Pressing the check button saves the osnap mode and turns ortho on; releasing it restores
        /// the saved mode and turns ortho off.
        /// </summary>
        private void bbiOrtho_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if ((e.Item as DevExpress.XtraBars.BarButtonItem).Down)
            {
                m_SaveOsnapMode = Doc.osnapMode;
                Doc.OrthoMode = true;
            }
            else
            {
                Doc.osnapMode = m_SaveOsnapMode;
                Doc.OrthoMode = false;
            }
        }
        VectorDraw.Geometry.OsnapMode m_CurOsnapMode = VectorDraw.Geometry.OsnapMode.Point;
        private void BaseControl_vdKeyDown(KeyEventArgs e, ref bool cancel)
        {
            // F3 passes true to SetOsnap when the current mode is anything other than Point alone,
            // and false when it is exactly Point.
            if (e.KeyData == Keys.F3)
                vdDocumentExt.SetOsnap(Doc, Doc.osnapMode != VectorDraw.Geometry.OsnapMode.Point, ref m_CurOsnapMode);
        }
        #endregion
    }
}
