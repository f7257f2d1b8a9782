/*
 * Checks MessageMediator delivery: a Handler registered for UnitsChangedCommand receives that
 * exact command object, gets no other command type, and gets nothing after Unregister. The handler
 * stores the command and signals an AutoResetEvent, which the test waits on with a timeout.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MIREVEX.Mediator;
using Xunit;

namespace MIREVEX.Tests
{
    public class MediatorTests
    {
        private class Handler : IHandleMessages
        {
            /// <summary>
            /// AutoResetEvent clears itself after a successful wait, so each later WaitOne succeeds
            /// only on a new delivery.
            /// </summary>
            public readonly AutoResetEvent Received = new AutoResetEvent(false);
            public CommandObject LastCommand;

            public bool OnRegistered(Type clientType) { return true; }
            public bool OnUnregistered(Type clientType) { return true; }

            public void ProcessMessage(CommandObject command)
            {
                LastCommand = command;
                Received.Set();
            }
        }

        [Fact]
        public void CommandReachesItsRegisteredHandlerAndNoLongerAfterUnregister()
        {
            var handler = new Handler();
            var mediator = MessageMediator.Instance;
            mediator.Register(handler, typeof(UnitsChangedCommand));

            var command = new UnitsChangedCommand(new List<string> { "Temperature" });
            Assert.True(mediator.SendMessage(command));
            // The test waits up to 5 seconds, so delivery need not happen on the sending thread.
            Assert.True(handler.Received.WaitOne(5000));
            Assert.Same(command, handler.LastCommand);

            mediator.SendMessage(new LanguageChangedCommand("en-US", "fr-FR"));
            // A command type the handler did not register for must not reach it within half a
            // second.
            Assert.False(handler.Received.WaitOne(500));

            mediator.Unregister(handler, typeof(UnitsChangedCommand));
            mediator.SendMessage(new UnitsChangedCommand(new List<string>()));
            Assert.False(handler.Received.WaitOne(500));
        }
    }
}
