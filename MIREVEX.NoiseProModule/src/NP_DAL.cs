/*
 * Data access class for this module: MakeDataSet creates a NoiseProTables set, keeps it in the
 * inherited _tables field and returns it, and FamilyType reports the Noise family name.
 */
using DMS.DataTables;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;

namespace MIREVEX.NoiseProModule
{
    public class NP_DAL : AcousticModuleDAL
    {
        public const int NPSchemaVersion = 2;
        static NP_DAL()
        {
        }

        public override DMSDataSet MakeDataSet()
        {
            _tables = new NoiseProTables();
            return _tables;
        }

        public override string FamilyType
        {
            get { return MIREVEX.CommonClasses.Enumerations.FamilyTypes.Noise.ToString(); }
        }

        public NP_DAL() {}
    }
}
