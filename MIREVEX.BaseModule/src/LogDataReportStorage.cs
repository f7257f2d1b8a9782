/*
 * Holds the data one printed report is built from: header entries shown as name and value pairs,
 * and summary rows with original, edited and selected values, each flagged for inclusion on the
 * report.
 */
using System.Collections.Generic;

namespace MIREVEX.BaseModule
{
	public class LogDataReportStorage
	{
		public class ReportEntry
		{
			public string DisplayName = string.Empty;
			public string DisplayValue = string.Empty;

			public ReportEntry(string name, string val)
			{
				DisplayName = name;
				DisplayValue = val;
			}
		}

		public ReportEntry[] ReportEntries;

		public class SummaryEntry
		{
			public string Name { get; set; }
			public string Original { get; set; }
			public string Edited { get; set; }
			public string Selected { get; set; }
			public bool ShowOnReport { get; set; }
		}

		public List<SummaryEntry> SummaryEntries = new List<SummaryEntry>();
	}
}
