/*
 * Decides whether the selected studies may be taken together with the sessions below them, the
 * counterpart of the check above. It yields true only when every selected item is a RawStudyInfo
 * and each one lies in a session other than the last. It reads the same two binding values, the
 * selection and the SessionList. A wrong type, a null or an empty selection returns false.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace MIREVEX.BaseModule.Dialogs.Converters
{
    [ValueConversion(typeof(object[]), typeof(bool))]
    public class IsStudyAndMoreSessionsBelowConverter : IMultiValueConverter
    {
        #region IValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool result = false;
            ObservableCollection<object> selectedStudies = values[0] as ObservableCollection<object>;
            SessionList sessions = values[1] as SessionList;
            if (selectedStudies != null && selectedStudies.Count > 0 && sessions != null)
            {
                //FIRST CHECK IF SELECTED STUDIES ARE ALL fromDB RawStudyInfo
                bool allSelectedItemsRawStudyInfo = true; foreach (object item in selectedStudies)
                {
                    RawStudyInfo rsi = item as RawStudyInfo;
                    if (rsi == null) { allSelectedItemsRawStudyInfo = false; break; }
                }

                if (allSelectedItemsRawStudyInfo)
                {//checks are study selected...but in sessions and study is not last study in session 
                    //so we can select "study and more sessions below"
                    int count = 0; bool found = true;

                    for (int si = 0; si < selectedStudies.Count && found != false; si++)
                    {
                        for (int i = 0; i < sessions.Count; i++)
                        {
                            if (sessions[i].Studies != null && sessions[i].Studies.Contains((RawStudyInfo)selectedStudies[si]))
                            {
                                // sessions.Count-1 is the last index, so with a single session
                                // every study is in the last one and the result is false. With
                                // four sessions, hits in sessions 0 to 2 count, and a hit in
                                // session 3 stops the scan.
                                if (i < sessions.Count-1) count++;
                                else
                                {
                                    found = false;//means some study is in last session, so sorry, we dont allow that
                                    break;
                                }
                            }
                        }
                    }
                    // count must equal the selection size, so a study that is in no session also
                    // gives false.
                    if (count == selectedStudies.Count) result = true;
                }

            }



            return result;
            
        }

        /// <summary>
        /// No reverse conversion: returns null for any input.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
