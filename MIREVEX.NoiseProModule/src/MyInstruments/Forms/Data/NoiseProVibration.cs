/*
 * Holds a meter's vibration alert settings: an overall TWA trigger and an interval Lavg trigger,
 * each with its own enable flag, with the same defaults at construction and through SetDefaults.
 */
namespace MIREVEX.NoiseProModule.MyInstruments.Forms.Data
{
    public class NoiseProVibration
    {
        private bool _overallTwaTriggerEnabled;
        private int _twaTrigger;
        private bool _intervalLavgTriggerEnabled;
        private int _intervalLavgTrigger;

        public bool OverallTwaTriggerEnabled
        {
            get { return _overallTwaTriggerEnabled; }
            set { _overallTwaTriggerEnabled = value; }
        }

        public int TwaTrigger
        {
            get { return _twaTrigger; }
            set { _twaTrigger = value; }
        }

        public bool IntervalLavgTriggerEnabled
        {
            get { return _intervalLavgTriggerEnabled; }
            set { _intervalLavgTriggerEnabled = value; }
        }

        public int IntervalLavgTrigger
        {
            get { return _intervalLavgTrigger; }
            set { _intervalLavgTrigger = value; }
        }

        public NoiseProVibration()
        {
            InternalInitialize();
        }

        public void SetDefaults()
        {
            InternalInitialize();
        }

        private void InternalInitialize()
        {
            OverallTwaTriggerEnabled = false;
            TwaTrigger = 85;
            IntervalLavgTriggerEnabled = false;
            IntervalLavgTrigger = 85;
        }
    }
}
