/*
 * Event data holding an added report item as an untyped object; it is null by default.
 */
using System;

namespace MIREVEX.Controls
{
	public class ReportItemAddedEventArgs : EventArgs
	{
		public object Content;

		public ReportItemAddedEventArgs()
		{
		}

		public ReportItemAddedEventArgs(object content)
		{
			Content = content;
		}
	}
}
