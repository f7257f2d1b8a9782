using System;
using System.Collections.Generic;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;

using MIREVEX.CommonClasses;
using MIREVEX.BaseDAL.DataCombiners;
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// Contains the information that is used to describe all of the objects
    /// used in implementing a single vertical axis in the real time graph.
    /// </summary>
    public class GraphStorage
    {
        /// <summary>
        /// Name of the graph based on the measurement base name
        /// and additional identifying information.
        /// </summary>
        public String Name;

        /// <summary>
        /// Raw text of the base measurement name
        /// </summary>
        public String Text;

        /// <summary>
        /// Used for titling the vertical axis.
        /// </summary>
        public String AxisTitle;

        /// <summary>
        /// The vertical axis on which the information is displayed.
        /// </summary>
        public VerticalAxis Axis;

        /// <summary>
        /// The color used for drawing the line on the graph and
        /// for labelling the axis.
        /// </summary>
        public System.Windows.Media.Color LineColor;

        /// <summary>
        /// The line graph element that draws the plot line for the measurement values.
        /// </summary>
        public LineGraph Graph;

        /// <summary>
        /// The marker element that identifies the individual measurement values.
        /// </summary>
        public LineAndMarker<ElementMarkerPointsGraph> Marker;

        /// <summary>
        /// A list of points showing references to individual points in the
        /// plot line data.
        /// </summary>
        public IndexedPoint[] PointList;

        /// <summary>
        /// Measurement value data for this graph.
        /// </summary>
        public EnumerableDataSource<IndexedPoint> PointData;

        /// <summary>
        /// Measurement flag data for this graph.
        /// </summary>
        public EnumerableDataSource<SampledLogData> FlagData;

        /// <summary>
        /// If this graph is selected in the chart, this object contains
        /// the details about the selected series within this graph.
        /// </summary>
        public SelectedSeries SelectedSeries;

        /// <summary>
        /// Method for releasing the objects created for this graph.  Used when graphs
        /// are being removed.
        /// </summary>
        public void CleanUp()
        {
            PointList = null;
            FlagData = null;
            Graph = null;
            Marker = null;
            Axis = null;
            PointData = null;
            SelectedSeries = null;
        }

        /// <summary>
        /// Method for clearing the list of points that are selected in the graph.
        /// </summary>
        public void ClearSelections() 
        {
            if (PointList == null) 
            {
                return;
            }

            for (int i = 0; i < PointList.Length; i++)
            {
                PointList[i].IsSelected = false;
            }
        }

        /// <summary>
        /// A method for filling in the point collection that contains the reference points
        /// for the logging data read from the data logger.  This keeps track of acutal values and
        /// gaps in the log data.  The method also looks for individual flags in the sampled data
        /// and makes a second list of those items for later processing.
        /// Note that the method both returns the flag list and fills in the PointList field
        /// as a side effect.
        /// </summary>
        /// <param name="logData">Collection of values read from the data logger for a specific
        /// measurement base</param>
        /// <returns>A collection of flags that were mixed in with the individual samples from
        /// the data logger</returns>
        public List<SampledLogData> SetupPoints(List<SampledLogData> logData)
        {
            List<SampledLogData> flagList = new List<SampledLogData>();
            PointList = new IndexedPoint[logData.Count];
            int index = 0;

            for (int i = 0; i < logData.Count; i++)
            {
                SampledLogData item = logData[i];
                int point = index;

                // This is an undesireable condition in that the list of
                // points is being created without knowing if there
                // are holes in the data.  What is needed is the list
                // of points that can be used to identify the actual
                // data points in the line graph's data points list
                // which will potentially have fewer data points.
                if (!Double.IsNaN(item.Value))
                {
                    index += 1;
                }
                else
                {
                    point = -1;
                }

                if (item.Flag != DataLoggingFlags.DLF_DATA_NONE)
                {
                    flagList.Add(item);
                }

                PointList[i] = new IndexedPoint(item.TimeStamp, item.Value, point);
            }

            return flagList;
        }
    }
}
