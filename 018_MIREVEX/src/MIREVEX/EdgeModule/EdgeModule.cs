namespace MIREVEX.EdgeModule
{
    public enum EventType
    {
        DownloadStart,
        DownloadPercent,
        DownloadComplete,
        DownloadError,
        ExtractStart,
        ExtractMessage,
        ExtractComplete,
        ExtractError,
        Complete,
        CommunicationError
    }

    public delegate void DownloadEvent(EventType type, object Parameter);

    public enum ConfirmType
    {
        ExtractUnrecognizedData
    }

    public delegate MIREVEX.Controls.QMessageBoxResult DownloadConfirm(ConfirmType type, object Parameter);
}
