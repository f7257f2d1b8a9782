namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// Called by an <see cref="IModalDialogHost"/> once it has been closed; the host's
    /// DialogResult and HostedContent tell what the user chose.
    /// </summary>
    public delegate void DialogClosed(IModalDialogHost host);
}
