namespace bririzoDrawings
{
    /// <summary>
    /// Calibration steps run on a drawing: pick its origin, its rotation or its scale.
    /// </summary>
    public enum DrawingOps
    {
        doGetOrigin,
        doRotate,
        doSetScale
    }
}
