/*
 * Holds one device setup: a name, response, exchange rate, criterion level and time, threshold,
 * upper limit, range, RMS and peak weightings, and two alert levels, plus a flag saying whether
 * the setup should be sent. Each numeric setter checks its range and throws without storing, and
 * the two weighting setters reject Unknown. The constructor and SetDefaults share
 * InternalInitialize, which writes the defaults through these setters. The static preset methods
 * start from a freshly constructed instance and overwrite selected values with an object
 * initializer, so any value a preset leaves out keeps its constructor default.
 */
using System;

using MIREVEX.NoiseProModule.Communication;

namespace MIREVEX.NoiseProModule.MyInstruments.Forms.Data {

    public class NoiseProSetupData
    {
        private bool _sendToDevice;
        private string _setupName;
        private ResponseType _responseType;
        private int _exchangeRate;
        private int _citerionLevel;
        private int _criterionTime;
        private bool _thresholdEnabled;
        private int _threshold;
        private int _upperLimit;
        private RangeType _range;
        private RMSWeightingType _rmsWeighting;
        private PeakWeightingType _peakWeighting;
        private bool _alertLevel1Enabled;
        private int _alertLevel1;
        private bool _alertLevel2Enabled;
        private int _alertLevel2;

        /// <summary>
        /// Defaults to true, and no preset changes it.
        /// </summary>
        public bool SendToDevice {
            get {
                return _sendToDevice;
            }
            set {
                _sendToDevice = value;
            }
        }

        public string SetupName {
            get {
                return _setupName;
            }
            set {
                // Accepts 1 to 8 characters: "none" (4) and the longest preset name "OSHA PEL" (8)
                // pass. An empty string or a 9-character name throws and leaves the previous name
                // in place.
                if (value.Length == 0 || value.Length > 8) {
                    throw new ArgumentException("Setup name must have a length between [1-8]");
                }
                _setupName = value;
            }
        }

        public ResponseType Response {
            get {
                return _responseType;
            }
            set {
                _responseType = value;
            }
        }

        public int ExchangeRate {
            get {
                return _exchangeRate;
            }
            set {
                // Limited to 3 through 6 inclusive; the presets use only 3 and 5.
                if (value < 3 || value > 6) {
                    throw new ArgumentOutOfRangeException("ExchangeRate", value, "ExchangeRate must be between [3-6] inclusive.");
                }
                _exchangeRate = value;
            }
        }

        public int CiterionLevel {
            get {
                return _citerionLevel;
            }
            set {
                // Uses the same 40–140 window as Threshold, UpperLimit and both alert levels.
                if (value < 40 || value > 140) {
                    throw new ArgumentOutOfRangeException("CiterionLevel", value, "CiterionLevel must be between [40-140] inclusive.");
                }
                _citerionLevel = value;
            }
        }

        public int CriterionTime {
            get {
                return _criterionTime;
            }
            set {
                // Must be 1 to 24; the defaults and every preset use 8.
                if (value < 1 || value > 24) {
                    throw new ArgumentOutOfRangeException("CiterionTime", value, "CiterionTime must be [1-24] inclusive.");
                }
                _criterionTime = value;
            }
        }

        public bool ThresholdEnabled {
            get {
                return _thresholdEnabled;
            }
            set {
                _thresholdEnabled = value;
            }
        }

        public int Threshold {
            get {
                return _threshold;
            }
            set {
                if (value < 40 || value > 140) {
                    throw new ArgumentOutOfRangeException("Threshold", value, "Threshold must be between [40-140] inclusive.");
                }
                _threshold = value;
            }
        }

        public int UpperLimit {
            get {
                return _upperLimit;
            }
            set {
                // No check ties UpperLimit to Threshold. Each is validated only against 40–140 on
                // its own, so the defaults 80 and 115 are accepted independently of each other.
                if (value < 40 || value > 140) {
                    throw new ArgumentOutOfRangeException("UpperLimit", value, "UpperLimit must be between [40-140] inclusive.");
                }
                _upperLimit = value;
            }
        }

        public RangeType Range {
            get {
                return _range;
            }
            set {
                _range = value;
            }
        }

        public RMSWeightingType RmsWeighting {
            get {
                return _rmsWeighting;
            }
            set {
                // Only Unknown is refused; every other value is stored as given.
                if (value == RMSWeightingType.Unknown) {
                    throw new ArgumentOutOfRangeException("RmsWeighting cannot be set to Unknown");
                }
                _rmsWeighting = value;
            }
        }
        
        public PeakWeightingType PeakWeighting {
            get {
                return _peakWeighting;
            }
            set {
                if (value == PeakWeightingType.Unknown) {
                    throw new ArgumentOutOfRangeException("PeakWeighting cannot be set to Unknown");
                }
                _peakWeighting = value;
            }
        }

        public bool AlertLevel1Enabled {
            get {
                return _alertLevel1Enabled;
            }
            set {
                _alertLevel1Enabled = value;
            }
        }

        public int AlertLevel1 {
            get {
                return _alertLevel1;
            }
            set {
                // The level is checked against the same range whether or not AlertLevel1Enabled is
                // set, so a disabled alert still needs a value in 40–140.
                if (value < 40 || value > 140) {
                    throw new ArgumentOutOfRangeException("AlertLevel1", value, "AlertLevel1 must be between [40-140] inclusive.");
                }
                _alertLevel1 = value;
            }
        }

        public bool AlertLevel2Enabled {
            get {
                return _alertLevel2Enabled;
            }
            set {
                _alertLevel2Enabled = value;
            }
        }

        public int AlertLevel2 {
            get {
                return _alertLevel2;
            }
            set {
                // Same check as AlertLevel1; the two levels are independent, and the defaults give
                // both 85.
                if (value < 40 || value > 140) {
                    throw new ArgumentOutOfRangeException("AlertLevel2", value, "AlertLevel2 must be between [40-140] inclusive.");
                }
                _alertLevel2 = value;
            }
        }

        public NoiseProSetupData() {
            InternalInitialize();
        }

        public void SetDefaults() {
            InternalInitialize();
        }

        /// <summary>
        /// The order of assignments does not matter, because no setter reads another property.
        /// Because each default goes through its setter, it must pass its own range check; changing
        /// a default to, say, 30 would make construction throw.
        /// </summary>
        private void InternalInitialize() {
            SendToDevice = true;
            SetupName = "none";
            Response = ResponseType.Slow;
            ExchangeRate = 5;
            CiterionLevel = 90;
            CriterionTime = 8;

            ThresholdEnabled = true;
            Threshold = 80;
            UpperLimit = 115;
            Range = RangeType.High;
            RmsWeighting = RMSWeightingType.A;
            PeakWeighting = PeakWeightingType.Z;
            AlertLevel1 = 85;
            AlertLevel2 = 85;
        }

        /// <summary>
        /// Construction runs InternalInitialize first, and then the initializer assignments run in
        /// the listed order. SendToDevice and the alert settings are not listed, so they keep what
        /// the constructor left, such as SendToDevice true and both alert levels 85. Apart from the
        /// name, this preset matches the constructor defaults.
        /// </summary>
        public static NoiseProSetupData OSHA_HC() {
            return new NoiseProSetupData() {
                SetupName = "OSHA HC",
                Response = ResponseType.Slow,
                ExchangeRate = 5,
                CiterionLevel = 90,
                CriterionTime = 8,
                ThresholdEnabled = true,
                Threshold = 80,
                UpperLimit = 115,
                Range = RangeType.High,
                RmsWeighting = RMSWeightingType.A,
                PeakWeighting = PeakWeightingType.Z
            };
        }

        /// <summary>
        /// Differs from OSHA_HC only in the name and in a Threshold of 90 instead of 80.
        /// </summary>
        public static NoiseProSetupData OSHA_PEL() {
            return new NoiseProSetupData() {
                SetupName = "OSHA PEL",
                Response = ResponseType.Slow,
                ExchangeRate = 5,
                CiterionLevel = 90,
                CriterionTime = 8,
                ThresholdEnabled = true,
                Threshold = 90,
                UpperLimit = 115,
                Range = RangeType.High,
                RmsWeighting = RMSWeightingType.A,
                PeakWeighting = PeakWeightingType.Z
            };
        }

        /// <summary>
        /// Has the same values as OSHA_HC, so only SetupName tells the two instances apart.
        /// </summary>
        public static NoiseProSetupData MSHA_HC() {
            return new NoiseProSetupData() {
                SetupName = "MSHA HC",
                Response = ResponseType.Slow,
                ExchangeRate = 5,
                CiterionLevel = 90,
                CriterionTime = 8,
                ThresholdEnabled = true,
                Threshold = 80,
                UpperLimit = 115,
                Range = RangeType.High,
                RmsWeighting = RMSWeightingType.A,
                PeakWeighting = PeakWeightingType.Z
            };
        }

        /// <summary>
        /// Has the same values as OSHA_PEL, including Threshold 90; only the name differs.
        /// </summary>
        public static NoiseProSetupData MSHA_PEL() {
            return new NoiseProSetupData() {
                SetupName = "MSHA PEL",
                Response = ResponseType.Slow,
                ExchangeRate = 5,
                CiterionLevel = 90,
                CriterionTime = 8,
                ThresholdEnabled = true,
                Threshold = 90,
                UpperLimit = 115,
                Range = RangeType.High,
                RmsWeighting = RMSWeightingType.A,
                PeakWeighting = PeakWeightingType.Z
            };
        }

        /// <summary>
        /// The only preset with ExchangeRate 3 and CiterionLevel 85. Its remaining values match
        /// OSHA_HC, including Threshold 80.
        /// </summary>
        public static NoiseProSetupData ACGIH() {
            return new NoiseProSetupData() {
                SetupName = "ACGIH",
                Response = ResponseType.Slow,
                ExchangeRate = 3,
                CiterionLevel = 85,
                CriterionTime = 8,
                ThresholdEnabled = true,
                Threshold = 80,
                UpperLimit = 115,
                Range = RangeType.High,
                RmsWeighting = RMSWeightingType.A,
                PeakWeighting = PeakWeightingType.Z
            };
        }
    }
}
