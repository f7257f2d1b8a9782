/*
 * Reads one of the meter's sound curve slots (1 to 4); the reply is the curve's band levels in dB,
 * separated by commas. FormatReceiveData gives them as double[].
 */
using System;
using System.Globalization;
using System.Linq;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("GSC<index>")]
    public class CommandGetSoundCurve : SPCommand
    {
        private int index;

        public CommandGetSoundCurve(int Index)
        {
            this.index = Index;
        }

        public override string SendCommand
        {
            get { return base.SendCommand.Replace("<index>", index.ToString()); }
        }

        public override int ReadSize
        {
            get { return 512; }
        }

        public override bool VerifyReceiveData()
        {
            double value;
            return base.FormatReceiveData().ToString().Split(',').All(v => double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out value));
        }

        public override object FormatReceiveData()
        {
            return base.FormatReceiveData().ToString().Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        }
    }
}
