/*
 * Holds one display row of the statistics table as a double array. Slot 0 is the row's whole dB, slots 1 to 10
 * the shares (in percent) of its tenths 0.0 to 0.9, which feed the Zero to Nine properties, and slot 11 the row's
 * share. GetLineStringFormat gives the matching format per column index for output that reads the array by
 * position.
 */
namespace MIREVEX.AcousticFamilyModule
{
    public class StatisticsStorage
    {
        public static readonly string DBFormat = "{0}";
        public static readonly string EntryFormat = "{0:0.00}";
        public const int DB_POS = 0;
        public const int PERCENT_POS = 11;

        public double[] Data;

        public string DB { get { return string.Format(DBFormat, Data[DB_POS]); } }

        public string Zero { get { return MakeFormat(1); } }
        public string One { get { return MakeFormat(2); } }
        public string Two { get { return MakeFormat(3); } }
        public string Three { get { return MakeFormat(4); } }
        public string Four { get { return MakeFormat(5); } }
        public string Five { get { return MakeFormat(6); } }
        public string Six { get { return MakeFormat(7); } }
        public string Seven { get { return MakeFormat(8); } }
        public string Eight { get { return MakeFormat(9); } }
        public string Nine { get { return MakeFormat(10); } }
        public string Percent { get { return MakeFormat(PERCENT_POS); } }

        private string MakeFormat(int index)
        {
            return string.Format(EntryFormat, Data[index]);
        }

        /// <summary>
        /// Column 0 carries the dB and is printed as a whole number; every other index gets the share format.
        /// </summary>
        public static string GetLineStringFormat(int colIndex)
        {
            return colIndex == DB_POS ? DBFormat : EntryFormat;
        }

        public override string ToString()
        {
            return string.Format("{0}: {1} {2} {3} {4} {5} {6} {7} {8} {9} {10} {11}", DB, Zero, One, Two, Three, Four, Five, Six, Seven, Eight, Nine, Percent);
        }
    }
}
