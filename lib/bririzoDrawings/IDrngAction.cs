using System.Windows.Forms;
using VectorDraw.Professional.vdObjects;
using bririzoLib;

namespace bririzoDrawings
{
    /// <summary>
    /// A drawing control that runs auxiliary actions (IDrngAction) on its document.
    /// </summary>
    public interface IDrngControl
    {
        IProjectDomainExt Proj { get; }
        vdDocument vdDoc { get; }
        void SetAuxAction(bool val);
        void SetToolTip(string msg);
        void ResetToolTip();
        void DocDraw(bool regen = false);
    }

    /// <summary>
    /// An auxiliary action on a drawing control. While it runs, the control passes it the mouse
    /// clicks instead of its operation mode.
    /// </summary>
    public interface IDrngAction
    {
        void Execute(string prms);
        void HandleMouseDown(MouseEventArgs e, ref bool cancel);
    }
}
