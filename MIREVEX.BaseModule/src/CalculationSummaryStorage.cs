using System;
using System.Collections.Generic;
using System.Linq;

using MIREVEX.CommonClasses;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseDAL.DataCombiners;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// This class is a storage class created for returning the report
    /// and available report calculations data structures from
    /// a utility method.  This data structure also provides an accessor
    /// method that was implemented to wrap creation of lists within
    /// this class.  The method may not be useful except to create the 
    /// list when it doesn't exist already.
    /// </summary>
    public class CalculationSummaryStorage
    {
        /// <summary>
        /// Constant representing the value at total entry in the summary
        /// storage object.
        /// </summary>
        public const Int32 TotalPos = 0;
        /// <summary>
        /// Constant representing the value at the excluded entry in  the
        /// summary storage object.
        /// </summary>
        public const Int32 ExcludedPos = 1;
        /// <summary>
        /// Constant representing the value at the range start entry in the
        /// summary storage object.
        /// </summary>
        public const Int32 RangeStartPos = 2;

        /// <summary>
        /// Accessor method for the data in this little structure.
        /// </summary>
        /// <param name="index">Index of the  string array being
        /// accessed.</param>
        /// <returns>A list of strings</returns>
        public List<string> GetTitles(Int32 index)
        {
            if(_titles.Count <= index)
            {
                //we don't have the right number of entries in the list
                //so I need to adjust it now.
                for(Int32 i = _titles.Count; i <= index; ++i)
                {
                    _titles.Add(new List<string>());
                }
            }

            return _titles[index];
        }

        /// <summary>
        /// Storage for the titles
        /// </summary>
        private List<List<String>> _titles = new List<List<string>>();
    }

}
