// Stand-in for BestHTTP's SignalR Hub: client methods by name (one callback each) and calls of server methods.
using System;
using System.Collections.Generic;
using BestHTTP.SignalR.Messages;

namespace BestHTTP.SignalR.Hubs
{
    public delegate void OnMethodCallCallbackDelegate(Hub hub, MethodCallMessage methodCall);
    public delegate void OnMethodResultDelegate(Hub hub, ClientMessage originalMessage, ResultMessage result);
    public delegate void OnMethodFailedDelegate(Hub hub, ClientMessage originalMessage, FailureMessage error);

    public sealed class Hub
    {
        readonly Dictionary<string, OnMethodCallCallbackDelegate> callbacks = new Dictionary<string, OnMethodCallCallbackDelegate>(StringComparer.OrdinalIgnoreCase);

        public string Name { get; private set; }

        internal Connection Connection { get; set; }

        public Hub(string name) { Name = name; }

        /// <summary>Sets the callback for the server's calls of the method, replacing an earlier one.</summary>
        public void On(string method, OnMethodCallCallbackDelegate callback)
        {
            callbacks[method] = callback;
        }

        /// <summary>Calls the server method without waiting for its result.</summary>
        public void Call(string method, params object[] args)
        {
            Connection.Send(this, method, null, null, args);
        }

        /// <summary>Calls the server method; onResult or onFailed runs on the main thread when it ends.</summary>
        public void Call(string method, OnMethodResultDelegate onResult, OnMethodFailedDelegate onFailed, params object[] args)
        {
            Connection.Send(this, method, onResult, onFailed, args);
        }

        /// <summary>Runs the callback set for the server's call now (on the main thread).</summary>
        internal void Dispatch(MethodCallMessage message)
        {
            OnMethodCallCallbackDelegate callback;
            if (callbacks.TryGetValue(message.Method, out callback))
                callback(this, message);
        }
    }
}
