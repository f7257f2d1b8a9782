/*
 * Data access of the SoundExaminer module: the acoustic family's queries over a SoundExaminer session
 * file, whose tables are SoundExaminerTables; FamilyType reports the Sound family.
 */
using DMS.DataTables;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.CommonClasses.Enumerations;

namespace MIREVEX.SoundExaminerModule
{
    public class SoundExaminerDAL : AcousticModuleDAL
    {
        public const int SoundExaminerSchemaVersion = 1;

        public override DMSDataSet MakeDataSet()
        {
            _tables = new SoundExaminerTables();
            return _tables;
        }

        public override string FamilyType
        {
            get { return FamilyTypes.Sound.ToString(); }
        }
    }
}
