using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using bririzoMediatorLib;
using DevExpress.XtraBars;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using Xunit;

namespace renleVio.Tests
{
    public class J27DrawingsAuxTests
    {
        DrawingsAuxFrm m_Frm;
        Exception m_Error;

        /// <summary>
        /// Opens the window by the mediator action and runs the steps one per timer tick while it
        /// (and the picks in it) wait; a step that answers false runs again on the next tick.
        /// </summary>
        void Run(TestProject t, params Func<bool>[] steps)
        {
            int next = 0;
            var timer = new Timer { Interval = 60 };
            timer.Tick += (s, e) =>
            {
                if (next >= steps.Length) return;
                int k = next++;
                try
                {
                    if (!steps[k]()) next = k;
                }
                catch (Exception ex)
                {
                    m_Error = m_Error ?? ex;
                    next = steps.Length;
                    if (m_Frm != null) { m_Frm.Recording = false; if (Doc != null) Doc.SendCommandActionString("Esc"); }
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray()) f.DialogResult = DialogResult.Cancel;
                }
            };
            timer.Start();
            try { t.Proj.MdtrExec(ProjMdtrActions.DrngNodesFormSHow, null, false); }
            finally { timer.Dispose(); }
            if (m_Error != null) throw new Exception("step failed", m_Error);
        }

        /// <summary>
        /// Answers the open drawing picker with result.
        /// </summary>
        Func<bool> Picker(DialogResult result)
        {
            return () =>
            {
                Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Modal && x.Name == "DrawingsFrm");
                if (f == null) return false;
                m_Frm = (DrawingsAuxFrm)f.Owner;
                f.DialogResult = result;
                return true;
            };
        }

        static Func<bool> Do(Action a) { return () => { a(); return true; }; }

        BarButtonItem Item(string name)
        {
            return (BarButtonItem)typeof(DrawingsAuxFrm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_Frm);
        }

        vdDocument Doc
        {
            get
            {
                var tabs = (DevExpress.XtraTab.XtraTabControl)m_Frm.Controls.Find("xtDrawings", true)[0];
                return tabs.SelectedTabPage == null ? null : ((vdControls.vdFramedControl)tabs.SelectedTabPage.Controls.Find("vdfcDoc", true)[0]).BaseControl.ActiveDocument;
            }
        }

        vdPolyline[] Traces { get { return Doc.Layers.FindName("MsrmntsLayer").GetReferenceObjects().OfType<vdPolyline>().Where(p => !p.Deleted).ToArray(); } }

        Func<bool> Input(params string[] lines)
        {
            return Do(() => { foreach (string l in lines) Doc.SendCommandActionString(l); });
        }

        /// <summary>
        /// Runs a when the running trace shows its nth prompt (the start point is the first).
        /// </summary>
        Func<bool> AtPrompt(int n, Action a)
        {
            return Do(() =>
            {
                vdDocument doc = Doc;
                int seen = 0;
                vdDocument.PromptEventHandler h = null;
                h = (object s, ref string p) => { if (p != "" && ++seen == n) { doc.OnPrompt -= h; a(); } };
                doc.OnPrompt += h;
            });
        }

        /// <summary>
        /// Presses key on the control as the message loop passes it on (the form sees it first).
        /// </summary>
        static bool Press(Control c, Keys key)
        {
            Message m = Message.Create(c.Handle, 0x100, (IntPtr)key, IntPtr.Zero);
            return (bool)typeof(Control).GetMethod("ProcessKeyMessage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { m });
        }

        Func<bool> Click(string name) { return Do(() => Item(name).PerformClick()); }

        [Fact]
        public void J27TracesALineAndAHatchedAreaAndClearsThem()
        {
            using (var t = new TestProject(start: true))
            {
                vdPolyline[] traces = null;
                Run(t, Picker(DialogResult.OK),
                    Input("0,0", "10,0", ""), Click("bbiLinear"),
                    AtPrompt(3, () => { Console.WriteLine("R " + Press(m_Frm.ActiveControl, Keys.F10) + Item("bbiDrawingArc").Down); Doc.SendCommandActionString("10,0"); Doc.SendCommandActionString("10,10"); Doc.SendCommandActionString(""); }),
                    Input("0,0", "5,5"), Click("bbiArea"), Do(() => traces = Traces), Click("bbiDeleteX__ClearAll"),
                    Do(() => Assert.Empty(Traces)), Click("bbiExit"));
                Assert.Equal("", string.Join(" / ", traces.Select(p => p.ToString())).Substring(20));
                Assert.Equal(2, traces.Length);
                Assert.Null(traces[0].HatchColor);
                Assert.Equal(2, traces[0].VertexList.Count);
                Assert.Equal(VectorDraw.Professional.Constants.VdConstPlineFlag.PlFlagCLOSE, traces[1].Flag);
                Assert.Equal(3, traces[1].VertexList.Count);
                Assert.Equal(System.Drawing.Color.Red.ToArgb(), traces[1].HatchColor.SystemColor.ToArgb());
                Assert.Null(Doc.PolylineHatchColor);
            }
        }
    }
}
