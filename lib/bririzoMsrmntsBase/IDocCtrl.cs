namespace bririzoMsrmntsBase
{
    /// <summary>
    /// A sheet control (a tab of the docs container).
    /// </summary>
    public interface IDocCtrl
    {
        bool FrmIsReadOnly { get; set; }
    }

    /// <summary>
    /// A control that sheet notifications can name as their target (SheetSpecNtfMsg.DocCtrl).
    /// </summary>
    public interface IMainCtrl
    {
    }
}
