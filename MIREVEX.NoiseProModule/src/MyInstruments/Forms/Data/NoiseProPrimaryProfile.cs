/*
 * Holds one instrument profile's identity and flags as a plain mutable record: an ID, a display
 * name, whether it may be edited, and whether it is the default. The parameterless constructor
 * leaves it modifiable and not default, with an empty name and ID zero. The other constructor sets
 * all four values at once through the properties.
 */
namespace MIREVEX.NoiseProModule.MyInstruments.Forms.Data
{
    class NoiseProPrimaryProfile
    {
        private int _primaryId;
        public int PrimaryId
        {
            get { return _primaryId; }
            set { _primaryId = value; }
        }

        private bool _canModify = true;
        public bool CanModify
        {
            get { return _canModify; }
            set { _canModify = value; }
        }

        private string _profileName = string.Empty;
        public string ProfileName
        {
            get { return _profileName; }
            set { _profileName = value; }
        }

        private bool _isDefault = false;
        public bool IsDefault
        {
            get { return _isDefault;  }
            set { _isDefault = value; }
        }

        public NoiseProPrimaryProfile()
        {
        }

        public NoiseProPrimaryProfile(int primaryId, string profileName, bool canModify, bool isDefault)
        {
            PrimaryId = primaryId;
            ProfileName = profileName;
            CanModify = canModify;
            IsDefault = isDefault;
        }
    }
}
