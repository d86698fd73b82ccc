using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;

namespace ILVSLib
{
    /// <summary>
    /// Base of the program's forms: the operation the form works for and the common tooltip
    /// controller.
    /// </summary>
    public class ilForm : Form
    {
        IContainer m_Components = null;
        Guid m_OperationId = Guid.Empty;
        protected ToolTipController ttcCommon;

        public ilForm()
        {
            m_Components = new Container();
            ttcCommon = new ToolTipController(m_Components);
        }

        public ilForm(Guid operationId)
            : this()
        {
            m_OperationId = operationId;
        }

        public virtual Guid OperationId { get { return m_OperationId; } }

        public virtual void ExportFormToXLS(string XLSFilename)
        {
            ilLIB.ExportFormControls(XLSFilename, this, null);
        }

        /// <summary>
        /// Shows the form, owned by owner.
        /// </summary>
        public virtual void FrmShow(Form owner)
        {
            Show(owner);
        }

        /// <summary>
        /// Prepares the bars: items without a hint get their caption (after hintPrefix) as hint, a
        /// popup menu without a manager joins the bar manager, and with darkMode the form takes
        /// dark colours (else it keeps its own).
        /// </summary>
        protected void PrepareControls(BarManager barManager, PopupMenu popupMenu = null, string hintPrefix = null, bool darkMode = false)
        {
            PrepareBars(this, barManager, popupMenu, hintPrefix, darkMode);
        }

        internal static void PrepareBars(Control ctrl, BarManager barManager, PopupMenu popupMenu, string hintPrefix, bool darkMode)
        {
            if (barManager != null)
                foreach (BarItem item in barManager.Items)
                    if (string.IsNullOrEmpty(item.Hint) && !string.IsNullOrEmpty(item.Caption))
                        item.Hint = (hintPrefix ?? "") + item.Caption;
            if (popupMenu != null && popupMenu.Manager == null) popupMenu.Manager = barManager;
            if (darkMode)
            {
                ctrl.BackColor = Color.FromArgb(45, 45, 48);
                ctrl.ForeColor = Color.Gainsboro;
            }
        }

        /// <summary>
        /// Fits the form into the working area of its screen, margin pixels inside its edges.
        /// </summary>
        protected void AdjustScreenSize(double margin = 20)
        {
            Rectangle wa = Screen.FromRectangle(Bounds).WorkingArea;
            wa.Inflate(-(int)margin, -(int)margin);
            Rectangle r = Bounds;
            r.Width = Math.Min(r.Width, wa.Width);
            r.Height = Math.Min(r.Height, wa.Height);
            r.X = Math.Max(wa.Left, Math.Min(r.X, wa.Right - r.Width));
            r.Y = Math.Max(wa.Top, Math.Min(r.Y, wa.Bottom - r.Height));
            Bounds = r;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_Components != null) m_Components.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// A dialog form: OK and Cancel on a panel at the bottom.
    /// </summary>
    public class ilFormDialog : ilForm
    {
        protected PanelControl pcDialog;
        protected SimpleButton btnOk;
        protected SimpleButton btnCancel;

        public ilFormDialog()
        {
            InitDialog();
        }

        public ilFormDialog(Guid operationId)
            : base(operationId)
        {
            InitDialog();
        }

        void InitDialog()
        {
            pcDialog = new PanelControl() { Name = "pcDialog", Dock = DockStyle.Bottom, Height = 40 };
            btnOk = new SimpleButton() { Name = "btnOk", Text = "OK", DialogResult = DialogResult.OK, Size = new Size(75, 23) };
            btnCancel = new SimpleButton() { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(75, 23) };
            btnOk.Anchor = btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnCancel.Location = new Point(pcDialog.Width - btnCancel.Width - 8, 8);
            btnOk.Location = new Point(btnCancel.Left - btnOk.Width - 8, 8);
            pcDialog.Controls.Add(btnOk);
            pcDialog.Controls.Add(btnCancel);
            Controls.Add(pcDialog);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
