/*
 * Shows a modal list of the project's drawings and reports which one the user picked.
 * PerformAction builds the inner dialog from the project's "Drawings" table, shows it, and copies
 * the selected id into DrawingId only when the dialog ends with OK and an item is selected.
 * DrawingItem pairs each row's id with the title shown in the list.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ILVSLib;
using bririzoLib;

namespace bririzoDrawings
{
    /// <summary>
    /// Shows the project's drawings for the user to pick one (the one mode there is,
    /// DrawingsTreeMode.Select).
    /// </summary>
    public class EditDrawingsTreeAction
    {
        readonly Guid m_OperationId;
        readonly IProjectDomainExt m_Proj;

        public EditDrawingsTreeAction(Guid operationId, IProjectDomainExt proj, DrawingsTreeMode mode)
        {
            m_OperationId = operationId;
            m_Proj = proj;
        }

        /// <summary>
        /// The drawing picked (Guid.Empty before or without a pick).
        /// </summary>
        public Guid DrawingId { get; private set; }

        /// <summary>
        /// True when the user picked a drawing.
        /// </summary>
        public bool PerformAction(IWin32Window owner)
        {
            using (DrawingsFrm f = new DrawingsFrm(m_OperationId, m_Proj.ProjData.Tables["Drawings"]))
            {
                // Both a cancel and an OK with no selection return false and leave DrawingId as it
                // was.
                if (f.ShowDialog(owner) != DialogResult.OK || f.DrawingId == Guid.Empty) return false;
                DrawingId = f.DrawingId;
                return true;
            }
        }

        /// <summary>
        /// The list of the drawings (by title); a double click picks.
        /// </summary>
        class DrawingsFrm : ilFormDialog
        {
            ListBox lbDrawings;

            public DrawingsFrm(Guid operationId, DataTable drawings)
                : base(operationId)
            {
                Name = "DrawingsFrm";
                Text = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("SelectDrawing");
                ClientSize = new Size(360, 320);
                lbDrawings = new ListBox() { Name = "lbDrawings", Dock = DockStyle.Fill, DisplayMember = "Title" };
                Controls.Add(lbDrawings);
                lbDrawings.BringToFront();
                // Rows marked deleted are skipped because reading their fields would throw. The
                // Guid constructor throws if a DrawingGID value is not in GUID form.
                foreach (DataRow row in drawings.Rows)
                    if (row.RowState != DataRowState.Deleted)
                        lbDrawings.Items.Add(new DrawingItem() { Id = new Guid(row["DrawingGID"].ToString()), Title = row["DRNGTitle"].ToString() });
                // Preselecting the first drawing lets OK take it without a click. With no rows
                // nothing is selected, so DrawingId reads Guid.Empty.
                if (lbDrawings.Items.Count > 0) lbDrawings.SelectedIndex = 0;
                // A double click on empty space with no selection does nothing. Setting
                // DialogResult closes the modal dialog and ends ShowDialog.
                lbDrawings.DoubleClick += (s, e) => { if (lbDrawings.SelectedItem != null) DialogResult = DialogResult.OK; };
            }

            public Guid DrawingId
            {
                get { return lbDrawings.SelectedItem is DrawingItem ? ((DrawingItem)lbDrawings.SelectedItem).Id : Guid.Empty; }
            }
        }

        class DrawingItem
        {
            public Guid Id { get; set; }
            public string Title { get; set; }
            public override string ToString() { return Title; }
        }
    }
}
