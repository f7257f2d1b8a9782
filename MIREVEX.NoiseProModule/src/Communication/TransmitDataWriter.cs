/*
 * Takes the memory image a dosimeter sent (#TD) and hands it on to be saved. The image starts with
 * the dosimeter's serial number (bytes 4-12) and its number of sessions (byte 15), followed by the
 * page of each session. The writer checks these and reports one step per session, then a last step
 * that carries the serial number and the image's bytes; a bad image raises WriteFailure instead, and
 * a write stopped by Dispose raises WriteCancelled.
 */
using System;
using System.Text;
using System.Threading;
using MIREVEX.Localizer;

namespace MIREVEX.NoiseProModule.Communication
{
    public class TransmitDataWriter : IDisposable
    {
        public delegate void StepCompletedHandler(int currentStep, int totalSteps, string msg, string serialNumber, byte[] data);
        public delegate void WriteFailureHandler(string msg);
        public delegate void WriteCancelledHandler();

        public event StepCompletedHandler StepCompleted;
        public event WriteFailureHandler WriteFailure;
        public event WriteCancelledHandler WriteCancelled;

        private const int SerialNumberPosition = 4;
        private const int SerialNumberLength = 9;
        private const int NumberOfSessionsPosition = 15;
        private const int FirstSessionPagePosition = 16;

        private DataDump _source;
        private volatile bool _cancelled;

        public void SetSource(DataDump source)
        {
            _source = source;
        }

        /// <summary>
        /// Writes on a pool thread, or on this one when waitForCompletion is set.
        /// </summary>
        public void BeginAsynchronousWrite(bool waitForCompletion)
        {
            _cancelled = false;
            DataDump source = _source;
            if (waitForCompletion)
            {
                Write(source);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(state => Write(source));
            }
        }

        public void Dispose()
        {
            _cancelled = true;
        }

        private void Write(DataDump source)
        {
            try
            {
                if (source == null || source.RawBytes == null || source.DataSize < FirstSessionPagePosition
                    || source.DataSize > source.RawBytes.Length)
                {
                    RaiseFailure("The dosimeter sent no session data.");
                    return;
                }

                byte[] data = new byte[source.DataSize];
                Array.Copy(source.RawBytes, data, data.Length);

                string serialNumber = Encoding.ASCII.GetString(data, SerialNumberPosition, SerialNumberLength);
                NoiseProMessages.ValidateSerialNumberFormat(serialNumber);

                int sessions = data[NumberOfSessionsPosition];
                if (sessions == 0)
                {
                    RaiseFailure(MIREVEXLocalizer.TranslateString("NoSessionData"));
                    return;
                }
                if (data.Length < FirstSessionPagePosition + 2 * sessions)
                {
                    RaiseFailure("The session data of " + serialNumber + " is incomplete.");
                    return;
                }

                int totalSteps = sessions + 1;
                for (int session = 1; session <= sessions; session++)
                {
                    if (_cancelled)
                    {
                        if (WriteCancelled != null)
                        {
                            WriteCancelled();
                        }
                        return;
                    }
                    RaiseStep(session, totalSteps, string.Format("{0}: {1} {2} / {3}", serialNumber,
                        MIREVEXLocalizer.TranslateString("Session"), session, sessions), serialNumber, null);
                }

                RaiseStep(totalSteps, totalSteps, serialNumber + ": " + MIREVEXLocalizer.TranslateString("Complete!"),
                    serialNumber, data);
            }
            catch (Exception ex)
            {
                RaiseFailure(ex.Message);
            }
        }

        private void RaiseStep(int currentStep, int totalSteps, string msg, string serialNumber, byte[] data)
        {
            if (StepCompleted != null)
            {
                StepCompleted(currentStep, totalSteps, msg, serialNumber, data);
            }
        }

        private void RaiseFailure(string msg)
        {
            if (WriteFailure != null)
            {
                WriteFailure(msg);
            }
        }
    }
}
