/*
 * Holds the sound curve setup as eighteen one-byte codes and moves them through an SESFieldStream.
 * The same Transfer call serves both reading and writing, so the order of its calls is the record
 * layout.
 */
namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// The sound curve setup: mode (0 off, 1 survey, 2 evaluation), curve type (0 NC, 1 PNC, 2 NCB,
    /// 3 NR, 4 RC, 5 captured, 6 ANSI audiometric, 7 OSHA audiometric), and per type the criterion and the
    /// evaluation method (0 tangency, 1 ANSI S12.2).
    /// </summary>
    public class SoundCurveConfigObject : SESObject
    {
        #region Public fields
        /// <summary>
        /// Mode selects off, survey or evaluation. Type picks which of the eight curve types the
        /// per-type Criterion and Eval fields below are used with.
        /// </summary>
        public byte Mode;
        public byte Type;
        public byte CriterionNC;
        public byte CriterionPNC;
        public byte CriterionNCB;
        public byte CriterionNR;
        public byte CriterionRC;
        public byte CriterionCaptured;
        public byte CriterionANSI;
        public byte CriterionOSHA;
        /// <summary>
        /// One evaluation method code per curve type, 0 for tangency or 1 for ANSI S12.2. The
        /// Criterion fields above likewise keep one value per type.
        /// </summary>
        public byte EvalNC;
        public byte EvalPNC;
        public byte EvalNCB;
        public byte EvalNR;
        public byte EvalRC;
        public byte EvalCaptured;
        public byte EvalAudiometric;
        public byte EvalOSHA;
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.SoundCurveConfig; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            // Moving or dropping any of these calls shifts every later byte, so records written
            // before would load into the wrong fields.
            stream.Byte(ref Mode);
            stream.Byte(ref Type);
            stream.Byte(ref CriterionNC);
            stream.Byte(ref CriterionPNC);
            stream.Byte(ref CriterionNCB);
            stream.Byte(ref CriterionNR);
            stream.Byte(ref CriterionRC);
            stream.Byte(ref CriterionCaptured);
            stream.Byte(ref CriterionANSI);
            stream.Byte(ref CriterionOSHA);
            stream.Byte(ref EvalNC);
            stream.Byte(ref EvalPNC);
            stream.Byte(ref EvalNCB);
            stream.Byte(ref EvalNR);
            stream.Byte(ref EvalRC);
            stream.Byte(ref EvalCaptured);
            stream.Byte(ref EvalAudiometric);
            stream.Byte(ref EvalOSHA);
        }
        #endregion
    }
}
