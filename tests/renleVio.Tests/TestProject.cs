using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using bririzoLib;
using bririzoMediatorLib;
using ILVSLib;
using ILVSLib.Notifications;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace renleVio.Tests
{
    /// <summary>
    /// A copy of the sample project (data/sample, copied to Data/) in a folder of its own, opened
    /// as Program opens it, with a listener that keeps every message sent on the bus.
    /// </summary>
    sealed class TestProject : IDisposable, INotificationClient
    {
        public readonly string FileName;
        public ProjectMainFrm MainFrm { get; private set; }
        public readonly List<INotificationMessage> Messages = new List<INotificationMessage>();

        /// <summary>
        /// With start the project starts through Program.Start (all sheets open, a dialog on the way
        /// cancelled); otherwise only the main window is shown. prepare may change the project file's data first.
        /// </summary>
        public TestProject(bool start = false, Action<System.Data.DataSet> prepare = null)
        {
            string folder = Path.Combine(Path.GetTempPath(), "renleVio.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string f in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data")))
                File.Copy(f, Path.Combine(folder, Path.GetFileName(f)));
            FileName = Path.Combine(folder, "Sample.prj.xml");
            if (prepare != null)
            {
                var ds = new System.Data.DataSet();
                ds.ReadXml(FileName, System.Data.XmlReadMode.ReadSchema);
                prepare(ds);
                ds.WriteXml(FileName, System.Data.XmlWriteMode.WriteSchema);
            }
            NotificationsManager.AddNotificationClient(this);
            if (start)
                Answer(DialogResult.Cancel, () => MainFrm = Program.Start(FileName));
            else
            {
                MainFrm = new ProjectMainFrm(new ProjectDomain(FileName));
                MainFrm.Show();
            }
        }

        public ProjectDomain Proj { get { return (ProjectDomain)MainFrm.Proj; } }

        public static string SheetGID(System.Data.DataSet ds, string title)
        {
            return ds.Tables["Sheets"].Select(string.Format("SheetTitle = '{0}'", title))[0]["SheetGID"].ToString();
        }

        public string SheetGID(string title) { return SheetGID(Proj.ProjData, title); }

        public OpeningSheetResult Open(string title, DrawingOperationMode dom = DrawingOperationMode.D_UNDEFINED)
        {
            return MsrmntsBaseUIIntfc.OpenSheet(Proj, SheetGID(title), false, dom);
        }

        public DocCtrl Doc(string title)
        {
            return MainFrm.DocsContainer.FormInTabPage(MainFrm.DocsContainer.FormIsOpen(SheetGID(title))) as DocCtrl;
        }

        public void Send(SheetNotificationMessageCode code, object sheetSpec = null)
        {
            NotificationsManager.SendNotification(new SheetNotificationMessage(code, Proj.ProjGID, sheetSpec));
        }

        public System.Data.DataRow[] Locks(string title)
        {
            return Proj.ProjData.Tables["SheetLocks"].Select(string.Format("SheetGID = '{0}'", SheetGID(title)));
        }

        public IEnumerable<T> Sent<T>() { return Messages.OfType<T>(); }

        /// <summary>
        /// Runs action and closes each modal dialog it opens with result, after fill (if any) has
        /// set its editors; the dialogs' captions.
        /// </summary>
        public static List<string> Answer(DialogResult result, Action action, Action<Form> fill = null)
        {
            var captions = new List<string>();
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    if (f.Modal)
                    {
                        captions.Add(f.Text);
                        if (fill != null) fill(f);
                        f.DialogResult = result;
                    }
            };
            timer.Start();
            try { action(); }
            finally { timer.Dispose(); }
            return captions;
        }

        public Guid NtfctnClientId { get { return Guid.Empty; } }
        public Guid NtfctnGroupId { get { return Guid.Empty; } }
        public NotificationClientClass NtfctnClass { get { return NotificationClientClass.All; } }
        public bool HandleNotification(INotificationMessage message)
        {
            Messages.Add(message);
            return true;
        }

        public void Dispose()
        {
            NotificationsManager.RemoveNotificationClient(this);
            MainFrm.Close();
            MainFrm.Dispose();
            Directory.Delete(Path.GetDirectoryName(FileName), true);
        }
    }
}
