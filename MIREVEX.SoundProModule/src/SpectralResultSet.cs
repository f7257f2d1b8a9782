/*
 * Groups a list of spectral results with their minimum and maximum dB values.
 */
using System.Collections.Generic;

namespace MIREVEX.SoundProModule
{
    public class SpectralResultSet
    {
        public List<SpectralResults> Results;
        public double MinDb;
        public double MaxDb;
    }
}
