/*
 * Contract exposing the user control that a download manager shows.
 */
using System.Windows.Controls;

namespace MIREVEX.BaseModule.Interfaces
{
	public interface IDownloadManager
	{
        UserControl DownloadPanel { get; }
	}
}
