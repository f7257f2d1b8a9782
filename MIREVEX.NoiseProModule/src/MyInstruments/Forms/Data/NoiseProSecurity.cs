/*
 * Holds two optional access locks, one for run and one for setup, each made of an enable flag and
 * a numeric code limited to 0–9999. The constructor and SetDefaults both go through the same
 * private routine, which turns both locks off and sets both codes to 9999.
 */
using System;

namespace MIREVEX.NoiseProModule.MyInstruments.Forms.Data {

    public class NoiseProSecurity
    {
        private bool _secureRunModeEnabled;
        private int _secureRunCode;
        private bool _secureSetupModeEnabled;
        private int _secureSetupCode;

        public bool SecureRunModeEnabled {
            get {
                return _secureRunModeEnabled;
            }
            set {
                _secureRunModeEnabled = value;
            }
        }

        public int SecureRunCode {
            get {
                return _secureRunCode;
            }
            set {
                // The range admits every code of up to four digits, so 0 and 9999 pass, while -1
                // or 10000 throw before the stored code changes.
                if (value < 0 || value > 9999) {
                    throw new ArgumentOutOfRangeException("SecureRunCode", "SecureRunCode must have a value between [0-9999] inclusive.");
                }
                _secureRunCode = value;
            }
        }

        public bool SecureSetupModeEnabled {
            get {
                return _secureSetupModeEnabled;
            }
            set {
                _secureSetupModeEnabled = value;
            }
        }

        public int SecureSetupCode {
            get {
                return _secureSetupCode;
            }
            set {
                if (value < 0 || value > 9999) {
                    throw new ArgumentOutOfRangeException("SecureSetupCode", "SecureSetupCode must have a value between [0-9999] inclusive.");
                }
                _secureSetupCode = value;
            }
        }

        public NoiseProSecurity() {
            InternalInitialize();
        }

        public void SetDefaults() {
            InternalInitialize();
        }

        /// <summary>
        /// The values are assigned through the public properties rather than the fields, so the
        /// default codes pass the same range checks as caller input.
        /// </summary>
        private void InternalInitialize() {
            SecureRunModeEnabled = false;
            SecureRunCode = 9999;

            SecureSetupModeEnabled = false;
            SecureSetupCode = 9999;
        }
    }
}
