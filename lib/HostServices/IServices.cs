using System;
using System.Data;

namespace HostServices
{
    /// <summary>
    /// Kinds of data that are locked while a user edits them.
    /// </summary>
    public enum DataItem
    {
        ditSheetData
    }

    /// <summary>
    /// The project-side services a project offers to its modules.
    /// </summary>
    public interface IServices
    {
        IProjectsHostServices ProjectsHostServices { get; }

        bool LockSheet(Guid projGID, Guid drawingGID, Guid sheetGID, bool lockIt);
        void UnLockSheet(Guid projGID, Guid drawingGID, Guid sheetGID);
        bool CanLockData(DataItem dataItem, string docCode, ref string userEditing);
        string DocCode(Guid projGID, Guid drawingGID, Guid sheetGID);
    }

    /// <summary>
    /// Access to the project's drawings.
    /// </summary>
    public interface IProjectsHostServices
    {
        int GetDrawingType(Guid drawingGID);
        DataTable LoadDrawing(Guid drawingGID, string fieldsSpec);
    }
}
