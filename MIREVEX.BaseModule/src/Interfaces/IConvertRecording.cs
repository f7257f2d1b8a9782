/*
 * Contract for turning parsed recording data into data readers, reporting progress through a
 * callback.
 */
using System.Collections.Generic;

using MIREVEX.BaseDAL;

namespace MIREVEX.BaseModule.Interfaces
{
	public interface IConvertRecording
	{
        List<NDX_DataReader> BuildTables(ParsedData pd, LogNotificationMessageCallback callback);
	}
}
