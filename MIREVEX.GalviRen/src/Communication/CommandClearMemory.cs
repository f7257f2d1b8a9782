/*
 * Clears the logging memory of the monitor (~#CM); the monitor answers OKAY.
 */
namespace MIREVEX.GalviRen.Communication
{
    [AlleNiaSendCommand("~#CM")]
    [AlleNiaReceiveCommand("OKAY")]
    public class CommandClearMemory : AlleNiaCommand
    {
    }
}
