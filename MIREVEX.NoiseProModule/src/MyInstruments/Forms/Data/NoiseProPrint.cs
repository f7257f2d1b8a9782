/*
 * Holds what a meter prints: the results of each of its four dosimeters and the logged data, with
 * the same defaults at construction and through SetDefaults.
 */
namespace MIREVEX.NoiseProModule.MyInstruments.Forms.Data
{
    /// <summary>
    /// Five independent flags, each read and written through a plain property with no checks. The
    /// constructor and SetDefaults both go through InternalInitialize, so a new flag needs its
    /// default set there for both paths to pick it up.
    /// </summary>
    public class NoiseProPrint
    {
        private bool _printDosimeter1;
        private bool _printDosimeter2;
        private bool _printDosimeter3;
        private bool _printDosimeter4;
        private bool _printLogging;

        public bool PrintDosimeter1
        {
            get { return _printDosimeter1; }
            set { _printDosimeter1 = value; }
        }

        public bool PrintDosimeter2
        {
            get { return _printDosimeter2; }
            set { _printDosimeter2 = value; }
        }

        public bool PrintDosimeter3
        {
            get { return _printDosimeter3; }
            set { _printDosimeter3 = value; }
        }

        public bool PrintDosimeter4
        {
            get { return _printDosimeter4; }
            set { _printDosimeter4 = value; }
        }

        public bool PrintLogging
        {
            get { return _printLogging; }
            set { _printLogging = value; }
        }

        public NoiseProPrint()
        {
            InternalInitialize();
        }

        /// <summary>
        /// Resets this instance in place instead of making a new one, so every holder of a
        /// reference sees the defaults.
        /// </summary>
        public void SetDefaults()
        {
            InternalInitialize();
        }

        private void InternalInitialize()
        {
            // Only dosimeter 1 starts enabled, so a new or reset object prints one dosimeter's
            // results and no logged data.
            PrintDosimeter1 = true;
            PrintDosimeter2 = false;
            PrintDosimeter3 = false;
            PrintDosimeter4 = false;
            PrintLogging = false;
        }
    }
}
