using System;
using MIREVEX.BaseDAL;
using Enumerations = MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.BaseModule
{
	public class STIPA_MTF
	{
		public Int32 Band { get; set; }
		public Double Average { get; set; }
		public Double MF1 { get; set; }
		public Double MF2 { get; set; }
		public String Status { get; set; }
		public Enumerations.FilterIDs FilterID { get; set; }
	}
}
