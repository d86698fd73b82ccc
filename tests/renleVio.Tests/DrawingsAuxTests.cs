/*
 * Tests the auxiliary drawings window (DrawingsAuxFrm), which the mediator action opens modally,
 * so the call does not return until the window closes. Run therefore schedules the test steps on
 * WinForms timers, whose ticks keep firing inside the modal loops of the window and of its pickers
 * and message boxes. Steps are Func<bool> values built by Picker, Input, Click, AtPrompt and
 * MessageBox. Picker stores the window in m_Frm, which Item, Doc, Traces and RightClick read
 * afterwards, so a picker step must come first. A failing step is kept in m_Error and ends the run
 * by cancelling recording and modal forms. Run rethrows it once the window has closed.
 */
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
    public class DrawingsAuxTests
    {
        /// <summary>
        /// Null until a Picker step finds the picker, whose owner is this window.
        /// </summary>
        DrawingsAuxFrm m_Frm;
        /// <summary>
        /// Only the first failure is kept. Later ones may be side effects of the cancelling that
        /// follows it.
        /// </summary>
        Exception m_Error;

        /// <summary>
        /// Opens the window by the mediator action and runs the steps one per timer tick while it
        /// (and the picks and dialogs in it) wait; a step that answers false runs again on the next
        /// tick. Each tick starts a new timer first, as a timer does not tick inside its own tick.
        /// </summary>
        void Run(TestProject t, params Func<bool>[] steps)
        {
            // Index of the next step. A step that answers false sets it back to itself.
            int next = 0;
            // Always the newest timer, so the finally after the blocking call disposes the one
            // still pending.
            Timer timer = null;
            Action start = null;
            start = () =>
            {
                // own keeps this tick's timer, so it disposes itself even after timer has moved on
                // to the next one.
                var own = timer = new Timer { Interval = 60 };
                own.Tick += (s, e) =>
                {
                    own.Dispose();
                    // Past the last step no new timer is started, and the chain stops.
                    if (next >= steps.Length) return;
                    int k = next++;
                    // The next timer starts before the step runs. A step that blocks in a modal
                    // dialog (such as a refused exit showing a message box) still lets later steps
                    // run and close it.
                    start();
                    try
                    {
                        // Retry: with next back at k, the timer just started runs the same step
                        // after another 60 ms. For example, Picker waits this way until the picker
                        // dialog is open.
                        if (!steps[k]()) next = k;
                    }
                    catch (Exception ex)
                    {
                        m_Error = m_Error ?? ex;
                        next = steps.Length;
                        // Leaves any running trace, so the window's modal loop can end.
                        if (m_Frm != null) { m_Frm.Recording = false; if (Doc != null) Doc.SendCommandActionString("Esc"); }
                        // Copied with ToArray, because closing a form changes OpenForms while it
                        // is iterated.
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray()) f.DialogResult = DialogResult.Cancel;
                    }
                };
                own.Start();
            };
            start();
            // Blocks here while the timer steps drive the window.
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
                // The picker is found as a modal form named "DrawingsFrm". Until it appears, the
                // step answers false and is retried.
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
            // Bar items are private fields of the form, so they are read by name through
            // reflection.
            return (BarButtonItem)typeof(DrawingsAuxFrm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_Frm);
        }

        vdDocument Doc
        {
            get
            {
                var tabs = (DevExpress.XtraTab.XtraTabControl)m_Frm.Controls.Find("xtDrawings", true)[0];
                // The document of the selected tab page, or null when no drawing tab is open.
                return tabs.SelectedTabPage == null ? null : ((vdControls.vdFramedControl)tabs.SelectedTabPage.Controls.Find("vdfcDoc", true)[0]).BaseControl.ActiveDocument;
            }
        }

        /// <summary>
        /// Non-deleted polylines referencing the measurement layer, which is where finished traces
        /// end up.
        /// </summary>
        vdPolyline[] Traces { get { return Doc.Layers.FindName("MsrmntsLayer").GetReferenceObjects().OfType<vdPolyline>().Where(p => !p.Deleted).ToArray(); } }

        Func<bool> Input(params string[] lines)
        {
            // All lines are sent in one tick, in order. As the tests use them, an empty line
            // follows the last point.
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
                // Counts only non-empty prompts and detaches at the nth, so a runs once. The step
                // itself returns at once, and a runs later, when steps after it start the trace
                // and the prompt fires.
                h = (object s, ref string p) => { if (p != "" && ++seen == n) { doc.OnPrompt -= h; a(); } };
                doc.OnPrompt += h;
            });
        }

        /// <summary>
        /// Presses key on the control as the message loop passes it on (the form sees it first).
        /// </summary>
        static bool Press(Control c, Keys key)
        {
            // 0x100 is WM_KEYDOWN. ProcessKeyMessage returns whether the control or a parent took
            // the key.
            Message m = Message.Create(c.Handle, 0x100, (IntPtr)key, IntPtr.Zero);
            return (bool)typeof(Control).GetMethod("ProcessKeyMessage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { m });
        }

        Func<bool> Click(string name) { return Do(() => Item(name).PerformClick()); }

        /// <summary>
        /// Closes the open message box (OK) and keeps its caption.
        /// </summary>
        Func<bool> MessageBox(System.Collections.Generic.List<string> texts)
        {
            return () =>
            {
                // Any modal form other than the window itself. Until one is open, the step is
                // retried.
                Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Modal && x != m_Frm);
                if (f == null) return false;
                texts.Add(f.Text);
                f.DialogResult = DialogResult.OK;
                return true;
            };
        }

        Control DrawingCtrl { get { return m_Frm.Controls.Find("vdfcDoc", true)[0]; } }

        /// <summary>
        /// Right-clicks the drawing and keeps which of terminate, undo and arc the menu enables.
        /// </summary>
        string RightClick()
        {
            // Calls the protected OnMouseUp with a right click at 5,5 to raise the context menu,
            // then hides the menu again so no popup is left open.
            typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(DrawingCtrl, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0) });
            m_Frm.ppRightClick.HidePopup();
            // One entry per menu item, in menu order: the name when enabled, "-" when not, e.g.
            // "bbiTerminateJob,bbiUndo,-".
            return string.Join(",", m_Frm.ppRightClick.ItemLinks.Select(l => l.Item.Enabled ? l.Item.Name : "-"));
        }

        [Fact]
        public void J27TracesALineAndAHatchedAreaAndClearsThem()
        {
            using (var t = new TestProject(start: true))
            {
                vdPolyline[] traces = null;
                // The "U" after 5,5 undoes that point, so the area trace keeps 0,0 ; 10,0 ; 10,10,
                // as asserted below. The traces are captured before ClearAll.
                Run(t, Picker(DialogResult.OK),
                    Input("0,0", "10,0", ""), Click("bbiLinear"),
                    Input("0,0", "5,5", "U", "10,0", "10,10", ""), Click("bbiArea"),
                    Do(() => traces = Traces), Click("bbiDeleteX__ClearAll"),
                    Do(() => Assert.Empty(Traces)), Click("bbiExit"));
                Assert.Equal(2, traces.Length);
                Assert.Equal("vdPolyline 0,0,0 ; 10,0,0", traces[0].ToString());
                Assert.Null(traces[0].HatchColor);
                // The area trace is closed and hatched red, while the line trace has no hatch
                // color.
                Assert.Equal("vdPolyline (closed) 0,0,0 ; 10,0,0 ; 10,10,0", traces[1].ToString());
                Assert.Equal(System.Drawing.Color.Red.ToArgb(), traces[1].HatchColor.SystemColor.ToArgb());
                Assert.Null(Doc.PolylineHatchColor);
                Assert.False(m_Frm.Visible);
            }
        }

        [Fact]
        public void ExitSaveAndClosingAreRefusedWhileRecording()
        {
            using (var t = new TestProject(start: true))
            {
                var texts = new System.Collections.Generic.List<string>();
                // At the second prompt a trace is running. Each refused attempt is expected to
                // open a message box that blocks this handler until one of the four MessageBox
                // steps closes it. After that the trace is finished with 10,0.
                Run(t, Picker(DialogResult.OK),
                    AtPrompt(2, () =>
                    {
                        Item("bbiExit").PerformClick();
                        Item("bbiSave__AndClose").PerformClick();
                        m_Frm.Close();
                        var tabs = (DevExpress.XtraTab.XtraTabControl)m_Frm.Controls.Find("xtDrawings", true)[0];
                        Assert.False(m_Frm.ClosePage(tabs.SelectedTabPage));
                        // Refusing the close leaves DialogResult unset, so the window stays open.
                        Assert.Equal(DialogResult.None, m_Frm.DialogResult);
                        Doc.SendCommandActionString("10,0");
                        Doc.SendCommandActionString("");
                    }),
                    Input("0,0"), Click("bbiLinear"), MessageBox(texts), MessageBox(texts), MessageBox(texts), MessageBox(texts),
                    Click("bbiSave__AndClose"));
                // One caption per refused attempt: exit, save and close, form close and page
                // close.
                Assert.Equal(4, texts.Count);
                Assert.Single(Traces);
                // Once recording has ended, save and close is accepted and sets DialogResult OK.
                Assert.Equal(DialogResult.OK, m_Frm.DialogResult);
            }
        }

        [Fact]
        public void APickedDrawingOpensOnceAndACancelledPickerNone()
        {
            using (var t = new TestProject(start: true))
            {
                var tabs = new System.Collections.Generic.List<int>();
                Func<bool> count = Do(() => tabs.Add(m_Frm.Controls.Find("vdfcDoc", true).Length));
                Run(t, Picker(DialogResult.Cancel), count,
                    Click("bbiOpenDocument"), Picker(DialogResult.OK), count,
                    Click("bbiOpenDocument"), Picker(DialogResult.OK), count, Click("bbiExit"));
                // 0 after the cancelled picker, 1 after the first pick, still 1 after picking
                // again.
                Assert.Equal(new[] { 0, 1, 1 }, tabs);
            }
        }

        [Fact]
        public void ThePopupOffersArcAtTheNextPointF10DrawsArcsAndTerminateDropsTheTrace()
        {
            using (var t = new TestProject(start: true))
            {
                var menus = new System.Collections.Generic.List<string>();
                vdPolyline[] traces = null;
                Run(t, Picker(DialogResult.OK),
                    Do(() => menus.Add(RightClick())),
                    AtPrompt(1, () => menus.Add(RightClick())),
                    AtPrompt(2, () =>
                    {
                        menus.Add(RightClick());
                        Assert.True(Press(DrawingCtrl, Keys.F10));
                        Doc.SendCommandActionString("10,10");
                        Doc.SendCommandActionString("");
                    }),
                    Input("0,0"), Click("bbiLinear"),
                    AtPrompt(2, () => m_Frm.ppRightClick.ItemLinks[0].Item.PerformClick()),
                    Input("0,0"), Click("bbiArea"), Do(() => traces = Traces), Click("bbiExit"));
                // Before any trace every item is disabled. At the first prompt terminate and undo
                // are enabled. Arc is enabled only from the second prompt on, once a segment has a
                // start point.
                Assert.Equal(new[] { "-,-,-", "bbiTerminateJob,bbiUndo,-", "bbiTerminateJob,bbiUndo,bbiDrawingArc" }, menus);
                // F10 made the segment to 10,10 an arc, so its first vertex carries a non-zero
                // bulge. Terminating the second trace left only this one.
                Assert.NotEqual(0, Assert.Single(traces).VertexList[0].Bulge);
                Assert.False(m_Frm.Recording);

                // The keys of a sheet are not the stand-in's: its arc item is not clicked.
                Control sheet = t.Doc("Walls").Controls.Find("vdfcDoc", true)[0];
                // The sheet control does not take F10, and its own arc item stays up.
                Assert.False(Press(sheet, Keys.F10));
                Assert.False(t.Doc("Walls").bbiDrawingArc.Down);
            }
        }
    }
}
