/*
 * Writes a curve's band levels in dB into one of the meter's sound curve slots (1 to 4), sent as
 * SSC<index>, then the levels separated by commas; the meter answers OKAY.
 */
using System;
using System.Globalization;
using System.Linq;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("SSC<index>,<values>")]
    public class CommandSetSoundCurve : SPCommand
    {
        private int index;
        private double[] values;

        public CommandSetSoundCurve(int Index, double[] Values)
        {
            this.index = Index;
            this.values = Values;
        }

        public override string SendCommand
        {
            get
            {
                return base.SendCommand.Replace("<index>", index.ToString())
                    .Replace("<values>", string.Join(",", values.Select(v => v.ToString("0.0", CultureInfo.InvariantCulture))));
            }
        }

        public override bool VerifyReceiveData()
        {
            return ConvertBytesToString(ReceiveData).IndexOf("OKAY") > -1;
        }
    }
}
