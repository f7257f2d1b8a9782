/*
 * A session parameter that the "what if" panel starts from (criterion level, exchange rate, projected time ...).
 */
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.AcousticFamilyModule
{
    public class WhatIfSnapshotParameter
    {
        public ParameterIDs ParameterID { get; set; }

        public string ParameterName { get; set; }

        public double ParameterValue { get; set; }
    }
}
