namespace MIREVEX.Controls
{
    /// <summary>
    /// The icon a QMessageBox shows beside its text.
    /// </summary>
    public enum QMessageBoxImage
    {
        None,
        Error,
        Warning,
        Question,
        Information
    }
}
