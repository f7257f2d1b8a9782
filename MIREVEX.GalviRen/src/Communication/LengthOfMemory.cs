/*
 * The logging memory of a heat-stress monitor: its first and last addresses and its length in bytes.
 */
namespace MIREVEX.GalviRen.Communication
{
    public class LengthOfMemory
    {
        public int Beginning { get; set; }
        public int End { get; set; }
        public int Length { get; set; }
    }
}
