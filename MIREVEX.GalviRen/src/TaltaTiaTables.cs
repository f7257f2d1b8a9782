/*
 * Defines this instrument family's typed data set. It reuses the heat stress tables unchanged and
 * only sets the set's name, namespace and constraint enforcement between BeginInit and EndInit.
 */
using MIREVEX.BaseDAL;
using System.Data.SqlClient;
using MIREVEX.HeatStressFamilyModule;
using MIREVEX.BaseModule;

namespace MIREVEX.GalviRen
{
    public class TaltaTiaTables : HeatStressTables
    {
        public TaltaTiaTables()
        {
            BeginInit();
            InitClass();
            EndInit();
        }

        private void InitClass()
        {
            this.DataSetName = "TaltaTiaTables";
            this.Prefix = "";
            this.Namespace = "MIREVEX.GalviRen";
            this.EnforceConstraints = true;
        }
    }
}
