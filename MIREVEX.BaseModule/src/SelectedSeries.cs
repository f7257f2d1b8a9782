/*
 * Plain data holder for one selected series: its panel, name, meter, line color, log data streams
 * with a list of integer point starts, an editable flag, and numeric settings such as criterion
 * level, exchange rate, floor and rates.
 */
using System.Collections.Generic;
using MIREVEX.BaseDAL;
using System.Windows.Media;

namespace MIREVEX.BaseModule
{
    public class SelectedSeries
    {
        public PanelInformation PanelInfo;
        public string Name;
        public List<int> PointStart = new List<int>();
        public List<LogDataStream> StreamList = new List<LogDataStream>();
        public int Meter;
        public Color LineColor;
        public double CriterionLevel;
        public int ExchangeRate;
        public double Floor;
        public double ProjectedTimeSeconds;
        public double LogRate; //Approximate logging rate
        public double CountRate;
        public bool IsEditable;
    }
}
