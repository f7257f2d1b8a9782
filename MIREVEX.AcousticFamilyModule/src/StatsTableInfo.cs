/*
 * One raw statistics row, a whole percentage paired with an integer dB value.
 */
namespace MIREVEX.AcousticFamilyModule
{
    public class StatsTableInfo
    {
        public int Percent;
        public int DBValue;

        public override string ToString()
        {
            return string.Format("{0}%, {1} dB", Percent, DBValue);
        }
    }
}
