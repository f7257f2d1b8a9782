/*
 * Asks the meter for its setup files; the listing reads as the session files' does.
 */
namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("DIRS")]
    public class CommandSetupFiles : CommandDataFiles
    {
    }
}
