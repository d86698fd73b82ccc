namespace bririzoDrawings
{
    /// <summary>
    /// What a comparison needs: the other drawing and how to place it over the sheet. The
    /// mediator's SetOverlay receives it.
    /// </summary>
    public interface IDrawingsComparisonParams
    {
        string DrawingPath { get; }
        int PageNo { get; }
        double OriginX { get; }
        double OriginY { get; }
        double ScaleX { get; }
        double ScaleY { get; }
        double Rotation { get; }
        bool CompareImages { get; }
        int ImageFixedHeight { get; }
        int ImageComparisonSensitivity { get; }
        int VectorComparisonSensitivity { get; }
        IDrawingProperties DrawingProps { get; }
    }
}
