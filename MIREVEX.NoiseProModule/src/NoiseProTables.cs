using System;
using System.Data;
using System.Xml.Serialization;
using MIREVEX.NoiseFamilyModule;

namespace MIREVEX.NoiseProModule {
	/// <summary>
	/// Represents a strongly typed in-memory cache of data.
	/// </summary>
	[Serializable()]
	[XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
	[XmlRootAttribute("NoiseProTables")]
    public class NoiseProTables : NoiseTables
    {
		#region Constructor
		
		public NoiseProTables() 
		{
			
			this.BeginInit();
			
			this.InitClass();
			this.EndInit();
		}
		#endregion

		
		/// <summary>
		/// Initializes the DataSet
		/// </summary>
		void InitClass() {
			this.DataSetName = "NoiseProTables";
	        this.Prefix="";
            this.Namespace = "MIREVEX.NoiseProModule";
			this.EnforceConstraints = true;
		}
    }
}
