/*
 * Receiver contract; the mediator calls these hooks and delivers messages through ProcessMessage.
 */
namespace MIREVEX.Mediator
{
    using System;

    public interface IHandleMessages
    {
        bool OnRegistered(Type clientType);
        bool OnUnregistered(Type clientType);
        void ProcessMessage(CommandObject command);
    }
}
