namespace MIREVEX.Controls
{
    /// <summary>
    /// The buttons a QMessageBox shows.
    /// </summary>
    public enum QMessageBoxButton
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel,
        RetryCancel,
        YesYesToAllNoNoToAll
    }
}
