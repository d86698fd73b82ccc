/*
 * Builds a small fixed message window and shows it: the constructor lays out a wrapping label with
 * an OK button below it, and ShowMessage shows it either as a blocking dialog or as a modeless
 * window, disposing it in both cases.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ILStandardLIB
{
    /// <summary>
    /// A message window with an OK button; its Name is the message code.
    /// </summary>
    public class ilStandardMessageFrm : Form
    {
        public ilStandardMessageFrm(string msgCode, string caption, string message)
        {
            Name = msgCode;
            Text = string.IsNullOrEmpty(caption) ? Application.ProductName : caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // MaximumSize of 480 by 0 wraps long text at 480 pixels and lets the label grow in
            // height without limit.
            Label lbl = new Label() { Text = message, AutoSize = true, MaximumSize = new Size(480, 0), Location = new Point(12, 12) };
            Button btnOk = new Button() { Text = "OK", DialogResult = DialogResult.OK, Name = "btnOk" };
            Controls.Add(lbl);
            // The button goes 12 pixels under the label, which starts at y 12: a 100-pixel label
            // puts it at y 124.
            btnOk.Location = new Point(12, lbl.PreferredSize.Height + 24);
            Controls.Add(btnOk);
            AcceptButton = btnOk;
            // Esc also closes the window through OK.
            CancelButton = btnOk;
            Padding = new Padding(0, 0, 12, 12);
        }

        /// <summary>
        /// Shows the message; with wait the call returns when the window is closed.
        /// </summary>
        public static void ShowMessage(string msgCode, string caption, string message, bool wait)
        {
            ilStandardMessageFrm frm = new ilStandardMessageFrm(msgCode, caption, message);
            // ShowDialog returns only when the window closes, and a window closed from ShowDialog
            // is not disposed, hence the using.
            if (wait)
                using (frm) frm.ShowDialog();
            else
            {
                // Show returns at once, so the window is disposed from its FormClosed event.
                frm.FormClosed += (s, e) => frm.Dispose();
                frm.Show();
            }
        }
    }
}
