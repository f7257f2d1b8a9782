/*
 * Asks the meter for its state (2 is stopped); the reply is the state number in decimal.
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("QM")]
    public class CommandQueryMeterState : SPCommand
    {
    }
}
