using VectorDraw.Professional.vdObjects;

namespace bririzoLib
{
    /// <summary>
    /// The form that shows a drawings comparison: the overlay and the two compared documents.
    /// </summary>
    public interface IDrawingsCompareFrm
    {
        vdDocument Overlay { get; set; }
        vdDocument Original { get; set; }
        vdDocument Modified { get; set; }
    }
}
