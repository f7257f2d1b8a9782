/*
 * The kind of a heat-stress study, stored in the study's ProfileID column.
 */
namespace MIREVEX.HeatStressFamilyModule
{
    public enum EnumStudyType
    {
        Log = 0
    }
}
