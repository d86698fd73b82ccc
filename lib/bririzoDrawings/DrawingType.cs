namespace bririzoDrawings
{
    /// <summary>
    /// Kind of a project drawing (Drawings.DRNGType). Vector drawings have figures to snap on;
    /// non-vector ones (images, scanned pages) are one picture.
    /// </summary>
    public enum DrawingType
    {
        dtNonVector = 0,
        dtVector = 1
    }
}
