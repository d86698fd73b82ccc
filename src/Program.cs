using System;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using bririzoLib;

namespace renleVio
{
    public static class Program
    {
        /// <summary>
        /// Loads the project file, shows the main window and opens the project's sheets in tabs.
        /// </summary>
        public static ProjectMainFrm Start(string projectFile)
        {
            // A refusal thrown in a handler (ilLIB.MessageException) is shown, and the program goes on.
            Application.ThreadException -= ShowException;
            Application.ThreadException += ShowException;
            ProjectDomain proj = new ProjectDomain(projectFile);
            ProjectMainFrm mainFrm = new ProjectMainFrm(proj);
            mainFrm.Show();
            foreach (DataRow row in proj.Sheets.Select())
                MsrmntsBaseUIIntfc.OpenSheet(proj, row["SheetGID"].ToString(), false, DrawingOperationMode.D_UNDEFINED);
            return mainFrm;
        }

        static void ShowException(object sender, ThreadExceptionEventArgs e)
        {
            ILVSLib.ilLIB.HandleExceptions(e.Exception, true, true);
        }

        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (args.Length == 0)
            {
                MessageBox.Show("Usage: renleVio <project file> [DEVMODE]", "renleVio");
                return;
            }
            Application.Run(Start(args[0]));
        }
    }
}
