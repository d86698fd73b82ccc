// Stand-in for the VectorDraw CAD engine (not the maker's code): the render object of a layout and
// the window-message helpers, written from the calls the program makes. The stand-in draws nothing:
// the render keeps its state (pen stack, drawing pass, screen mode) and the view's pixel size.
using System;
using System.Collections.Generic;
using System.Drawing;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdPrimaries;

namespace VectorDraw.Render
{
    public partial class vdRenderGlobalProperties
    {
        public int CurveResolution { get; set; } = 200;
        public Color RubberBandColor { get; set; } = Color.White;
        public Color GripColor { get; set; } = Color.Blue;
        /// <summary>Grip size in pixels.</summary>
        public int GripSize { get; set; } = 10;
        /// <summary>A new window selection adds to the current one.</summary>
        public bool PickAdd { get; set; } = true;
    }

    public partial class vdRender
    {
        readonly vdLayout m_Layout;
        readonly Stack<Color> m_Pens = new Stack<Color>();
        bool m_ScreenMode;

        internal vdRender(vdLayout layout) { m_Layout = layout; }

        /// <summary>The control that shows the layout (null when none).</summary>
        public System.Windows.Forms.Control control { get { return m_Layout.Document.m_Control; } }

        public vdRenderGlobalProperties GlobalProperties { get { return m_Layout.Document.GlobalRenderProperties; } }

        /// <summary>Drawing units per pixel of the view (a 1000 pixel high view without a control).</summary>
        public double PixelSize
        {
            get
            {
                var c = control;
                int h = c != null && c.ClientSize.Height > 0 ? c.ClientSize.Height : 1000;
                return m_Layout.Document.ViewSize / h;
            }
        }

        /// <summary>World to view transform: the stand-in keeps view coordinates in world units.</summary>
        public Matrix CurrentMatrix { get { return new Matrix(); } }

        public bool Started { get; private set; }
        public void StartDraw(bool clear) { Started = true; }
        public void EndDraw() { Started = false; }

        /// <summary>Sets the screen mode and returns the previous one.</summary>
        public bool SetScreenMode(bool on)
        {
            bool old = m_ScreenMode;
            m_ScreenMode = on;
            return old;
        }

        public void PushPenstyle(Color color, double lineWeight, object lineType) { m_Pens.Push(color); }
        public void PopPenstyle() { if (m_Pens.Count > 0) m_Pens.Pop(); }
    }
}

namespace VectorDraw.WinMessages
{
    public partial class MessageManager
    {
        public partial struct MSG
        {
            public IntPtr hwnd;
            public int message;
            public IntPtr wParam;
            public IntPtr lParam;
            public int time;
            public Point pt;
        }

        public enum BreakMessageMethod { None = 0, Dpi = 1 }

        /// <summary>True when no user input waits. The stand-in draws at once, so a drawing pass is never
        /// interrupted: it has no queue of its own to look at and answers true.</summary>
        public static bool IsMessageQueEmpty(IntPtr hwnd, BreakMessageMethod method) { return true; }
    }
}
