/*
 * The setup image's values for the trigger sources that the setup panel selects by file flag.
 */
using MIREVEX.SESObjectLibrary;

namespace MIREVEX.SoundProModule.Enumerations
{
    public static class FileFlags
    {
        public const int TriggerCurves      = (int)SetupFileData.TriggerSource.Curve;
        public const int TriggerDigital     = (int)SetupFileData.TriggerSource.External;
        public const int TriggerTimedRun    = (int)SetupFileData.TriggerSource.Timed;
    }
}
