using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraBars;
using bririzoLib;
using ILStandardLIB;
using ILVSLib.Notifications;

namespace ILVSLib
{
    /// <summary>
    /// Base of the project's panels: a bar (bar1) and a popup menu (ppMain) on bmMain, the common
    /// tooltip controller, and a place on the notification bus (it registers when created for a
    /// project and leaves the bus when disposed).
    /// </summary>
    public partial class MainCtrl : UserControl, INotificationClient
    {
        IProjectUI m_ProjUI = null;
        // The control each prepared popup menu item acts on, and that control's layout when the
        // item was prepared (the default the item resets to).
        readonly Dictionary<BarItem, Control> m_DXItemCtrls = new Dictionary<BarItem, Control>();
        readonly Dictionary<Control, Dictionary<string, string>> m_DefaultLayouts = new Dictionary<Control, Dictionary<string, string>>();

        public MainCtrl()
        {
            InitializeComponent();
        }

        public MainCtrl(IProjectUI projUI)
            : this()
        {
            m_ProjUI = projUI;
            NotificationsManager.AddNotificationClient(this);
        }

        public IProjectUI ProjUI { get { return m_ProjUI; } }
        public IProjectDomainExt Proj { get { return m_ProjUI != null ? m_ProjUI.Proj : null; } }

        /// <summary>
        /// The layout name: controls whose Tag holds it keep their layout (ilLIB.SaveControlLayout).
        /// </summary>
        public string CtrlAuxName { get { return GetType().Name; } }

        /// <summary>
        /// Set once the panel's layout is initialized (InitializeLayout notification).
        /// </summary>
        public bool IsInitialized { get; protected set; }

        /// <summary>
        /// Version of the panel's column layout.
        /// </summary>
        protected virtual string LayoutVersion { get { return "1"; } }

        #region INotificationClient

        public Guid NtfctnClientId { get { return Guid.Empty; } }
        public Guid NtfctnGroupId { get { return Proj != null ? Proj.ProjGID : Guid.Empty; } }
        public NotificationClientClass NtfctnClass { get { return NotificationClientClass.ProjectView; } }

        public virtual bool HandleNotification(INotificationMessage message)
        {
            return true;
        }

        #endregion

        public virtual void ExportFormToXLS(string XLSFilename)
        {
            ilLIB.ExportFormControls(XLSFilename, this, bmMain);
        }

        /// <summary>
        /// Prepares the bars (bmMain and ppMain when none are given): items without a hint get
        /// their caption (after hintPrefix) as hint, a popup menu without a manager joins the bar
        /// manager, and with darkMode the panel takes dark colours.
        /// </summary>
        protected void PrepareControls(BarManager barManager, PopupMenu popupMenu, string hintPrefix, bool darkMode)
        {
            ilForm.PrepareBars(this, barManager ?? bmMain, popupMenu ?? ppMain, hintPrefix, darkMode);
        }

        /// <summary>
        /// Adds the item itemName (caption from the strings) to the popup menu, acting on ctrl.
        /// "ResetLayout" puts back the layout ctrl has now.
        /// </summary>
        protected void PrepareDXPopupMenuItem(Control ctrl, string itemName)
        {
            BarButtonItem item = new BarButtonItem(bmMain, ilStandardLIB.RsrcMngr.GetStrRsrc(itemName)) { Name = itemName };
            item.ItemClick += (s, e) => HandleDXItemOnClick(e.Item, e);
            ppMain.AddItem(item);
            m_DXItemCtrls[item] = ctrl;
            if (itemName == "ResetLayout") m_DefaultLayouts[ctrl] = ilLIB.GetLayout(ctrl, null);
        }

        /// <summary>
        /// Runs a prepared popup menu item on the control it acts on, then activates the panel.
        /// </summary>
        protected virtual void HandleDXItemOnClick(object sender, EventArgs args)
        {
            BarItem item = sender as BarItem;
            Control ctrl = GetClickedControl(sender);
            Dictionary<string, string> layout;
            if (item != null && item.Name == "ResetLayout" && ctrl != null && m_DefaultLayouts.TryGetValue(ctrl, out layout))
                ilLIB.SetLayout(ctrl, layout);
            ActivateCtrl();
        }

        /// <summary>
        /// The control a popup menu item (sender) acts on.
        /// </summary>
        protected virtual Control GetClickedControl(object sender)
        {
            Control ctrl;
            BarItem item = sender as BarItem;
            return item != null && m_DXItemCtrls.TryGetValue(item, out ctrl) ? ctrl : null;
        }

        /// <summary>
        /// Gives the focus to the panel's main control (derived panels name it).
        /// </summary>
        protected virtual void ActivateCtrl()
        {
            Select();
        }

        /// <summary>
        /// Brings the editors of the panel's lists up to date (derived panels that have some).
        /// </summary>
        protected virtual void UpdateRepositoryItems(bool refresh)
        {
        }
    }
}
