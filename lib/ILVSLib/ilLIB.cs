using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using ILStandardLIB;

namespace ILVSLib
{
    /// <summary>
    /// An error meant for the user: HandleExceptions shows its text as a plain message.
    /// </summary>
    internal class ilMessageException : Exception
    {
        public ilMessageException(string message) : base(message) { }
    }

    public static class ilLIB
    {
        static bool? m_DevMode;

        /// <summary>
        /// Developer mode: the program was started with DEVMODE among its arguments (or it was
        /// set here).
        /// </summary>
        public static bool DevMode
        {
            get
            {
                if (m_DevMode == null)
                    m_DevMode = Environment.GetCommandLineArgs().Any(a => string.Equals(a, "DEVMODE", StringComparison.OrdinalIgnoreCase));
                return m_DevMode.Value;
            }
            set { m_DevMode = value; }
        }

        #region Exceptions and messages

        /// <summary>
        /// For states that should not happen.
        /// </summary>
        public static void ThrowExceptionSNH(string msg)
        {
            throw new Exception("Should not happen: " + msg);
        }

        /// <summary>
        /// Stops the current operation with a message for the user (see HandleExceptions).
        /// </summary>
        public static void MessageException(string msg)
        {
            throw new ilMessageException(msg);
        }

        public static void MessageExceptionRsrc(string rsrcKey)
        {
            MessageException(ilStandardLIB.RsrcMngr.GetStrRsrc(rsrcKey));
        }

        /// <summary>
        /// Shows the text of the key; a warning, or an information with warning false.
        /// </summary>
        public static void MsgBoxRsrc(string rsrcKey, bool warning = true)
        {
            XtraMessageBox.Show(ilStandardLIB.RsrcMngr.GetStrRsrc(rsrcKey), Application.ProductName, MessageBoxButtons.OK,
                warning ? MessageBoxIcon.Exclamation : MessageBoxIcon.Information);
        }

        /// <summary>
        /// Shows the exception (a message exception as a plain message, any other as an error
        /// with the messages of its inner exceptions) and with trace writes it to the trace.
        /// </summary>
        public static void HandleExceptions(Exception ex, bool showMessage, bool trace)
        {
            if (trace) Trace.TraceError(ex.ToString());
            if (!showMessage) return;
            if (ex is ilMessageException)
            {
                XtraMessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            string msg = ex.Message;
            for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
                msg += "\r\n" + inner.Message;
            XtraMessageBox.Show(msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #endregion

        #region Values

        public static bool IsEqual(string s1, string s2)
        {
            return string.Equals(s1, s2, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsZero(double d)
        {
            return Math.Abs(d) < 1e-9;
        }

        public static int ToInt(string s, int defaultValue)
        {
            int res;
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out res) ? res : defaultValue;
        }

        /// <summary>
        /// The value of token in a "Name=Value;Name2=Value2" text (names compare ignoring case);
        /// "" when the token is missing.
        /// </summary>
        public static string ReadToken(string token, string text, string separator)
        {
            if (string.IsNullOrEmpty(text)) return "";
            foreach (string part in text.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                if (eq >= 0 && IsEqual(part.Substring(0, eq).Trim(), token))
                    return part.Substring(eq + 1);
            }
            return "";
        }

        #endregion

        #region Controls

        public static bool InDesignMode(Control ctrl)
        {
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime) return true;
            for (Control c = ctrl; c != null; c = c.Parent)
                if (c.Site != null && c.Site.DesignMode) return true;
            return false;
        }

        /// <summary>
        /// Writes the data of the form's controls to a spreadsheet file: one sheet per
        /// tree list (the visible columns' captions, then one row per node, children after their
        /// parent) and one sheet of the editors' names and values. The bar manager's own controls
        /// are left out.
        /// </summary>
        public static void ExportFormControls(string xlsFilename, Control ctrl, BarManager barManager)
        {
            HSSFWorkbook wb = new HSSFWorkbook();
            List<KeyValuePair<string, object>> editors = new List<KeyValuePair<string, object>>();
            ExportControls(wb, ctrl, barManager, editors);
            ISheet sheet = wb.CreateSheet(XLSSheetName(wb, ctrl.Name));
            foreach (KeyValuePair<string, object> e in editors)
            {
                IRow row = sheet.CreateRow(sheet.PhysicalNumberOfRows);
                row.CreateCell(0).SetCellValue(e.Key);
                SetXLSCell(row.CreateCell(1), e.Value);
            }
            using (FileStream fs = File.Create(xlsFilename))
                wb.Write(fs);
        }

        // Tree lists get a sheet each, editors are gathered; other controls are searched inside.
        static void ExportControls(IWorkbook wb, Control parent, BarManager barManager, List<KeyValuePair<string, object>> editors)
        {
            foreach (Control c in parent.Controls)
            {
                if (barManager != null && c is BarDockControl && barManager.DockControls.Contains((BarDockControl)c))
                    continue;
                TreeList tl = c as TreeList;
                object value = EditorValue(c);
                if (tl != null)
                {
                    List<TreeListColumn> cols = tl.Columns.Where(col => col.Visible).OrderBy(col => col.VisibleIndex).ToList();
                    ISheet sheet = wb.CreateSheet(XLSSheetName(wb, tl.Name));
                    IRow header = sheet.CreateRow(0);
                    for (int i = 0; i < cols.Count; i++)
                        header.CreateCell(i).SetCellValue(cols[i].Caption);
                    ExportNodes(sheet, tl.Nodes, cols);
                }
                else if (value == null)
                    ExportControls(wb, c, barManager, editors);
                // Editors with no name are parts of other controls (a property grid's own).
                else if (!string.IsNullOrEmpty(c.Name))
                    editors.Add(new KeyValuePair<string, object>(c.Name, value));
            }
        }

        static void ExportNodes(ISheet sheet, TreeListNodes nodes, List<TreeListColumn> cols)
        {
            foreach (TreeListNode n in nodes)
            {
                IRow row = sheet.CreateRow(sheet.PhysicalNumberOfRows);
                for (int i = 0; i < cols.Count; i++)
                    SetXLSCell(row.CreateCell(i), n.GetValue(cols[i]));
                ExportNodes(sheet, n.Nodes, cols);
            }
        }

        // The value of an editor, or null when the control is not one.
        static object EditorValue(Control c)
        {
            CheckedListBox clb = c as CheckedListBox;
            if (clb != null) return string.Join("; ", clb.CheckedItems.Cast<object>().Select(i => clb.GetItemText(i)));
            if (c is CheckBox) return ((CheckBox)c).Checked;
            if (c is NumericUpDown) return ((NumericUpDown)c).Value;
            if (c is TrackBar) return ((TrackBar)c).Value;
            if (c is TextBoxBase || c is ListControl) return c.Text;
            return null;
        }

        // Booleans and numbers are written as such, anything else as its text.
        static void SetXLSCell(ICell cell, object value)
        {
            double d;
            if (value is bool)
                cell.SetCellValue((bool)value);
            else if (value != null && !(value is string) && double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                cell.SetCellValue(d);
            else
                cell.SetCellValue(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        // A valid sheet name not yet taken in the workbook.
        static string XLSSheetName(IWorkbook wb, string name)
        {
            name = string.IsNullOrEmpty(name) ? "Sheet" : name;
            string res = WorkbookUtil.CreateSafeSheetName(name);
            for (int i = 2; wb.GetSheet(res) != null; i++)
                res = WorkbookUtil.CreateSafeSheetName(name + " " + i);
            return res;
        }

        const string LayoutRoot = @"Software\renleVio\";

        /// <summary>
        /// Stores the layout of the control (see GetLayout) under the key, per control name.
        /// </summary>
        public static void SaveControlLayout(Control ctrl, string key, Control[] exclude)
        {
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(LayoutRoot + key + @"\" + ctrl.Name))
                foreach (KeyValuePair<string, string> v in GetLayout(ctrl, exclude))
                    rk.SetValue(v.Key, v.Value);
        }

        /// <summary>
        /// Puts back the layout stored by SaveControlLayout; nothing when none is stored.
        /// </summary>
        public static void RestoreControlLayout(Control ctrl, string key)
        {
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(LayoutRoot + key + @"\" + ctrl.Name))
            {
                if (rk == null) return;
                Dictionary<string, string> layout = new Dictionary<string, string>();
                foreach (string name in rk.GetValueNames())
                    layout[name] = Convert.ToString(rk.GetValue(name), CultureInfo.InvariantCulture);
                SetLayout(ctrl, layout);
            }
        }

        /// <summary>
        /// The layout of a control: a form's bounds and state, and for the controls inside it
        /// marked with a layout name in their Tag, splitter positions and tree list columns
        /// (width and visible index).
        /// </summary>
        internal static Dictionary<string, string> GetLayout(Control ctrl, Control[] exclude)
        {
            Dictionary<string, string> res = new Dictionary<string, string>();
            Form frm = ctrl as Form;
            if (frm != null)
            {
                res["Form.WindowState"] = frm.WindowState.ToString();
                Rectangle r = frm.WindowState == FormWindowState.Normal ? frm.Bounds : frm.RestoreBounds;
                res["Form.Bounds"] = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", r.X, r.Y, r.Width, r.Height);
            }
            foreach (Control c in LayoutControls(ctrl))
            {
                if (exclude != null && exclude.Contains(c)) continue;
                string name = c.Tag + "." + c.Name;
                if (c is SplitContainerControl)
                    res[name] = ((SplitContainerControl)c).SplitterPosition.ToString(CultureInfo.InvariantCulture);
                else if (c is SplitContainer)
                    res[name] = ((SplitContainer)c).SplitterDistance.ToString(CultureInfo.InvariantCulture);
                else if (c is TreeList)
                    foreach (TreeListColumn col in ((TreeList)c).Columns)
                        res[name + "." + col.Name] = string.Format(CultureInfo.InvariantCulture, "{0},{1}", col.Width, col.VisibleIndex);
            }
            return res;
        }

        internal static void SetLayout(Control ctrl, Dictionary<string, string> layout)
        {
            string v;
            Form frm = ctrl as Form;
            if (frm != null && layout.TryGetValue("Form.Bounds", out v))
            {
                int[] b = v.Split(',').Select(s => int.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                Rectangle r = new Rectangle(b[0], b[1], b[2], b[3]);
                // A place off every screen (another monitor set-up) is not taken.
                if (Screen.AllScreens.Any(s => s.WorkingArea.IntersectsWith(r)))
                {
                    frm.StartPosition = FormStartPosition.Manual;
                    frm.Bounds = r;
                }
                if (layout.TryGetValue("Form.WindowState", out v) && v == FormWindowState.Maximized.ToString())
                    frm.WindowState = FormWindowState.Maximized;
            }
            foreach (Control c in LayoutControls(ctrl))
            {
                string name = c.Tag + "." + c.Name;
                if (c is SplitContainerControl && layout.TryGetValue(name, out v))
                    ((SplitContainerControl)c).SplitterPosition = int.Parse(v, CultureInfo.InvariantCulture);
                else if (c is SplitContainer && layout.TryGetValue(name, out v))
                    ((SplitContainer)c).SplitterDistance = int.Parse(v, CultureInfo.InvariantCulture);
                else if (c is TreeList)
                    foreach (TreeListColumn col in ((TreeList)c).Columns)
                        if (layout.TryGetValue(name + "." + col.Name, out v))
                        {
                            string[] wi = v.Split(',');
                            col.Width = int.Parse(wi[0], CultureInfo.InvariantCulture);
                            col.VisibleIndex = int.Parse(wi[1], CultureInfo.InvariantCulture);
                        }
            }
        }

        // The control and the controls inside it whose Tag is a layout name.
        static IEnumerable<Control> LayoutControls(Control ctrl)
        {
            if (ctrl.Tag is string && (string)ctrl.Tag != "") yield return ctrl;
            foreach (Control c in ctrl.Controls)
                foreach (Control lc in LayoutControls(c))
                    yield return lc;
        }

        #endregion
    }

    /// <summary>
    /// The user's settings of the program.
    /// </summary>
    public class ilAppSettings
    {
        public static ilAppSettings AppSettings { get; } = new ilAppSettings();

        /// <summary>
        /// Sheets show the name and result of the measurement under the mouse.
        /// </summary>
        public bool ShowMeasurementHint { get; set; } = true;
    }
}
