// Stand-in for BestHTTP's SignalR Connection, handing on to the served Microsoft.AspNetCore.SignalR.Client.
// The hub is reached at <uri>/<hub name>. Server calls, call results and the connection's events reach
// project code on the main thread (UnityEngine.Engine.Post) in the order they arrived, connected first.
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.SignalR.Authentication;
using BestHTTP.SignalR.Hubs;
using BestHTTP.SignalR.Messages;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.SignalR.Protocol;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using Hub = BestHTTP.SignalR.Hubs.Hub;

namespace BestHTTP.SignalR
{
    public delegate void OnConnectedDelegate(Connection connection);
    public delegate void OnClosedDelegate(Connection connection);
    public delegate void OnErrorDelegate(Connection connection, string error);

    public sealed class Connection
    {
        sealed class PendingCall
        {
            public ClientMessage Message;
            public OnMethodResultDelegate OnResult;
            public OnMethodFailedDelegate OnFailed;
        }

        /// <summary>Marks an argument list with the id under which the call's result comes back.</summary>
        sealed class CallId
        {
            public string Id;
        }

        readonly Hub hub;
        readonly ConcurrentDictionary<string, PendingCall> pending = new ConcurrentDictionary<string, PendingCall>();
        HubConnection hubConnection;
        int lastCallId;
        int connectedPosted;

        public Uri Uri { get; private set; }
        public IAuthenticationProvider AuthenticationProvider { get; set; }

        public event OnConnectedDelegate OnConnected;
        public event OnClosedDelegate OnClosed;
        public event OnErrorDelegate OnError;

        /// <summary>A connection to the server at uri for the hub (the library uses one hub per connection).</summary>
        public Connection(Uri uri, params Hub[] hubs)
        {
            Uri = uri;
            // Only the first hub is kept and given this connection; any further hubs are ignored,
            // and an empty list throws here. BestHTTP's Connection, by contrast, keeps and wires
            // up every hub it is given.
            hub = hubs[0];
            hub.Connection = this;
        }

        public void Open()
        {
            var headers = new Dictionary<string, string>();
            if (AuthenticationProvider != null)
                AuthenticationProvider.PrepareRequest(headers);

            var builder = new HubConnectionBuilder().WithUrl(Uri.ToString().TrimEnd('/') + "/" + hub.Name, options =>
            {
                foreach (var header in headers)
                    options.Headers[header.Key] = header.Value;
            });
            builder.Services.AddSingleton<IHubProtocol>(new ArrivalProtocol(this));
            var connection = hubConnection = builder.Build();
            connection.Closed += error =>
            {
                Engine.Post(() =>
                {
                    if (error != null && OnError != null)
                        OnError(this, error.Message);
                    if (OnClosed != null)
                        OnClosed(this);
                });
                return Task.CompletedTask;
            };

            Task.Run(async () =>
            {
                try
                {
                    await connection.StartAsync();
                    PostConnected();
                }
                catch (Exception e)
                {
                    Engine.Post(() =>
                    {
                        if (OnError != null)
                            OnError(this, e.Message);
                        if (OnClosed != null)
                            OnClosed(this);
                    });
                }
            });
        }

        public void Close()
        {
            if (hubConnection != null)
                hubConnection.StopAsync();
        }

        void PostConnected()
        {
            if (Interlocked.Exchange(ref connectedPosted, 1) == 0)
                Engine.Post(() =>
                {
                    if (OnConnected != null)
                        OnConnected(this);
                });
        }

        internal void Send(Hub hub, string method, OnMethodResultDelegate onResult, OnMethodFailedDelegate onFailed, object[] args)
        {
            var message = new ClientMessage(hub, method, args);
            string id = null;
            if (onResult != null || onFailed != null)
            {
                id = "c" + Interlocked.Increment(ref lastCallId);
                pending[id] = new PendingCall { Message = message, OnResult = onResult, OnFailed = onFailed };
                args = new object[] { new CallId { Id = id } }.Concat(args).ToArray();
            }

            Task send;
            try
            {
                send = hubConnection.SendCoreAsync(method, args);
            }
            catch (Exception e)
            {
                send = Task.FromException(e);
            }
            send.ContinueWith(t =>
            {
                PendingCall call;
                if (t.IsFaulted && id != null && pending.TryRemove(id, out call))
                    Engine.Post(() => Failed(call, t.Exception.GetBaseException().Message));
            });
        }

        void Failed(PendingCall call, string error)
        {
            if (call.OnFailed != null)
                call.OnFailed(hub, call.Message, new FailureMessage(error));
        }

        /// <summary>A server call or a call's completion, as it arrives (on the receiving thread).</summary>
        void Arrived(JObject json)
        {
            PostConnected();
            if ((int)json["type"] == 1)
            {
                var arguments = ((JArray)json["arguments"]).Select(ToPlain).ToArray();
                var message = new MethodCallMessage(hub.Name, (string)json["target"], arguments);
                Engine.Post(() => hub.Dispatch(message));
                return;
            }

            PendingCall call;
            if (!pending.TryRemove((string)json["invocationId"], out call))
                return;
            var error = (string)json["error"];
            if (error != null)
                Engine.Post(() => Failed(call, error));
            else
            {
                var result = new ResultMessage(ToPlain(json["result"]));
                Engine.Post(() =>
                {
                    if (call.OnResult != null)
                        call.OnResult(hub, call.Message, result);
                });
            }
        }

        /// <summary>Received JSON as plain values: dictionaries, lists, strings, bools, null, long and double.</summary>
        static object ToPlain(JToken token)
        {
            if (token == null)
                return null;
            switch (token.Type)
            {
                case JTokenType.Object:
                    return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
                case JTokenType.Array:
                    return token.Select(ToPlain).ToList();
                case JTokenType.Integer:
                    return token.Value<long>();
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return token.ToString();
            }
        }

        /// <summary>
        /// The JSON hub protocol, except that server calls and call completions are handed to the connection
        /// as they are read (so any method name is taken, whatever callbacks are set yet), and that calls
        /// marked with a CallId go out with that invocation id.
        /// </summary>
        sealed class ArrivalProtocol : IHubProtocol
        {
            const byte RecordSeparator = 0x1e;
            readonly Connection connection;
            readonly NewtonsoftJsonHubProtocol inner;

            public ArrivalProtocol(Connection connection)
            {
                this.connection = connection;
                var options = new NewtonsoftJsonHubProtocolOptions();
                options.PayloadSerializerSettings.ContractResolver = new DefaultContractResolver();
                options.PayloadSerializerSettings.DateParseHandling = DateParseHandling.None;
                inner = new NewtonsoftJsonHubProtocol(Options.Create(options));
            }

            public string Name { get { return inner.Name; } }
            public int Version { get { return inner.Version; } }
            public TransferFormat TransferFormat { get { return inner.TransferFormat; } }

            public bool IsVersionSupported(int version) { return inner.IsVersionSupported(version); }

            public bool TryParseMessage(ref ReadOnlySequence<byte> input, IInvocationBinder binder, out HubMessage message)
            {
                var reader = new SequenceReader<byte>(input);
                ReadOnlySequence<byte> payload;
                if (!reader.TryReadTo(out payload, RecordSeparator))
                {
                    message = null;
                    return false;
                }
                var record = input.Slice(0, reader.Position);
                input = input.Slice(reader.Position);

                var text = Encoding.UTF8.GetString(payload.ToArray());
                var json = JObject.Load(new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None });
                var type = (int?)json["type"];
                if (type == 1 || type == 3)
                {
                    connection.Arrived(json);
                    message = PingMessage.Instance;
                    return true;
                }
                return inner.TryParseMessage(ref record, binder, out message);
            }

            public void WriteMessage(HubMessage message, IBufferWriter<byte> output)
            {
                inner.WriteMessage(WithCallId(message), output);
            }

            public ReadOnlyMemory<byte> GetMessageBytes(HubMessage message)
            {
                return inner.GetMessageBytes(WithCallId(message));
            }

            static HubMessage WithCallId(HubMessage message)
            {
                var invocation = message as InvocationMessage;
                if (invocation == null || invocation.Arguments.Length == 0 || !(invocation.Arguments[0] is CallId))
                    return message;
                return new InvocationMessage(((CallId)invocation.Arguments[0]).Id, invocation.Target, invocation.Arguments.Skip(1).ToArray());
            }
        }
    }
}
