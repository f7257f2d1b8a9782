/*
 * Decides whether the selected studies may be taken together with the sessions above them. It
 * yields true only when every selected item is a RawStudyInfo and each one sits in some session
 * other than the first. values[0] must be the selection as an ObservableCollection<object> and
 * values[1] must be the SessionList. Any other type, a null or an empty selection gives false.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Windows;

namespace MIREVEX.BaseModule.Dialogs.Converters
{
    [ValueConversion(typeof(object[]), typeof(bool))]
    public class IsStudyAndMoreSessionsAboveConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            
            bool result = false;
            ObservableCollection<object> selectedStudies = values[0] as ObservableCollection<object>;
            SessionList sessions=values[1] as SessionList;
            if (selectedStudies != null && selectedStudies.Count > 0 && sessions!=null)
            {
                //FIRST CHECK IF SELECTED STUDIES ARE ALL fromDB RawStudyInfo
                bool allSelectedItemsRawStudyInfo = true;foreach (object item in selectedStudies){
                    RawStudyInfo rsi = item as RawStudyInfo;
                    if (rsi == null){allSelectedItemsRawStudyInfo = false;break;}}

                if (allSelectedItemsRawStudyInfo)
                {//checks are study selected...but in sessions and study is not first study in session 
                  //so we can select "study and more sessions above"
                    int count = 0; bool found = true;

                    // Example: three selected studies found in sessions 2, 2 and 3 give a count of
                    // 3 and true. If the second one is in session 0, found turns false and the
                    // inner break ends its scan. The loop condition then skips the third study, so
                    // count stays below three.
                    for (int si = 0; si < selectedStudies.Count && found!=false; si++)
                    {
                        for (int i = 0; i < sessions.Count; i++)
                        {
                            if (sessions[i].Studies != null && sessions[i].Studies.Contains((RawStudyInfo)selectedStudies[si]))
                            {
                                if (i > 0) count++;
                                else
                                {
                                    found = false;//means some study is in first session, so sorry, we dont allow that
                                    break;
                                }
                            }
                        }
                    }
                    // A study found in no session adds nothing to count, so it also makes the
                    // result false.
                    if (count == selectedStudies.Count) result = true;
                }

            }
                //need

                //1. count of selected studies that ARE IN session different from first session
                //2. must be all selected studies in sessions 



            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
