/*
 * Base of the heat-stress instrument modules. It names the family's roster group, which sits under
 * the common group of QBaseModule, and answers the roster loaders of QBaseModule from the heat
 * tables through HeatStressModuleDAL.
 */
using System;
using System.Collections.Generic;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.BaseModule.RosterEntries;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.CommonClasses.Enumerations;

namespace MIREVEX.HeatStressFamilyModule
{
    /// <summary>
    /// Base class for the heat-stress instrument modules. It fixes the family to
    /// FamilyTypes.HeatStress and answers QBaseModule's roster loaders. Its static roster group is
    /// built once in the static constructor and sits under the group of its base type. Subclasses
    /// pass their recording converter, panel creator, names and DAL through to QBaseModule. The
    /// three info loaders cast that DAL to HeatStressModuleDAL, so it must be one.
    /// </summary>
    public abstract class HeatStressModule : QBaseModule
    {
        /// <summary>
        /// The roster group of the family, also the DAL's family category name.
        /// </summary>
        public static readonly string HeatStressRosterGroupName = FamilyTypes.HeatStress.ToString();

        /// <summary>
        /// Shared by every heat-stress module and filled by the static constructor before any
        /// module or GetRosterTable can use it.
        /// </summary>
        static RosterGroup Roster = new RosterGroup(HeatStressRosterGroupName);

        static HeatStressModule()
        {
            // BaseType resolves to QBaseModule, so the family group nests under QBaseModule's
            // common group.
            Roster.ParentType = typeof(HeatStressModule).BaseType;
            // Employee name and work area each appear twice, once with IsSession true and once
            // with it false, so session and non-session records both get them; the Name repeats,
            // so only IsSession tells each pair apart.
            Roster.Entries = new List<RosterEntryBase>(
                new RosterEntryBase[]
            {
                new RosterEntryInfo() { Name = "UserName", FieldType =
                    ALLELIN_DataType.STRING, PrettyName = "Employee Name",
                    IsSession = true, InResults = true},
                new RosterEntryInfo() { Name = "Location", FieldType =
                    ALLELIN_DataType.STRING, PrettyName = "Work Area",
                    IsSession = true, InResults = true},
                new RosterEntryInfo() { Name = "UserName", FieldType =
                    ALLELIN_DataType.STRING, PrettyName = "Employee Name",
                    IsSession = false, InResults = true},
                new RosterEntryInfo() { Name = "Location", FieldType =
                    ALLELIN_DataType.STRING, PrettyName = "Work Area",
                    IsSession = false, InResults = true},
            });
        }

        public HeatStressModule(string name, IConvertRecording recording, IPanelCreator panelCreator,
            string moduleName, string iconName, BaseModuleDAL dal) : base(name, recording,
            panelCreator, FamilyTypes.HeatStress, moduleName, iconName, dal)
        {
        }

        /// <summary>
        /// Returns the shared instance itself, so a change made through it shows in every
        /// heat-stress module.
        /// </summary>
        public static RosterGroup GetRosterTable()
        {
            return Roster;
        }

        protected override Dictionary<string, Dictionary<int, Dictionary<FilterIDs, RosterEntryStorage>>> LoadSessionMeasurementInfo(BaseModuleDAL dal, Guid sessionID)
        {
            return ((HeatStressModuleDAL)dal).LoadSessionMeasurementInfo(sessionID);
        }

        protected override Dictionary<string, Dictionary<int, RosterEntryStorage>> LoadSessionParameterInfo(BaseModuleDAL dal, Guid sessionID)
        {
            return ((HeatStressModuleDAL)dal).LoadSessionParameterInfo(sessionID);
        }

        protected override Dictionary<string, Dictionary<int, Dictionary<FilterIDs, RosterEntryStorage>>> LoadStudyMeasurementInfo(BaseModuleDAL dal, Guid studyID)
        {
            return ((HeatStressModuleDAL)dal).LoadStudyMeasurementInfo(studyID);
        }
    }
}
