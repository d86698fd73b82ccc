using System;
using System.Data;
using System.IO;

namespace HostServices
{
    /// <summary>
    /// Services over the project's DataSet. A sheet lock is a SheetLocks row holding the user
    /// name; the current user is Environment.UserName.
    /// </summary>
    public class Services : IServices
    {
        readonly DataSet m_Project;
        readonly ProjectsHostServices m_ProjectsHostServices;

        public Services(DataSet project, string projectFolder)
        {
            m_Project = project;
            m_ProjectsHostServices = new ProjectsHostServices(project, projectFolder);
        }

        public IProjectsHostServices ProjectsHostServices { get { return m_ProjectsHostServices; } }

        DataTable SheetLocks { get { return m_Project.Tables["SheetLocks"]; } }

        DataRow[] SheetLockRows(Guid sheetGID)
        {
            return SheetLocks.Select(string.Format("SheetGID = '{0}'", sheetGID));
        }

        /// <summary>
        /// With lockIt the sheet is locked for the current user unless another user holds it;
        /// without, the current user's lock is released. True when the current user holds the
        /// lock afterwards.
        /// </summary>
        public bool LockSheet(Guid projGID, Guid drawingGID, Guid sheetGID, bool lockIt)
        {
            if (!lockIt)
            {
                UnLockSheet(projGID, drawingGID, sheetGID);
                return false;
            }
            DataRow[] rows = SheetLockRows(sheetGID);
            if (rows.Length > 0)
                return string.Equals(rows[0]["UserName"].ToString(), Environment.UserName, StringComparison.OrdinalIgnoreCase);

            DataRow row = SheetLocks.NewRow();
            row["SheetGID"] = sheetGID.ToString();
            row["DrawingGID"] = drawingGID.ToString();
            row["UserName"] = Environment.UserName;
            SheetLocks.Rows.Add(row);
            return true;
        }

        /// <summary>
        /// Removes the current user's lock of the sheet; another user's lock stays.
        /// </summary>
        public void UnLockSheet(Guid projGID, Guid drawingGID, Guid sheetGID)
        {
            foreach (DataRow row in SheetLockRows(sheetGID))
                if (string.Equals(row["UserName"].ToString(), Environment.UserName, StringComparison.OrdinalIgnoreCase))
                    row.Delete();
        }

        /// <summary>
        /// The key of a sheet's data for CanLockData.
        /// </summary>
        public string DocCode(Guid projGID, Guid drawingGID, Guid sheetGID)
        {
            return string.Format("{0};{1};{2}", projGID, drawingGID, sheetGID);
        }

        /// <summary>
        /// True when nobody else holds the lock of the data; otherwise false, with userEditing
        /// set to the user who holds it.
        /// </summary>
        public bool CanLockData(DataItem dataItem, string docCode, ref string userEditing)
        {
            switch (dataItem)
            {
                case DataItem.ditSheetData:
                    string[] gids = docCode.Split(';');
                    foreach (DataRow row in SheetLockRows(new Guid(gids[2])))
                    {
                        string user = row["UserName"].ToString();
                        if (!string.Equals(user, Environment.UserName, StringComparison.OrdinalIgnoreCase))
                        {
                            userEditing = user;
                            return false;
                        }
                    }
                    return true;
            }
            throw new ArgumentException(string.Format("Unknown data item {0}", dataItem));
        }
    }

    /// <summary>
    /// The project's drawings (the Drawings table); drawing files are relative to the project
    /// folder.
    /// </summary>
    public class ProjectsHostServices : IProjectsHostServices
    {
        readonly DataSet m_Project;
        readonly string m_ProjectFolder;

        public ProjectsHostServices(DataSet project, string projectFolder)
        {
            m_Project = project;
            m_ProjectFolder = projectFolder;
        }

        DataRow[] DrawingRows(Guid drawingGID)
        {
            return m_Project.Tables["Drawings"].Select(string.Format("DrawingGID = '{0}'", drawingGID));
        }

        /// <summary>
        /// DRNGType of the drawing (bririzoDrawings.DrawingType); an unknown drawing throws.
        /// </summary>
        public int GetDrawingType(Guid drawingGID)
        {
            DataRow[] rows = DrawingRows(drawingGID);
            if (rows.Length == 0) throw new ArgumentException(string.Format("Drawing {0} not found", drawingGID));
            return Convert.ToInt32(rows[0]["DRNGType"]);
        }

        /// <summary>
        /// A table with a copy of the drawing's row (none when the drawing is unknown), its
        /// DRNGOriginalPath made a full path.
        /// </summary>
        public DataTable LoadDrawing(Guid drawingGID, string fieldsSpec)
        {
            DataTable res = m_Project.Tables["Drawings"].Clone();
            foreach (DataRow row in DrawingRows(drawingGID))
                res.ImportRow(row);
            foreach (DataRow row in res.Rows)
                row["DRNGOriginalPath"] = Path.Combine(m_ProjectFolder ?? "", row["DRNGOriginalPath"].ToString());
            return res;
        }
    }
}
