// Stand-in for the DevExpress WinForms suite (not the maker's code): DevExpress.XtraEditors controls
// written from the calls in this program. Each editor is a thin subclass of the matching WinForms
// control; its Properties object holds the editor settings.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public enum SplitFixedPanel { None, Panel1, Panel2 }

    public enum SplitPanelVisibility { Both, Panel1, Panel2 }

    public enum ImageLocation { Default, MiddleCenter }

    public static partial class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // Shows the standard WinForms message box, unlike DevExpress, which shows its own
            // skinned dialog.
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }

    public partial class SimpleButton : Button
    {
    }

    public partial class LabelControl : Label
    {
    }

    public partial class PanelControl : Panel, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public partial class TextEdit : TextBox
    {
        public TextEdit()
        {
            Properties.PropertiesChanged += (s, e) => base.ReadOnly = Properties.ReadOnly;
        }

        public RepositoryItemTextEdit Properties { get; } = new RepositoryItemTextEdit();
        public BarManager MenuManager { get; set; }

        /// <summary>
        /// The value is kept as text, so reading it back gives a string, and null gives "";
        /// DevExpress keeps the assigned object itself.
        /// </summary>
        public object EditValue
        {
            get { return Text; }
            set { Text = value == null ? "" : value.ToString(); }
        }
    }

    public partial class CheckEdit : CheckBox
    {
        public CheckEdit()
        {
            Properties.PropertiesChanged += (s, e) => Text = Properties.Caption;
        }

        public RepositoryItemCheckEdit Properties { get; } = new RepositoryItemCheckEdit();
    }

    public partial class SpinEdit : NumericUpDown
    {
        public SpinEdit()
        {
            // The spin editor has no range unless one is set.
            Minimum = int.MinValue;
            Maximum = int.MaxValue;
        }

        public RepositoryItemSpinEdit Properties { get; } = new RepositoryItemSpinEdit();
        public BarManager MenuManager { get; set; }

        public object EditValue
        {
            get { return Value; }
            set { Value = value == null ? 0m : Convert.ToDecimal(value); }
        }
    }

    public partial class TrackBarControl : TrackBar
    {
        public TrackBarControl()
        {
            ApplyProperties();
            Properties.PropertiesChanged += (s, e) => ApplyProperties();
        }

        void ApplyProperties()
        {
            base.Minimum = Properties.Minimum;
            base.Maximum = Properties.Maximum;
        }

        public RepositoryItemTrackBar Properties { get; } = new RepositoryItemTrackBar();
        public BarManager MenuManager { get; set; }

        // Values outside the range are brought to its nearest end.
        public new int Value
        {
            get { return base.Value; }
            set { base.Value = Math.Max(Properties.Minimum, Math.Min(Properties.Maximum, value)); }
        }

        // A null edit value leaves the position as it is.
        public object EditValue
        {
            get { return Value; }
            set { if (value != null) Value = Convert.ToInt32(value); }
        }
    }

    // A panel of SplitContainerControl.
    public partial class SplitGroupPanel : Panel, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    // Two panels with a splitter between them: side by side when Horizontal, else one above the
    // other; Panel1 keeps SplitterPosition pixels; PanelVisibility shows one panel filling all.
    public partial class SplitContainerControl : Panel, ISupportInitialize
    {
        readonly Splitter m_Splitter = new Splitter();
        bool m_Horizontal = true;
        int m_SplitterPosition = 100;
        SplitPanelVisibility m_PanelVisibility = SplitPanelVisibility.Both;

        public SplitContainerControl()
        {
            Controls.Add(Panel2);
            Controls.Add(m_Splitter);
            Controls.Add(Panel1);
            m_Splitter.SplitterMoved += (s, e) =>
                m_SplitterPosition = m_Horizontal ? Panel1.Width : Panel1.Height;
            ArrangePanels();
        }

        public SplitGroupPanel Panel1 { get; } = new SplitGroupPanel();
        public SplitGroupPanel Panel2 { get; } = new SplitGroupPanel();
        /// <summary>
        /// Ignored in this stub, where Panel1 always keeps its size when the control is resized; in
        /// DevExpress the named panel keeps its size, and None resizes both panels in proportion.
        /// </summary>
        public SplitFixedPanel FixedPanel { get; set; }

        public bool Horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; ArrangePanels(); }
        }

        public int SplitterPosition
        {
            get { return m_SplitterPosition; }
            set { m_SplitterPosition = value; ArrangePanels(); }
        }

        public SplitPanelVisibility PanelVisibility
        {
            get { return m_PanelVisibility; }
            set { m_PanelVisibility = value; ArrangePanels(); }
        }

        void ArrangePanels()
        {
            SuspendLayout();
            bool both = m_PanelVisibility == SplitPanelVisibility.Both;
            Panel1.Visible = m_PanelVisibility != SplitPanelVisibility.Panel2;
            Panel2.Visible = m_PanelVisibility != SplitPanelVisibility.Panel1;
            m_Splitter.Visible = both;
            if (!both)
                Panel1.Dock = DockStyle.Fill;
            else
            {
                Panel1.Dock = m_Horizontal ? DockStyle.Left : DockStyle.Top;
                m_Splitter.Dock = Panel1.Dock;
                if (m_Horizontal) Panel1.Width = m_SplitterPosition;
                else Panel1.Height = m_SplitterPosition;
            }
            Panel2.Dock = DockStyle.Fill;
            ResumeLayout(true);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    // A button that opens its drop-down menu under itself when clicked.
    public partial class DropDownButton : Button
    {
        public PopupMenu DropDownControl { get; set; }
        public BarManager MenuManager { get; set; }

        /// <summary>
        /// In this stub any click opens the menu; in DevExpress the arrow part opens it, and the
        /// main part does so only when ActAsDropDown is set.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (DropDownControl != null) DropDownControl.ShowPopup(PointToScreen(new Point(0, Height)));
        }

        public void HideDropDown()
        {
            if (DropDownControl != null) DropDownControl.HidePopup();
        }
    }
}
