/*
 * Pairs a filter identifier with its display name and a Coordinate value; the constructor sets
 * only the name and identifier, so Coordinate stays zero until assigned.
 */
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.SoundProModule
{
    public class SpectralFilterNames
    {
        public FilterIDs FilterID
        {
            get;
            set;
        }
        public string FilterName
        {
            get;
            set;
        }
        public double Coordinate
        {
            get;
            set;
        }

        public SpectralFilterNames(string name, FilterIDs filterID)
        {
            FilterName = name;
            FilterID = filterID;
        }
    }
}
