/*
 * Typed DataSet built on NoiseTables; between BeginInit and EndInit it names itself EdgeTables in
 * the MIREVEX.EdgeModule namespace and turns on constraint enforcement.
 */
using MIREVEX.NoiseFamilyModule;

namespace MIREVEX.EdgeModule
{
    ///<summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public class EdgeTables : NoiseTables
    {
		public EdgeTables() : base()
        {
			this.BeginInit();
			this.InitClass();
			this.EndInit();
        }

        private void InitClass()
        {
			this.DataSetName = "EdgeTables";
			this.Prefix = "";
			this.Namespace = "MIREVEX.EdgeModule";
			this.EnforceConstraints = true;
        }
	}
}
