namespace MIREVEX.Controls
{
    /// <summary>
    /// The button a QMessageBox was closed with; None when it was closed without one.
    /// </summary>
    public enum QMessageBoxResult
    {
        None = 0,
        OK,
        Cancel,
        Yes,
        No,
        Retry,
        YesToAll,
        NoToAll
    }
}
