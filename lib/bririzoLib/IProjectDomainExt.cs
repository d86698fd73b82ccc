using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using VectorDraw.Professional.vdObjects;
using bririzoMediatorLib;

namespace bririzoLib
{
    /// <summary>
    /// An open project as the modules see it: its data (the project DataSet and the folder of its
    /// file), its services, its UI and its mediator.
    /// </summary>
    public interface IProjectDomainExt
    {
        Guid ProjGID { get; }
        Guid OperationId { get; }

        /// <summary>The project's data: tables Project, Drawings, Sheets, SheetLocks,
        /// DrawingProperties, Measurements.</summary>
        DataSet ProjData { get; }
        /// <summary>Folder of the project file; drawing paths are relative to it.</summary>
        string ProjFolder { get; }
        /// <summary>The Sheets table of ProjData.</summary>
        DataTable Sheets { get; }

        HostServices.IServices Services { get; }
        ProjectDrawingsManagement ProjectDrawingsManagement { get; }
        IProjectUI ProjUI { get; }
        IMainFrmOperations MainFrmOps { get; }

        /// <summary>Runs a mediator action of the project and returns its answer (null when no
        /// interface answers).</summary>
        object MdtrExec(ProjMdtrActions actionId, object prms, bool showErrors);
    }

    /// <summary>
    /// The project's UI: the docs container with the open sheets and the active module.
    /// </summary>
    public interface IProjectUI
    {
        IProjectDomainExt Proj { get; }
        toXtraTab DocsContainer { get; }
        /// <summary>The module whose panel is active (tested against module interfaces).</summary>
        object ActiveModule { get; }
        /// <summary>The control of the selected docs container page, or null.</summary>
        Control ActiveDocumentCtrl { get; }
        /// <summary>Documents of the open sheets whose operation mode is in dom; with
        /// selectedOnly, only the sheet of the selected page.</summary>
        List<vdDocument> GetOpenSheets(DrawingOperationMode dom, bool selectedOnly);
    }

    /// <summary>
    /// The main window operations a module reaches: the main window and its project.
    /// </summary>
    public interface IMainFrmOperations
    {
        IMainFrm MainFrm { get; }
        IProjectDomainExt Proj { get; }
    }

    /// <summary>
    /// The main window (a Form).
    /// </summary>
    public interface IMainFrm
    {
    }
}
