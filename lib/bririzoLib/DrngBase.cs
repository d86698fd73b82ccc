using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using ILVSLib;
using ILVSLib.Notifications;
using vdControls;

namespace bririzoLib
{
    /// <summary>
    /// Base of the drawing controls (a document in a tab of the docs container): its operation,
    /// its code in the container, its read-only state, the common tooltip controller and the keys
    /// of its drawing (Delete goes to HandleDelete). A control that is a notification client is on
    /// the notification bus from when it is placed in a parent until it is disposed.
    /// </summary>
    public class DrngBaseUserControl : UserControl
    {
        IContainer m_Components = new Container();
        vdFramedControl m_KeysOf = null;
        protected ToolTipController ttcCommon;

        public DrngBaseUserControl()
        {
            ttcCommon = new ToolTipController(m_Components);
        }

        public virtual Guid OperationId { get { return Guid.Empty; } }

        /// <summary>
        /// The code that finds the control in the docs container (toXtraTab.FormIsOpen).
        /// </summary>
        public virtual string FrmCode { get { return Name; } }

        /// <summary>
        /// The document may only be viewed.
        /// </summary>
        public bool FrmIsReadOnly { get; set; }

        public virtual void ExportFormToXLS(string XLSFilename)
        {
            ilLIB.ExportFormControls(XLSFilename, this, null);
        }

        /// <summary>
        /// Prepares the bars: items without a hint get their caption (after hintPrefix) as hint, a
        /// popup menu without a manager joins the bar manager, and the control takes the dark or the
        /// normal colours.
        /// </summary>
        protected void PrepareControls(BarManager barManager, PopupMenu popupMenu, string hintPrefix, bool darkMode)
        {
            ilForm.PrepareBars(this, barManager, popupMenu, hintPrefix, darkMode);
        }

        /// <summary>
        /// Takes the keys of the framed control's drawing (once per framed control): the drawing
        /// gets the focus and Delete goes to HandleDelete.
        /// </summary>
        protected void InitVDControl(vdFramedControl vdfc)
        {
            if (m_KeysOf != vdfc)
            {
                if (m_KeysOf != null) m_KeysOf.BaseControl.vdKeyDown -= BaseControl_vdKeyDown;
                m_KeysOf = vdfc;
                vdfc.BaseControl.vdKeyDown += BaseControl_vdKeyDown;
            }
            if (vdfc.BaseControl.CanFocus) vdfc.BaseControl.Focus();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent != null && this is INotificationClient) NotificationsManager.AddNotificationClient((INotificationClient)this);
        }

        void BaseControl_vdKeyDown(KeyEventArgs e, ref bool cancel)
        {
            if (e.KeyCode == Keys.Delete && e.Modifiers == Keys.None && HandleDelete()) cancel = true;
        }

        /// <summary>
        /// Deletes what is selected in the drawing; true when the key is handled.
        /// </summary>
        protected virtual bool HandleDelete()
        {
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this is INotificationClient) NotificationsManager.RemoveNotificationClient((INotificationClient)this);
                if (m_KeysOf != null) m_KeysOf.BaseControl.vdKeyDown -= BaseControl_vdKeyDown;
                m_KeysOf = null;
                m_Components.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Base of the drawing forms: an ilForm whose drawing takes the keys (focus) once loaded.
    /// </summary>
    public class DrngBaseFrm : ilForm
    {
        public DrngBaseFrm() { }

        public DrngBaseFrm(Guid operationId)
            : base(operationId)
        {
        }

        /// <summary>
        /// The framed control's drawing gets the focus, so picks and keys go to it.
        /// </summary>
        protected void InitVDControl(vdFramedControl vdfc)
        {
            if (vdfc.BaseControl.CanFocus) vdfc.BaseControl.Focus();
        }
    }
}
