/*
 * A typed data set for the noise family that builds on the acoustic tables and sets only its own
 * name, namespace and constraint checking.
 */
using MIREVEX.AcousticFamilyModule;

namespace MIREVEX.NoiseFamilyModule
{
    public class NoiseTables : AcousticTables
    {
        public NoiseTables()
        {
            this.BeginInit();

            InitClass();

            this.EndInit();
        }


        private void InitClass()
        {
            this.DataSetName = "NoiseTables";
            this.Prefix = "";
            this.Namespace = "MIREVEX.NoiseFamilyModule";
            this.EnforceConstraints = true;
        }
    }
}
