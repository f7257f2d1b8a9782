namespace DMS.ConfigTools
{
    /// <summary>
    /// How grave a message is.
    /// </summary>
    public enum MSG_SEVERITY
    {
        ERROR
    }
}
