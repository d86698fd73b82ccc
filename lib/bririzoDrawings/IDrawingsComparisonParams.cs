namespace bririzoDrawings
{
    /// <summary>
    /// What a comparison needs: the other drawing and how to place it over the sheet. The
    /// mediator's SetOverlay receives it.
    /// </summary>
    public interface IDrawingsComparisonParams
    {
    }
}
