namespace bririzoDrawings
{
    /// <summary>
    /// What a comparison needs: the other drawing (file, page), how to compare it and how to
    /// place it over the sheet (origin, rotation, scale).
    /// </summary>
    public interface IDrawingsComparisonParams
    {
        string DrawingPath { get; set; }
        int PageNo { get; set; }
        bool CompareImages { get; set; }
        int ImageFixedHeight { get; set; }
        int ImageComparisonSensitivity { get; set; }
        int VectorComparisonSensitivity { get; set; }
        double OriginX { get; set; }
        double OriginY { get; set; }
        double Rotation { get; set; }
        double ScaleX { get; set; }
        double ScaleY { get; set; }
        string VisibleLayers { get; set; }
        IDrawingProperties DrawingProps { get; set; }
    }
}
