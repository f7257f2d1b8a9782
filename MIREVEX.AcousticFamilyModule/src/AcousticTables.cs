/*
 * Gives the acoustic data set one shared error message for its result, parameter, statistics,
 * exceedance, calibration and certification tables. In debug builds it also checks that the device
 * and certification tables carry their expected names once initialization is done.
 */
using DMS.DataTables;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using DMS.ConfigTools;

namespace MIREVEX.AcousticFamilyModule
{
    public partial class AcousticTables
    {
        /// <summary>
        /// Each table listed here gets the same message, so a failed read from any of them reports
        /// through one text. The table is named through the '{0}' placeholder.
        /// </summary>
        private void InitValidations()
        { // setup required validations
            // The message is built once with error severity and the acoustic source, then shared
            // by every table below.
            string msg = MIREVEX.BaseModule.Localization.Utilities.CreateMessage(MSG_SEVERITY.ERROR, MSG_SOURCE.ACOUSTIC, "View Tables", "Error retrieving data from table '{0}'");

            tblLoggedAcousticMeasurements.NotSpecifiedErrorMessage = msg;
            tblSessionAcousticParameters.NotSpecifiedErrorMessage = msg;
            tblSessionAcousticSummary.NotSpecifiedErrorMessage = msg;
            tblStudyAcousticMeasurements.NotSpecifiedErrorMessage = msg;
            tblStudyAcousticSummary.NotSpecifiedErrorMessage = msg;
            tblSessionExceedance.NotSpecifiedErrorMessage = msg;
            tblSessionStatistics.NotSpecifiedErrorMessage = msg;
            tblStudyStatistics.NotSpecifiedErrorMessage = msg;
            tblCalibrationHistory.NotSpecifiedErrorMessage = msg;
            tblCertifications.NotSpecifiedErrorMessage = msg;
        }

        /// <summary>
        /// Debug.Assert calls run only in debug builds, so release builds never perform these name
        /// checks.
        /// </summary>
        protected override void AfterInitialized()
        {
            System.Diagnostics.Debug.Assert(tblDevices.TableName == "tblDevices", "unexpected table name");
            System.Diagnostics.Debug.Assert(tblCertifications.TableName == "tblCertifications", "unexpected table name");
         }
    }
}
