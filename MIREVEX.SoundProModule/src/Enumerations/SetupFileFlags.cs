/*
 * The file flag of a setup choice that has no value in the setup image.
 */
namespace MIREVEX.SoundProModule.Enumerations
{
    public enum SetupFileFlags : int
    {
        NOT_SET             = -1
    }
}
