using System;
using System.Data;
using System.IO;
using bririzoLib;
using bririzoMediatorLib;
using bririzoMsrmntsBase;
using HostServices;
using ILVSLib;
using ILVSLib.Notifications;
using VectorDraw.Professional.vdPrimaries;

namespace renleVio
{
    /// <summary>
    /// An open project: the DataSet of its project file, its services, its UI and its mediator.
    /// </summary>
    public class ProjectDomain : IProjectDomainExt, INotificationClient
    {
        readonly string m_FileName;
        readonly MediatorBase m_Mediator = new MediatorBase();

        public ProjectDomain(string fileName)
        {
            m_FileName = Path.GetFullPath(fileName);
            ProjFolder = Path.GetDirectoryName(m_FileName);
            ProjData = new DataSet();
            ProjData.ReadXml(m_FileName, XmlReadMode.ReadSchema);
            ProjGID = new Guid(ProjData.Tables["Project"].Rows[0]["ProjGID"].ToString());
            OperationId = Guid.NewGuid();
            Services = new Services(ProjData, ProjFolder);
            ProjectDrawingsManagement = new ProjectDrawingsManagement(this);

            // The module's interface answers CREATE_DOC and OPEN_FORM; the project's own one the
            // factories and drawing actions.
            new MsrmntsBaseUIIntfc(m_Mediator, this);
            new ProjMdtrIntfc(m_Mediator, this);
            NotificationsManager.AddNotificationClient(this);
        }

        public Guid ProjGID { get; private set; }
        public Guid OperationId { get; private set; }
        public DataSet ProjData { get; private set; }
        public string ProjFolder { get; private set; }
        public DataTable Sheets { get { return ProjData.Tables["Sheets"]; } }
        public IServices Services { get; private set; }
        public ProjectDrawingsManagement ProjectDrawingsManagement { get; private set; }
        public IProjectUI ProjUI { get; set; }
        public IMainFrmOperations MainFrmOps { get; set; }

        public object MdtrExec(ProjMdtrActions actionId, object prms, bool showErrors)
        {
            return m_Mediator.Exec(actionId, prms);
        }

        /// <summary>
        /// Writes the project data back to the project file.
        /// </summary>
        public void Save()
        {
            ProjData.WriteXml(m_FileName, XmlWriteMode.WriteSchema);
        }

        public Guid NtfctnClientId { get { return ProjGID; } }
        public Guid NtfctnGroupId { get { return ProjGID; } }
        public NotificationClientClass NtfctnClass { get { return NotificationClientClass.All; } }

        /// <summary>
        /// SaveDrawing saves the open sheets (SaveDoc leaves read-only ones unwritten); Close takes
        /// the project off the bus.
        /// </summary>
        public bool HandleNotification(INotificationMessage message)
        {
            ProjectDomainNotificationMessage msg = message as ProjectDomainNotificationMessage;
            if (msg != null && msg.Code == ProjectDomainNotificationCode.SaveDrawing && ProjUI != null)
                foreach (DevExpress.XtraTab.XtraTabPage page in ProjUI.DocsContainer.TabPages)
                {
                    DocCtrl docCtrl = ProjUI.DocsContainer.FormInTabPage(page) as DocCtrl;
                    if (docCtrl != null) docCtrl.SaveDoc();
                }
            else if (msg != null && msg.Code == ProjectDomainNotificationCode.Close)
                NotificationsManager.RemoveNotificationClient(this);
            return true;
        }
    }

    /// <summary>
    /// The project's answers to the mediator actions the sheets send: the operation mode of a new
    /// DocCtrl and the measurement of a layer.
    /// </summary>
    public class ProjMdtrIntfc : MediatorIntfc
    {
        readonly IProjectDomainExt m_Proj;

        public ProjMdtrIntfc(MediatorBase mediatorBase, IProjectDomainExt proj)
            : base(mediatorBase)
        {
            m_Proj = proj;
        }

        public override object IntfcExec(ProjMdtrActions actionId, object prms)
        {
            switch (actionId)
            {
                case ProjMdtrActions.CommonMsrmtsFactoryGet:
                case ProjMdtrActions.X2dMsrmtsFactoryGet:
                    OperationModeBase operationMode = new MsrmntsOperationMode(prms as DocCtrl);
                    NotificationsManager.AddNotificationClient(operationMode);
                    return operationMode;
                case ProjMdtrActions.GetIMsrmntBase:
                    return MsrmntBase.GetMeasurement(m_Proj, prms as vdLayer, m_Proj.OperationId);
                case ProjMdtrActions.RotateDrawing:
                    // The main insert takes the angle; its scale stays.
                    var rotatePrms = (bririzoDrawings.RotateDrawingPrms)prms;
                    var drng = vdDocumentExt.MainDrawing(rotatePrms.sheetDoc);
                    if (drng != null) vdDocumentExt.AdjustDrawing(rotatePrms.sheetDoc, drng.Xscale, drng.Yscale, rotatePrms.angleInDegrees, null, null, false);
                    return true;
                case ProjMdtrActions.SetOverlay:
                    return DrawingsComparer.SetOverlay(m_Proj, prms as bririzoDrawings.SetOverlayPrms);
            }
            return null;
        }
    }
}
