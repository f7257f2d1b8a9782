/*
 * Data access of the Edge module: the acoustic family's queries over an Edge session file, whose tables are
 * EdgeTables; FamilyType reports the Noise family.
 */
using DMS.DataTables;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.CommonClasses.Enumerations;

namespace MIREVEX.EdgeModule
{
    public class EdgeDAL : AcousticModuleDAL
    {
        public const int EdgeSchemaVersion = 1;

        public override DMSDataSet MakeDataSet()
        {
            _tables = new EdgeTables();
            return _tables;
        }

        public override string FamilyType
        {
            get { return FamilyTypes.Noise.ToString(); }
        }
    }
}
