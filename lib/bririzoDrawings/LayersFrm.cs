using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using ILVSLib;
using ILVSLib.Notifications;
using bririzoLib;
using bririzoMediatorLib;

namespace bririzoDrawings
{
    /// <summary>
    /// The layers dialog: a layer is shown when checked. For a sheet (proj given) the layers the
    /// user hides are kept in its sheet flags, measurement visibility changes are announced, and
    /// the black and white box switches the sheet's mode.
    /// </summary>
    public class LayersFrm : ilFormDialog
    {
        readonly IProjectDomainExt m_Proj;
        readonly vdDocument m_Doc;
        readonly Guid m_SheetId;
        readonly SheetFlags m_SheetFlags;
        readonly bool m_IsBW;
        readonly List<vdLayer> m_Layers = new List<vdLayer>();

        CheckedListBox clbLayers;
        CheckBox ceBW;

        public LayersFrm(Guid operationId, IProjectDomainExt proj, vdDocument doc, Guid sheetId, SheetFlags sheetFlags, bool isBW = false, bool bwEnabled = false)
            : base(operationId)
        {
            m_Proj = proj;
            m_Doc = doc;
            m_SheetId = sheetId;
            m_SheetFlags = sheetFlags;
            m_IsBW = isBW;

            Name = "LayersFrm";
            Text = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("Layers");
            ClientSize = new Size(320, 400);
            clbLayers = new CheckedListBox() { Name = "clbLayers", Dock = DockStyle.Fill, CheckOnClick = true };
            ceBW = new CheckBox() { Name = "ceBW", Dock = DockStyle.Bottom, Text = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("BlackAndWhite"), Checked = isBW, Enabled = bwEnabled, Visible = proj != null };
            Controls.Add(clbLayers);
            Controls.Add(ceBW);
            clbLayers.BringToFront();

            foreach (vdLayer lr in doc.Layers)
            {
                if (lr.Deleted) continue;
                m_Layers.Add(lr);
                clbLayers.Items.Add(lr.Name, !lr.Frozen);
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (!e.Cancel && DialogResult == DialogResult.OK) Apply();
        }

        /// <summary>
        /// Freezes the unchecked layers and thaws the checked ones. The active layer cannot be
        /// frozen, so the empty layer becomes active first.
        /// </summary>
        void Apply()
        {
            for (int i = 0; i < m_Layers.Count; i++)
            {
                vdLayer lr = m_Layers[i];
                bool hide = !clbLayers.GetItemChecked(i);
                if (lr.Frozen == hide) continue;
                if (hide && lr == m_Doc.ActiveLayer) m_Doc.SetActiveLayer(m_Doc.EmptyLayer());
                lr.SetFrozen(hide, false, true);
                if (m_SheetFlags != null) m_SheetFlags.UpdateLayerVisibility(lr);
                if (m_Proj != null && lr.IsMeasurementLayer())
                    NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.MsrmntVisibilityChange, m_Proj.ProjGID,
                        string.Format("MSRMNTGID={0};IsVisible={1}", lr.MeasurementGID(), hide ? "0" : "1")));
            }
            if (m_Proj != null && ceBW.Enabled && ceBW.Checked != m_IsBW)
                NotificationsManager.SendNotification(new SheetNotificationMessage(SheetNotificationMessageCode.LoadDocBW, m_Proj.ProjGID,
                    new SheetSpecNtfMsg() { SheetId = m_SheetId, InBW = ceBW.Checked }));
        }
    }
}
