using MIREVEX.CommonClasses.Enumerations;
using MIREVEX.Controls;
using MIREVEX.Localizer;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows;

namespace MIREVEX.Dialogs
{
    /// <summary>
    /// Dialogs which are common to more than one operation are placed here.
    /// </summary>
    public static class CommonUserInputDialogs
    {
        /// <summary>
        /// There are two operations available on a Date, Time, or Range data view chosen
        /// while doing a File Export.  Ask the user which one he/she wants.
        /// </summary>
        /// <returns></returns>
        public static DataViewTabPage FindDesiredOperationFromUser(string title)
        {
            DataViewTabPage DesiredOperation = DataViewTabPage.DVTP_Analyze;

            var buttonLabels = new Dictionary<QMessageBoxResult, string>();
            buttonLabels.Add(QMessageBoxResult.Yes,MIREVEXLocalizer.TranslateString("Analyze"));
            buttonLabels.Add(QMessageBoxResult.No,MIREVEXLocalizer.TranslateString("Report"));
            // get the users choics
            if (QMessageBoxResult.No == QMessageBox.Show(
                MIREVEXLocalizer.TranslateString("Select operation."), // msg
                title, // caption
                QMessageBoxButton.YesNo,  // buttons
                QMessageBoxImage.Question, // image style
                QMessageBoxResult.Yes, // default
                buttonLabels))
            {
                DesiredOperation = DataViewTabPage.DVTP_BasicReport;
            }

            return DesiredOperation;
        }
 
    }

}
