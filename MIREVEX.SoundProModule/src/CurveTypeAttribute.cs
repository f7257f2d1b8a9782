/*
 * Describes one curve type offered by the criteria curves panel: the name shown, the full name of
 * its CurveBase class (created by reflection) and the ID the session stores for it.
 */
using System;
using MIREVEX.SoundProModule.Enumerations;

namespace MIREVEX.SoundProModule
{
    public class CurveTypeAttribute : Attribute
    {
        public CurveTypeAttribute(string displayName, string objectName, SoundCurveTypeIDs dbType)
        {
            DisplayName = displayName;
            ObjectName = objectName;
            DBType = dbType;
        }

        public string DisplayName { get; private set; }

        public string ObjectName { get; private set; }

        public SoundCurveTypeIDs DBType { get; private set; }
    }
}
