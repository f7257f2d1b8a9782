/*
 * How a message in the setup panel's status list is shown: as an error, as information, or plain.
 */
namespace MIREVEX.SoundProModule
{
    public enum StatusState
    {
        None,
        Info,
        Error
    }
}
