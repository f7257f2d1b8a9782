/*
 * The acoustic family of modules (sound level meters, dosimeters): the family's roster group, a child of the
 * common roster, and the session and study values of the roster, which the family's DAL reads.
 */
using System;
using System.Collections.Generic;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.BaseModule.RosterEntries;
using MIREVEX.CommonClasses.Enumerations;

namespace MIREVEX.AcousticFamilyModule
{
    /// <summary>
    /// Each roster loader below casts the DAL it gets to AcousticModuleDAL, so every DAL passed to
    /// a module of this family must be one or the call throws.
    /// </summary>
    public abstract class AcousticModule : QBaseModule
    {
        public static readonly string AcousticRosterGroupName = "Acoustic";
        /// <summary>
        /// One static group is shared by all acoustic modules, and GetRosterTable hands out this
        /// same instance each time.
        /// </summary>
        private static RosterGroup Roster = new RosterGroup(AcousticRosterGroupName);

        static AcousticModule()
        {
            // BaseType gives QBaseModule, so the group's parent is that base type rather than any
            // concrete acoustic module.
            Roster.ParentType = typeof(AcousticModule).BaseType;
        }

        public AcousticModule(string name, IConvertRecording recording, IPanelCreator panelCreator,
            FamilyTypes family, string moduleName, string iconName)
            : base(name, recording, panelCreator, family, moduleName, iconName)
        {
        }

        public AcousticModule(string name, IConvertRecording recording, IPanelCreator panelCreator,
            FamilyTypes family, string moduleName, string iconName, BaseModuleDAL dal)
            : base(name, recording, panelCreator, family, moduleName, iconName, dal)
        {
        }

        /// <summary>
        /// Static methods are hidden, not overridden, so a call made through the QBaseModule type
        /// still reaches the base version instead of this group.
        /// </summary>
        public static new RosterGroup GetRosterTable()
        {
            return Roster;
        }

        #region Roster values
        protected override Dictionary<string, Dictionary<int, Dictionary<FilterIDs, RosterEntryStorage>>> LoadSessionMeasurementInfo(BaseModuleDAL dal, Guid sessionID)
        {
            return ((AcousticModuleDAL)dal).LoadSessionMeasurementInfo(sessionID);
        }

        protected override Dictionary<string, Dictionary<int, RosterEntryStorage>> LoadSessionParameterInfo(BaseModuleDAL dal, Guid sessionID)
        {
            return ((AcousticModuleDAL)dal).LoadSessionParameterInfo(sessionID);
        }

        /// <summary>
        /// Study values have the same three-level nesting as session measurements, but no study
        /// parameter loader is overridden here.
        /// </summary>
        protected override Dictionary<string, Dictionary<int, Dictionary<FilterIDs, RosterEntryStorage>>> LoadStudyMeasurementInfo(BaseModuleDAL dal, Guid studyID)
        {
            return ((AcousticModuleDAL)dal).LoadStudyMeasurementInfo(studyID);
        }
        #endregion
    }
}
