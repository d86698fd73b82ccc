using System;
using System.Collections.Generic;
using System.Data;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using bririzoDrawings;
using bririzoLib;
using ILVSLib;
using ILVSLib.Notifications;

namespace bririzoMsrmntsBase
{
    /// <summary>
    /// A measurement of a sheet: the figures of its layer (the layer's MSRMNTGID names it) and its
    /// row in the project's Measurements table (MSRMNTGID, SheetGID, MSRMNTTitle, MSRMNTType). The
    /// title is the layer's name.
    /// </summary>
    public class MsrmntBase : IMsrmntBase
    {
        public const string TableName = "Measurements";

        protected readonly IProjectDomainExt m_Proj;
        protected readonly Guid m_OperationId;

        /// <summary>
        /// The figures the last Delete removed, for Restore.
        /// </summary>
        List<vdFigure> m_DeletedFigures = null;

        protected MsrmntBase(IProjectDomainExt proj, Guid operationId, vdLayer layer, Guid msrmntGID, Guid sheetGID, int msrmntType)
        {
            m_Proj = proj;
            m_OperationId = operationId;
            Layer = layer;
            MSRMNTGID = msrmntGID;
            SheetGID = sheetGID;
            MsrmntType = msrmntType;
        }

        public Guid MSRMNTGID { get; protected set; }
        public Guid SheetGID { get; protected set; }
        public int MsrmntType { get; protected set; }
        public vdLayer Layer { get; protected set; }

        static DataTable Measurements(IProjectDomainExt proj)
        {
            DataTable t = proj.ProjData.Tables[TableName];
            if (t == null) throw new InvalidOperationException(string.Format("The project has no {0} table", TableName));
            return t;
        }

        static DataRow MsrmntRow(IProjectDomainExt proj, Guid msrmntGID)
        {
            foreach (DataRow row in Measurements(proj).Rows)
            {
                Guid g;
                if (row.RowState != DataRowState.Deleted && Guid.TryParse(row["MSRMNTGID"].ToString(), out g) && g == msrmntGID)
                    return row;
            }
            return null;
        }

        /// <summary>
        /// The measurement of a measurement layer (its MSRMNTGID must be in the project).
        /// </summary>
        public static IMsrmntBase GetMeasurement(IProjectDomainExt proj, vdLayer layer, Guid operationId)
        {
            Guid msrmntGID = Guid.Empty;
            if (!layer.IsMeasurementLayer() || !Guid.TryParse(layer.MeasurementGID(), out msrmntGID))
                ilLIB.ThrowExceptionSNH(string.Format("Layer '{0}' is not a measurement layer", layer.Name));
            DataRow row = MsrmntRow(proj, msrmntGID);
            if (row == null)
                ilLIB.ThrowExceptionSNH(string.Format("Measurement {0} not found", msrmntGID));
            return new MsrmntBase(proj, operationId, layer, msrmntGID, new Guid(row["SheetGID"].ToString()),
                ilLIB.ToInt(row["MSRMNTType"].ToString(), 0));
        }

        /// <summary>
        /// A new measurement of the same type on info.NewLayer (a copy of this one's layer), in the
        /// sheet info.ParentId; it gets its id and its project row when saved.
        /// </summary>
        public virtual IMsrmntBase Duplicate(MsrmntDuplicateInfo info)
        {
            return new MsrmntBase(m_Proj, m_OperationId, info.NewLayer, Guid.NewGuid(), info.ParentId, MsrmntType);
        }

        /// <summary>
        /// Writes the measurement's id on its layer and its row in the project; the action, if
        /// any, is recorded with it.
        /// </summary>
        public virtual void Save(MsrmntSaveParams prms)
        {
            Layer.SetXProp(vdLayerExt.MsrmntGIDProp, MSRMNTGID.ToString());
            WriteRow();
            if (prms.SaveMeasurementDoc) SaveDoc();
            if (prms.Action != null) prms.Action.Actions.Add(prms.Action, this, false);
            if (prms.NotifyAfterSave) NotifyChanged();
        }

        /// <summary>
        /// Deletes the layer with its figures and the project row; the action, if any, is recorded
        /// with it. With saveDoc the sheet document is saved.
        /// </summary>
        public virtual void Delete(bool saveDoc, IAction action)
        {
            Layer = CurLayer();
            vdDocument doc = Layer.Document;
            m_DeletedFigures = new List<vdFigure>(Layer.GetReferenceObjects());
            // The active layer cannot go: layer 0 takes its place.
            if (doc.ActiveLayer == Layer) doc.SetActiveLayer(vdDocumentExt.Layer0(doc));
            Layer.Delete();

            DataRow row = MsrmntRow(m_Proj, MSRMNTGID);
            if (row != null && !SheetIsReadOnly) row.Delete();

            if (action != null) action.Actions.Add(action, this, false);
            if (saveDoc) SaveDoc();
            NotifyChanged();
        }

        /// <summary>
        /// Undoes Delete: the layer and its figures are back in the document (also when the
        /// document has purged them), the row in the project, and the document is saved.
        /// </summary>
        public virtual void Restore()
        {
            // A reload may have brought the layer back with its figures.
            vdLayer layer = CurLayer();
            if (layer != Layer) m_DeletedFigures = null;
            Layer = layer;
            vdDocument doc = Layer.Document;
            if (!Contains(doc.Layers, Layer)) doc.Layers.AddItem(Layer);
            Layer.Deleted = false;
            if (m_DeletedFigures != null)
            {
                // Measurement figures are model figures.
                var model = new List<vdFigure>(doc.Model.Entities);
                foreach (vdFigure fig in m_DeletedFigures)
                {
                    if (!model.Contains(fig)) doc.Model.Entities.AddItem(fig);
                    fig.Deleted = false;
                }
                m_DeletedFigures = null;
            }
            WriteRow();
            SaveDoc();
            NotifyChanged();
        }

        /// <summary>
        /// Builds the 3D objects of the measurement (measurement kinds give their own): copies of
        /// the layer's figures go on the layer FacesLayer_ + the layer's name, a closed polyline as
        /// a face there, and the polyline itself goes into polysToHide. The project holds no
        /// height, so the base extrudes nothing.
        /// </summary>
        public virtual void Prepare3dObjects(vdLayer layer, List<vdPolyline> polysToHide)
        {
            vdDocument doc = layer.Document;
            vdLayer faces = doc.Layers.FindName("FacesLayer_" + layer.Name);
            if (faces == null)
            {
                faces = doc.Layers.Add("FacesLayer_" + layer.Name);
                faces.PenColor = new vdColor(layer.PenColor.SystemColor);
            }
            foreach (vdFigure fig in layer.GetReferenceObjects())
            {
                vdFigure copy = fig.Clone();
                copy.Layer = faces;
                doc.Model.Entities.AddItem(copy);
                vdPolyline pl = fig as vdPolyline;
                if (pl != null && pl.Flag == VdConstPlineFlag.PlFlagCLOSE) polysToHide.Add(pl);
            }
        }

        static bool Contains(IEnumerable<vdLayer> layers, vdLayer layer)
        {
            foreach (vdLayer lr in layers)
                if (lr == layer) return true;
            return false;
        }

        /// <summary>
        /// A read-only sheet (another user holds its lock) keeps its project rows, as its document.
        /// </summary>
        bool SheetIsReadOnly
        {
            get { return Layer.Document.FileProperties.FilePermissions == vdFileProperties.FilePermissionsEnum.ReadOnly; }
        }

        void WriteRow()
        {
            if (SheetIsReadOnly) return;
            DataRow row = MsrmntRow(m_Proj, MSRMNTGID);
            if (row == null)
            {
                DataTable t = Measurements(m_Proj);
                row = t.NewRow();
                row["MSRMNTGID"] = MSRMNTGID.ToString();
                t.Rows.Add(row);
            }
            row["SheetGID"] = SheetGID.ToString();
            row["MSRMNTTitle"] = Layer.Name;
            row["MSRMNTType"] = MsrmntType;
        }

        /// <summary>
        /// The document's layer with the measurement's MSRMNTGID (a reload of the sheet replaces
        /// the layers), or the layer it was made from when the document has none.
        /// </summary>
        vdLayer CurLayer()
        {
            return vdDocumentExt.GetMeasurementLayer(Layer.Document, MSRMNTGID.ToString()) ?? Layer;
        }

        /// <summary>
        /// Saves the sheet document through the sheet control that shows it (DocCtrl.SaveDoc leaves
        /// read-only sheets alone); a document no control shows is written directly.
        /// </summary>
        void SaveDoc()
        {
            toXtraTab docs = m_Proj.ProjUI.DocsContainer;
            foreach (DevExpress.XtraTab.XtraTabPage page in docs.TabPages)
            {
                IDocCtrl docCtrl = docs.FormInTabPage(page) as IDocCtrl;
                if (docCtrl != null && docCtrl.vdDoc == Layer.Document)
                {
                    docCtrl.SaveDoc();
                    return;
                }
            }
            m_Proj.ProjectDrawingsManagement.DocToDB(SheetGID, Layer.Document, null);
        }

        /// <summary>
        /// Tells the project view that the sheet's measurements changed.
        /// </summary>
        void NotifyChanged()
        {
            NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.RefreshMeasurement, m_Proj.ProjGID, Layer.Document));
        }
    }
}
