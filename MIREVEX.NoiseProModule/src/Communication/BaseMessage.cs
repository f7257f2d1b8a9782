/*
 * A command for a dosimeter: its text and its message type (NoiseProMessages builds them).
 */
namespace MIREVEX.NoiseProModule.Communication
{
    public struct BaseMessage
    {
        public string Command;
        public NoiseProMessageType MsgType;
    }
}
