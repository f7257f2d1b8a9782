/*
 * One exceedance record, a whole percentage with a fractional dB value.
 */
namespace MIREVEX.AcousticFamilyModule
{
    public class ExceedanceTableInfo
    {
        public int Percent;
        public double DBValue;

        public override string ToString()
        {
            return string.Format("{0}%, {1} dB", Percent, DBValue);
        }
    }
}
