using VectorDraw.Professional.vdObjects;

namespace bririzoMsrmntsBase
{
    /// <summary>
    /// A sheet control (a tab of the docs container).
    /// </summary>
    public interface IDocCtrl
    {
        bool FrmIsReadOnly { get; set; }
        vdDocument vdDoc { get; }
        /// <summary>Writes the sheet document to the project, unless the sheet is read-only.</summary>
        void SaveDoc();
    }

    /// <summary>
    /// A control that sheet notifications can name as their target (SheetSpecNtfMsg.DocCtrl).
    /// </summary>
    public interface IMainCtrl
    {
    }
}
