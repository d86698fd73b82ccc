using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdObjects;
using ILVSLib;

namespace bririzoDrawings
{
    /// <summary>
    /// The object snaps dialog: one check box per snap.
    /// </summary>
    public class OSnapsFrm : ilFormDialog
    {
        readonly List<KeyValuePair<CheckBox, OsnapMode>> m_Boxes = new List<KeyValuePair<CheckBox, OsnapMode>>();

        public OSnapsFrm(Guid operationId, OsnapMode mode)
            : base(operationId)
        {
            Name = "OSnapsFrm";
            Text = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("OSnaps");
            int y = 12;
            foreach (OsnapMode m in Enum.GetValues(typeof(OsnapMode)))
            {
                // Only the single snaps get a box.
                if (m == OsnapMode.None || m == OsnapMode.DISABLE) continue;
                CheckBox cb = new CheckBox() { Name = "ce" + m, Text = m.ToString(), Checked = (mode & m) == m, Location = new Point(16, y), AutoSize = true };
                Controls.Add(cb);
                m_Boxes.Add(new KeyValuePair<CheckBox, OsnapMode>(cb, m));
                y += 24;
            }
            ClientSize = new Size(260, y + 8 + pcDialog.Height);
        }

        /// <summary>
        /// The snaps checked.
        /// </summary>
        public OsnapMode Mode
        {
            get
            {
                OsnapMode res = OsnapMode.None;
                foreach (var b in m_Boxes)
                    if (b.Key.Checked) res |= b.Value;
                return res;
            }
        }

        /// <summary>
        /// Edits the document's snaps; while snaps are switched off the parked mode (curOsnapMode)
        /// is edited and they stay off. True when the dialog ended with OK; curOsnapMode then holds
        /// the new mode.
        /// </summary>
        public static bool SetOsnapMode(Guid operationId, vdDocument doc, ref OsnapMode curOsnapMode)
        {
            bool isOff = doc.osnapMode == OsnapMode.DISABLE;
            using (OSnapsFrm f = new OSnapsFrm(operationId, isOff ? curOsnapMode : doc.osnapMode))
            {
                if (f.ShowDialog() != DialogResult.OK) return false;
                curOsnapMode = f.Mode;
                if (!isOff) doc.osnapMode = f.Mode;
                return true;
            }
        }
    }
}
