/*
 * Contract for loading logged data for a selection and storage entry, and for turning one raw
 * logged double of a session's measurement into its displayed value.
 */
using System;
using System.Collections.Generic;
using MIREVEX.BaseDAL;
using Enumerations = MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.BaseModule
{
	public interface ILogDataPresenter
	{
        List<LoggedDataStorage> LoadLoggedData(BaseModuleDAL dal, Selection sel, LDStorageEntry ldStor);
        object PostProcessLogValue(BaseModuleDAL dal, Guid sessionID, Enumerations.MeasurementIDs measID, double dataValue);
	}
}
