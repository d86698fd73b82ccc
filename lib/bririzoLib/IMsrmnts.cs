using System;
using System.Collections.Generic;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using bririzoDrawings;
using bririzoMsrmntsBase;

namespace bririzoLib
{
    /// <summary>
    /// A measurement of a sheet (the figures of its layer).
    /// </summary>
    public interface IMsrmntBase
    {
        Guid MSRMNTGID { get; }

        /// <summary>A new measurement from a copy of this one's layer.</summary>
        IMsrmntBase Duplicate(MsrmntDuplicateInfo info);
        void Save(MsrmntSaveParams prms);
        void Delete(bool saveDoc, IAction action);

        /// <summary>Builds the 3D objects of the measurement on layer; outlines to delete once
        /// every measurement is built go to polysToHide.</summary>
        void Prepare3dObjects(vdLayer layer, List<vdPolyline> polysToHide);
    }

    /// <summary>
    /// A sheet control with measurements.
    /// </summary>
    public interface IDocMsrmnts2dCtrl
    {
        string SheetGID { get; }
        vdDocument vdDoc { get; }
        void SetAllMeasurementsVisibility(bool hideAll);
        void MsrmntVisibilityNotification(string msrmntId = null, bool set2Visible = true);
    }

    /// <summary>
    /// A module that works on sheets with measurements: its current sheet control.
    /// </summary>
    public interface IProjectModuleMsrmnts2dUI
    {
        IDocMsrmnts2dCtrl CurDocCtrl { get; }
    }
}
