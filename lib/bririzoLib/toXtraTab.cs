using System;
using System.Windows.Forms;
using DevExpress.XtraTab;

namespace bririzoLib
{
    /// <summary>
    /// The documents container: a tab control whose pages each hold one document control. A page
    /// is found by the code of its control (DrngBaseUserControl.FrmCode).
    /// </summary>
    public class toXtraTab : XtraTabControl
    {
        /// <summary>
        /// The page whose control has the code (case-insensitive), or null.
        /// </summary>
        public XtraTabPage FormIsOpen(string code)
        {
            foreach (XtraTabPage page in TabPages)
            {
                DrngBaseUserControl ctrl = FormInTabPage(page) as DrngBaseUserControl;
                if (ctrl != null && string.Equals(ctrl.FrmCode, code, StringComparison.OrdinalIgnoreCase)) return page;
            }
            return null;
        }

        /// <summary>
        /// The control the page holds, or null.
        /// </summary>
        public ContainerControl FormInTabPage(XtraTabPage page)
        {
            if (page == null) return null;
            foreach (Control c in page.Controls)
                if (c is ContainerControl) return (ContainerControl)c;
            return null;
        }

        /// <summary>
        /// A new page holding ctrl (docked to fill it) and titled caption (the control's text when
        /// empty); the page is selected.
        /// </summary>
        public XtraTabPage AddUserControl(UserControl ctrl, string caption)
        {
            XtraTabPage page = new XtraTabPage();
            page.Text = string.IsNullOrEmpty(caption) ? ctrl.Text : caption;
            ctrl.Dock = DockStyle.Fill;
            page.Controls.Add(ctrl);
            TabPages.Add(page);
            SelectedTabPage = page;
            return page;
        }

        /// <summary>
        /// Selects the page of the control with the code.
        /// </summary>
        public void ShowPage(string code)
        {
            XtraTabPage page = FormIsOpen(code);
            if (page != null) SelectedTabPage = page;
        }

        /// <summary>
        /// Removes the page and disposes its control.
        /// </summary>
        public void CloseForm(XtraTabPage page)
        {
            if (page == null) return;
            ContainerControl ctrl = FormInTabPage(page);
            if (ctrl != null) page.Controls.Remove(ctrl);
            TabPages.Remove(page);
            if (ctrl != null) ctrl.Dispose();
            page.Dispose();
        }
    }
}
