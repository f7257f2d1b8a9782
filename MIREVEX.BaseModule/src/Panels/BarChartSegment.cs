using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;

namespace MIREVEX.BaseModule.Panels
{
	///<summary>
	/// A bar chart segment uses an origin to pick between top or bottom, which helps with the visualization.
	///</summary>
	public class BarChartSegment
	{
		public Double Origin { get; set; }
		public String Name { get; set; }
		public Double X { get; set; }
		public Double Y { get; set; }
		public Boolean IsInvalid { get; set; }
		public string FamilyType { get; set; }

		public Double YMin
		{
			get { return Origin; }
			set { Origin = value; }
		}

		public System.Collections.Generic.List<Object> MakeList()
		{
			return (new System.Collections.Generic.List<Object>(new Object[] { X, Y }));
		}
	}
}
