using System;
using System.Drawing;
using System.Windows.Forms;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace renleVio
{
    /// <summary>
    /// The zoom and pan panel of a sheet (pcAerialView): an overview picture of the drawing with
    /// the rectangle of the current view. A click in the picture centres the view there; the zoom
    /// slider (5 to 200, 100 = the whole drawing) sets the view size. Nothing is drawn while the
    /// panel is hidden.
    /// </summary>
    public class DrawingAerialView
    {
        DocCtrl m_DocCtrl;
        /// <summary>
        /// The overview of the drawing without the view rectangle.
        /// </summary>
        Bitmap m_Overview = null;
        /// <summary>
        /// World area shown by the picture, and the world units per picture pixel.
        /// </summary>
        Box m_Area = null;
        double m_UnitsPerPixel = 0;
        /// <summary>
        /// Set while the slider is moved by code, so the move does not zoom.
        /// </summary>
        bool m_SettingSlider = false;

        const int Margin = 4;

        public DrawingAerialView(DocCtrl docCtrl)
        {
            m_DocCtrl = docCtrl;
            m_DocCtrl.pbAerialView.MouseDown += new MouseEventHandler(pbAerialView_MouseDown);
            m_DocCtrl.pbAerialView.Disposed += new EventHandler(pbAerialView_Disposed);
        }

        bool IsShown { get { return m_DocCtrl.pcAerialView.Visible; } }

        vdDocument Doc { get { return m_DocCtrl.vdDoc; } }

        /// <summary>
        /// Shows or hides the panel; shown, the overview is drawn.
        /// </summary>
        public void SetZoomAndPan(bool show)
        {
            // The slider starts at 100 (the whole drawing) before the panel shows it.
            if (show && m_DocCtrl.beiZoomAndPan.EditValue == null) SetSlider(100);
            m_DocCtrl.pcAerialView.Visible = show;
            if (show)
            {
                m_DocCtrl.pcAerialView.BringToFront();
                Resize();
                UpdatePictureBox(false);
            }
        }

        /// <summary>
        /// Draws the overview again (the drawing changed). For a new document the slider goes back
        /// to 100 without zooming.
        /// </summary>
        public void UpdatePictureBox(bool newDoc)
        {
            if (newDoc) SetSlider(100);
            if (!IsShown || Doc == null) return;

            PictureBox pb = m_DocCtrl.pbAerialView;
            int w = Math.Max(1, pb.ClientSize.Width), h = Math.Max(1, pb.ClientSize.Height);
            if (m_Overview != null) m_Overview.Dispose();
            m_Overview = new Bitmap(w, h);

            Box ext = Doc.ActiveLayOut.Entities.GetBoundingBox(true, false);
            m_Area = null;
            using (Graphics g = Graphics.FromImage(m_Overview))
            {
                g.Clear(Doc.Palette.Background);
                if (!ext.IsEmpty)
                {
                    SetArea(ext, w, h);
                    // The stand-in engine does not paint, so the overview shows the box of each
                    // visible figure in its layer's colour.
                    foreach (vdFigure fig in Doc.ActiveLayOut.Entities)
                    {
                        if (fig.Deleted || (fig.Layer != null && fig.Layer.Frozen)) continue;
                        Box b = fig.BoundingBox;
                        if (b == null || b.IsEmpty) continue;
                        Color c = fig.Layer != null ? fig.Layer.PenColor.SystemColor : Color.Gray;
                        if (c.ToArgb() == Doc.Palette.Background.ToArgb()) c = Color.Gray;
                        using (Pen p = new Pen(c))
                            g.DrawRectangle(p, ToPicture(b));
                    }
                }
            }
            DrawRect();
        }

        /// <summary>
        /// The view moved: only the view rectangle is drawn again.
        /// </summary>
        public void UpdateAerialView()
        {
            DrawRect();
        }

        /// <summary>
        /// Shows the overview with the rectangle of the current view.
        /// </summary>
        public void DrawRect()
        {
            if (!IsShown || m_Overview == null || Doc == null) return;
            Bitmap pic = new Bitmap(m_Overview);
            if (m_Area != null)
                using (Graphics g = Graphics.FromImage(pic))
                using (Pen p = new Pen(Color.Red, 2))
                    g.DrawRectangle(p, ToPicture(ViewBox()));
            Image old = m_DocCtrl.pbAerialView.Image;
            m_DocCtrl.pbAerialView.Image = pic;
            if (old != null) old.Dispose();
        }

        /// <summary>
        /// Zooms to the slider value (zoom), or to the slider's current value when zoom is -1: 100
        /// shows the whole drawing, 200 half of it, 50 twice its size. The view centre stays.
        /// </summary>
        public void UpdateDrawing(int zoom)
        {
            if (m_SettingSlider || Doc == null) return;
            if (zoom == -1) zoom = Convert.ToInt32(m_DocCtrl.beiZoomAndPan.EditValue ?? 100);
            if (zoom <= 0) return;
            double fit = FitViewSize();
            if (fit <= 0) return;
            Doc.ViewSize = fit * 100.0 / zoom;
            Doc.Redraw(true);
            DrawRect();
        }

        /// <summary>
        /// Keeps the panel in the lower right corner of the drawing and draws it for its size.
        /// </summary>
        public void Resize()
        {
            Control pc = m_DocCtrl.pcAerialView;
            Control fc = m_DocCtrl.vdFrmdCtrl;
            pc.Location = new Point(Math.Max(fc.Left, fc.Right - pc.Width - Margin), Math.Max(fc.Top, fc.Bottom - pc.Height - Margin));
            UpdatePictureBox(false);
        }

        void SetSlider(int zoom)
        {
            try
            {
                m_SettingSlider = true;
                m_DocCtrl.beiZoomAndPan.EditValue = zoom;
            }
            finally { m_SettingSlider = false; }
        }

        void pbAerialView_MouseDown(object sender, MouseEventArgs e)
        {
            if (m_Area == null || Doc == null || e.Button != MouseButtons.Left) return;
            Doc.ViewCenter = ToWorld(e.Location);
            Doc.Redraw(true);
            DrawRect();
        }

        void pbAerialView_Disposed(object sender, EventArgs e)
        {
            if (m_Overview != null) m_Overview.Dispose();
            m_Overview = null;
        }

        /// <summary>
        /// View height that shows the whole drawing in the drawing control.
        /// </summary>
        double FitViewSize()
        {
            Box ext = Doc.ActiveLayOut.Entities.GetBoundingBox(true, false);
            if (ext.IsEmpty) return 0;
            return Math.Max(ext.Height, ext.Width / ViewAspect());
        }

        double ViewAspect()
        {
            Size s = m_DocCtrl.vdFrmdCtrl.BaseControl.ClientSize;
            return (s.Width > 0 && s.Height > 0) ? (double)s.Width / s.Height : 1.0;
        }

        Box ViewBox()
        {
            gPoint c = Doc.ViewCenter;
            double hh = Doc.ViewSize / 2, hw = hh * ViewAspect();
            Box b = new Box();
            b.AddPoint(new gPoint(c.x - hw, c.y - hh, 0));
            b.AddPoint(new gPoint(c.x + hw, c.y + hh, 0));
            return b;
        }

        /// <summary>
        /// The picture shows ext, centred, with the same scale on both axes.
        /// </summary>
        void SetArea(Box ext, int w, int h)
        {
            double ew = Math.Max(ext.Width, 1e-9), eh = Math.Max(ext.Height, 1e-9);
            m_UnitsPerPixel = Math.Max(ew / Math.Max(1, w - 2 * Margin), eh / Math.Max(1, h - 2 * Margin));
            gPoint mid = ext.MidPoint;
            m_Area = new Box();
            m_Area.AddPoint(new gPoint(mid.x - w / 2.0 * m_UnitsPerPixel, mid.y - h / 2.0 * m_UnitsPerPixel, 0));
            m_Area.AddPoint(new gPoint(mid.x + w / 2.0 * m_UnitsPerPixel, mid.y + h / 2.0 * m_UnitsPerPixel, 0));
        }

        Rectangle ToPicture(Box b)
        {
            int x1 = (int)Math.Round((b.Min.x - m_Area.Min.x) / m_UnitsPerPixel);
            int x2 = (int)Math.Round((b.Max.x - m_Area.Min.x) / m_UnitsPerPixel);
            int y1 = (int)Math.Round((m_Area.Max.y - b.Max.y) / m_UnitsPerPixel);
            int y2 = (int)Math.Round((m_Area.Max.y - b.Min.y) / m_UnitsPerPixel);
            return new Rectangle(x1, y1, Math.Max(1, x2 - x1), Math.Max(1, y2 - y1));
        }

        gPoint ToWorld(Point p)
        {
            return new gPoint(m_Area.Min.x + p.X * m_UnitsPerPixel, m_Area.Max.y - p.Y * m_UnitsPerPixel, Doc.ViewCenter.z);
        }
    }
}
