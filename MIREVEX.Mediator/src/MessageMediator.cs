/*
 * Singleton publish/subscribe hub that keeps a list of IHandleMessages clients for each command
 * type and delivers each sent command to them asynchronously. SendMessage copies the shared
 * dispatch function into a fresh BackgroundTaskManager, so lookup runs on a BackgroundWorker
 * thread. That function locks the handler table, finds the list for the command's exact runtime
 * type, and starts each handler's ProcessMessage without waiting. Register, Unregister and
 * dispatch all lock the same dictionary, and exceptions from client hooks or from starting
 * delivery are swallowed.
 */
namespace MIREVEX.Mediator
{
    using System;
    using System.Collections.Generic;

    public class MessageMediator
    {
        /// <summary>
        /// Keyed by exact command type; a lookup of an unknown type adds an empty list, and keys
        /// are never removed.
        /// </summary>
        private Dictionary<Type, List<IHandleMessages>> _handlers = new Dictionary<Type, List<IHandleMessages>>();
        private static MessageMediator _instance;
        /// <summary>
        /// Lock for lazy creation of the singleton in Instance.
        /// </summary>
        private static string _syncRoot = "SyncRoot";
        private BackgroundTaskManager<CommandObject, bool> _worker;

        private MessageMediator()
        {
            // Dispatch logic shared by every SendMessage call; it always returns true, and the
            // completion callback ignores that result.
            Func<CommandObject, bool> func = delegate (CommandObject command) {
                lock (this._handlers)
                {
                    List<IHandleMessages> commandList = this.LocateCommandList(command.GetType());
                    foreach (IHandleMessages handler in commandList)
                    {
                        ProcessMessageDelegate processAllMessages = new ProcessMessageDelegate(handler.ProcessMessage);
                        try
                        {
                            // BeginInvoke returns without waiting, so handlers run concurrently
                            // and may still be running after the lock is released; the catch only
                            // covers failure to start the call.
                            processAllMessages.BeginInvoke(command, null, null);
                        }
                        catch
                        {
                        }
                    }
                }
                return true;
            };
            // Template holding the dispatch function; SendMessage copies its delegates instead of
            // running this instance, so each message gets its own worker.
            BackgroundTaskManager<CommandObject, bool> manager = new BackgroundTaskManager<CommandObject, bool>();
            manager.TaskFunc = func;
            manager.CompletionAction = result =>
            {
            };

            this._worker = manager;
        }

        /// <summary>
        /// Matches IHandleMessages.ProcessMessage so a handler can be started asynchronously with
        /// BeginInvoke.
        /// </summary>
        private delegate void ProcessMessageDelegate(CommandObject command);

        public static MessageMediator Instance
        {
            get
            {
                // Locked on every read, even after creation, so two threads never each construct
                // an instance.
                lock (_syncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new MessageMediator();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Callers must hold the _handlers lock, since a miss adds a new entry; for example,
        /// unregistering from a never-used type creates an empty list for it.
        /// </summary>
        private List<IHandleMessages> LocateCommandList(Type commandType)
        {
            List<IHandleMessages> list = null;
            this._handlers.TryGetValue(commandType, out list);
            if (list == null)
            {
                list = new List<IHandleMessages>();
                this._handlers.Add(commandType, list);
            }
            return list;
        }

        /// <summary>
        /// messageType must not be null, because the dictionary lookup throws on a null key.
        /// </summary>
        public bool Register(IHandleMessages client, Type messageType)
        {
            if (client == null)
            {
                return false;
            }
            lock (this._handlers)
            {
                List<IHandleMessages> commandList = this.LocateCommandList(messageType);
                // A duplicate registration is ignored and OnRegistered is not called again, but
                // the method still returns true.
                if (!commandList.Contains(client))
                {
                    commandList.Add(client);
                    try
                    {
                        client.OnRegistered(messageType);
                    }
                    catch
                    {
                    }
                }
            }
            return true;
        }

        private void RemoveClientFromType(Type commandType, IHandleMessages client)
        {
            List<IHandleMessages> commandList = this.LocateCommandList(commandType);
            // Removing a client absent from the list does nothing, yet OnUnregistered is still
            // called for that type.
            commandList.Remove(client);
            try
            {
                client.OnUnregistered(commandType);
            }
            catch
            {
            }
        }

        public bool SendMessage(CommandObject command)
        {
            if (command == null)
            {
                return false;
            }
            // A new worker per message lets several sends run at once, so the dispatch order
            // between messages is not fixed; true is returned once dispatch starts, before any
            // handler runs.
            BackgroundTaskManager<CommandObject, bool> worker = new BackgroundTaskManager<CommandObject, bool>();
            worker.TaskFunc = this._worker.TaskFunc;
            worker.CompletionAction = this._worker.CompletionAction;
            worker.WorkerArgument = command;
            worker.RunBackgroundTask();
            return true;
        }

        public bool Unregister(IHandleMessages client, Type messageType)
        {
            if (client == null)
            {
                return false;
            }
            lock (this._handlers)
            {
                // A null type removes the client from every registered type and calls
                // OnUnregistered once per type, even where it was not listed; enumeration stays
                // valid because each key already exists, so LocateCommandList adds nothing.
                if (messageType != null)
                {
                    this.RemoveClientFromType(messageType, client);
                }
                else
                {
                    foreach (KeyValuePair<Type, List<IHandleMessages>> pair in this._handlers)
                    {
                        this.RemoveClientFromType(pair.Key, client);
                    }
                }
            }
            return true;
        }
    }
}
