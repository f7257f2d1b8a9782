/*
 * Typed DataSet of a SoundExaminer session file, built on AcousticTables; between BeginInit and
 * EndInit it names itself SoundExaminerTables in the MIREVEX.SoundExaminerModule namespace and turns
 * on constraint enforcement.
 */
using MIREVEX.AcousticFamilyModule;

namespace MIREVEX.SoundExaminerModule
{
    ///<summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public class SoundExaminerTables : AcousticTables
    {
        public SoundExaminerTables() : base()
        {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        private void InitClass()
        {
            this.DataSetName = "SoundExaminerTables";
            this.Prefix = "";
            this.Namespace = "MIREVEX.SoundExaminerModule";
            this.EnforceConstraints = true;
        }
    }
}
