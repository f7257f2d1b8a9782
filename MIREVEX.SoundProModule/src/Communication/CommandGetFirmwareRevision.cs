/*
 * Asks the meter for its firmware revision text.
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("QR")]
    public class CommandGetFirmwareRevision : SPCommand
    {
    }
}
