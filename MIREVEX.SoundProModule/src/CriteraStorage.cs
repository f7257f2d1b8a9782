/*
 * What a criteria curves panel keeps between refreshes: the curve types offered, the curve objects
 * made so far and the one in use, the measured band levels (11 octaves and 33 third octaves), the
 * curve captured in the study, and the colours of the matching and measured curves.
 */
using System.Collections.Generic;
using System.Windows.Media;
using MIREVEX.SoundProModule.CurveObjects;
using MIREVEX.SoundProModule.Enumerations;

namespace MIREVEX.SoundProModule
{
    public class CriteraStorage
    {
        public static Color MatchCurveColor = Colors.Red;
        public static Color SelectedCurveColor = Colors.Blue;

        public CriteraStorage()
        {
            CurveAttributes = new List<CurveTypeAttribute>();
            CriteriaCurveList = new List<CurveBase>();
            CurveData = new double[11];
            CurveData13 = new double[33];
        }

        public List<CurveTypeAttribute> CurveAttributes { get; set; }

        public List<CurveBase> CriteriaCurveList { get; set; }

        public CurveBase CriteriaCurve { get; set; }

        /// <summary>
        /// The type of the curve in use, as the session stores it.
        /// </summary>
        public SoundCurveTypeIDs SessionType { get; set; }

        public double[] CurveData { get; set; }

        public double[] CurveData13 { get; set; }

        public Captured StudyCaptured { get; set; }
    }
}
