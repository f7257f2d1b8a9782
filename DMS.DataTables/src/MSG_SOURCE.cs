namespace DMS.ConfigTools
{
    /// <summary>
    /// The part of the program that a message comes from.
    /// </summary>
    public enum MSG_SOURCE
    {
        ACOUSTIC
    }
}
