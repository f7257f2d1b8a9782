/*
 * Holds one display row of exceedance values as an object array. Slot 0 is the row title and slots
 * 1 to 10 feed the Zero to Nine properties. Each cell property formats a double with one decimal
 * and shows any other value through its ToString, so cells left at their initial empty string show
 * blank. GetLineStringFormat gives the matching format per column index for output that reads the
 * array by position.
 */
using MIREVEX.Localizer;

namespace MIREVEX.AcousticFamilyModule
{
    public class ExceedanceStorage
    {
        public static readonly string CategoryFormat = "{0}%";
        public static readonly string EntryFormat = "{0:0.0}";
        public static readonly string DataFormatString = "{0:0.0} " + MIREVEXLocalizer.TranslateString("dB");
        public const int DB_POS = 0;

        public object[] Data;

        public ExceedanceStorage(string gridVal)
        {
            // Eleven slots are required because the Nine property reads index 10.
            Data = new object[] 
                { 
                    gridVal,       // DB
                    string.Empty,  // 0
                    string.Empty,  // 1
                    string.Empty,  // 2
                    string.Empty,  // 3
                    string.Empty,  // 4
                    string.Empty,  // 5
                    string.Empty,  // 6
                    string.Empty,  // 7
                    string.Empty,  // 8
                    string.Empty,  // 9
                };
        }

        public string Title { get { return (string)Data[DB_POS]; } }

        public string Zero { get { return MakeFormat(Data[1]); } }
        public string One { get { return MakeFormat(Data[2]); } }
        public string Two { get { return MakeFormat(Data[3]); } }
        public string Three { get { return MakeFormat(Data[4]); } }
        public string Four { get { return MakeFormat(Data[5]); } }
        public string Five { get { return MakeFormat(Data[6]); } }
        public string Six { get { return MakeFormat(Data[7]); } }
        public string Seven { get { return MakeFormat(Data[8]); } }
        public string Eight { get { return MakeFormat(Data[9]); } }
        public string Nine { get { return MakeFormat(Data[10]); } }

        /// <summary>
        /// Data is object-typed, so the double check decides the text: a stored 65 shows as 65.0
        /// and 63.27 as 63.3, while strings and other types fall back to their own ToString.
        /// </summary>
        private string MakeFormat(object val)
        {
            string data = val.ToString();

            if (val != null)
                if (val is double)
                {
                    double doubleValue = (double)val;
                    data = string.Format(EntryFormat, doubleValue);
                }

            return data;
        }

        /// <summary>
        /// Column 0 carries the title and is printed unchanged. Every other index, including ones
        /// past 10, gets the one-decimal format.
        /// </summary>
        public static string GetLineStringFormat(int colIndex)
        {
            string ret;

            if (colIndex == DB_POS)
                ret = "{0}";
            else
                ret = EntryFormat;

            return ret;
        }

        public override string ToString()
        {
            return string.Format("{0}: {1} {2} {3} {4} {5} {6} {7} {8} {9} {10}", Title, Zero, One, Two, Three, Four, Five, Six, Seven, Eight, Nine);
        }
    }
}
