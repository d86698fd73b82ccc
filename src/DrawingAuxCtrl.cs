using System;
using System.Drawing;
using System.Windows.Forms;
using VectorDraw.Geometry;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using vdControls;
using bririzoLib;
using bririzoDrawings;

namespace renleVio
{
    /// <summary>
    /// A tab of the auxiliary drawings window: one project drawing, loaded from its file (never
    /// saved), on which lines and areas are traced. The status line shows the length or area of
    /// the current trace.
    /// </summary>
    public class DrawingAuxCtrl : DrngBaseUserControl
    {
        IProjectDomainExt m_Proj;
        Guid m_DrawingId;
        DrawingsAuxFrm m_Frm;
        vdFramedControl vdfcDoc;
        Label lblCurFigure;
        vdPolyline m_CurFigure = null;

        /// <summary>
        /// The osnap mode of the drawing (edited by the window's osnaps dialog).
        /// </summary>
        public OsnapMode m_CurOsnapMode = vdDocumentExt.DefaultOsnapMode;

        public DrawingAuxCtrl()
        {
            InitializeComponent();
        }

        public DrawingAuxCtrl(IProjectDomainExt proj, Guid drawingId, DrawingsAuxFrm frm)
        {
            InitializeComponent();
            m_Proj = proj;
            m_DrawingId = drawingId;
            m_Frm = frm;
            // The right click on the drawing opens the window's menu (terminate, undo, arc).
            m_Frm.ppRightClick.Manager.SetPopupContextMenu(this.vdfcDoc, m_Frm.ppRightClick);
        }

        void InitializeComponent()
        {
            this.vdfcDoc = new vdFramedControl();
            this.lblCurFigure = new Label();
            this.SuspendLayout();
            this.vdfcDoc.Dock = DockStyle.Fill;
            this.vdfcDoc.Name = "vdfcDoc";
            this.lblCurFigure.Dock = DockStyle.Bottom;
            this.lblCurFigure.Name = "lblCurFigure";
            this.lblCurFigure.Height = 20;
            this.lblCurFigure.TextAlign = ContentAlignment.MiddleLeft;
            this.Controls.Add(this.vdfcDoc);
            this.Controls.Add(this.lblCurFigure);
            this.Name = "DrawingAuxCtrl";
            this.ResumeLayout(false);
        }

        public override string FrmCode { get { return m_DrawingId.ToString(); } }

        public override Guid OperationId { get { return m_Proj != null ? m_Proj.OperationId : Guid.Empty; } }

        public vdDocument vdDoc { get { return vdfcDoc.BaseControl.ActiveDocument; } }

        /// <summary>
        /// Loads the drawing (runs once the control is in its tab page).
        /// </summary>
        public void AfterLoad()
        {
            vdFramedControlExt.HideStyles(vdfcDoc, false);
            vdDocument doc = vdDoc;
            m_Proj.ProjectDrawingsManagement.LoadDoc(doc, m_DrawingId, "", 1);
            if (doc.ActiveLayOut != doc.Model) doc.ActiveLayOut = doc.Model;
            doc.Palette.Background = DrawingProperties.Get(m_Proj, m_DrawingId.ToString()).BackgroundColor;

            doc.osnapMode = m_CurOsnapMode;
            doc.OsnapModePreserve = true;
            doc.EnableAutoGripOn = false;
            doc.OnActionJobLoopEx += new vdDocument.ActionJobLoopExEventHandler(Doc_OnActionJobLoopEx);
            GetLayer("MsrmntsLayer");

            doc.ZoomExtents();
            doc.Redraw(true);
            InitVDControl(vdfcDoc);
            SetCurFigure(null, true);
        }

        void Doc_OnActionJobLoopEx(object sender, object action, VectorDraw.WinMessages.MessageManager.MSG msg, ref bool cancel)
        {
            vdDocumentExt.HandleDocOnActionJobLoopExEvent(sender, action, msg, ref cancel, "");
        }

        /// <summary>
        /// The layer with the name, added (traces in red) when the drawing has none.
        /// </summary>
        public vdLayer GetLayer(string name)
        {
            vdLayer lr = vdDoc.Layers.FindName(name);
            if (lr == null || lr.Deleted)
            {
                lr = vdDoc.Layers.Add(name);
                lr.PenColor = new vdColor(Color.Red);
            }
            return lr;
        }

        /// <summary>
        /// Makes pl the current trace (null: none); with showInfo its length, or its area when it
        /// is closed, goes to the status line.
        /// </summary>
        public void SetCurFigure(vdPolyline pl, bool showInfo)
        {
            m_CurFigure = pl;
            if (!showInfo) return;
            if (pl == null || pl.Deleted)
            {
                lblCurFigure.Text = "";
                return;
            }
            IDrawingProperties props = DrawingProperties.Get(m_Proj, m_DrawingId.ToString());
            lblCurFigure.Text = pl.Flag == VdConstPlineFlag.PlFlagCLOSE
                ? MsrmntInfo.InfoText("Area", MsrmntInfo.FormatArea(MsrmntInfo.PolylineArea(pl), props))
                : MsrmntInfo.InfoText("Length", MsrmntInfo.FormatLength(MsrmntInfo.PolylineLength(pl, false), props));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && vdfcDoc != null && !vdfcDoc.IsDisposed)
                vdDoc.OnActionJobLoopEx -= new vdDocument.ActionJobLoopExEventHandler(Doc_OnActionJobLoopEx);
            base.Dispose(disposing);
        }
    }
}
