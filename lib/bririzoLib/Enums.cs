using System;

namespace bririzoLib
{
    /// <summary>
    /// Operation mode of a sheet (Sheets.DRNGOperationMode). Flags, so several modes can be asked
    /// for at once (com | x2d).
    /// </summary>
    [Flags]
    public enum DrawingOperationMode
    {
        D_UNDEFINED = 0,
        com = 1,
        x2d = 2
    }

    /// <summary>
    /// Kind of a drawing file by its extension.
    /// </summary>
    public enum DrawingFilesTypes
    {
        flVector,
        flImage,
        flPDF
    }

    /// <summary>
    /// What the drawings tree is opened for.
    /// </summary>
    public enum DrawingsTreeMode
    {
        Select
    }

    /// <summary>
    /// Layers with a fixed role in a sheet; the layer name is the member name.
    /// </summary>
    public enum SpecialLayers
    {
        Alignment,
        Average,
        Edge,
        Markup,
        Measure,
        Mesh,
        Recorded,
        Section,
        TempAxis,
        OriginAxes,
        ScaleDimensions
    }
}
