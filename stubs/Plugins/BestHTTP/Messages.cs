// Stand-in for BestHTTP's SignalR message classes: what the hub callbacks receive.
namespace BestHTTP.SignalR.Messages
{
    /// <summary>A call the client made to a hub method.</summary>
    public sealed class ClientMessage
    {
        public readonly Hubs.Hub Hub;
        public readonly string Method;
        public readonly object[] Args;

        public ClientMessage(Hubs.Hub hub, string method, object[] args)
        {
            Hub = hub;
            Method = method;
            Args = args;
        }
    }

    /// <summary>A call of a client method by the server.</summary>
    public sealed class MethodCallMessage
    {
        public string Hub { get; private set; }
        public string Method { get; private set; }
        public object[] Arguments { get; private set; }

        public MethodCallMessage(string hub, string method, object[] arguments)
        {
            Hub = hub;
            Method = method;
            Arguments = arguments;
        }
    }

    /// <summary>The value a hub method returned.</summary>
    public sealed class ResultMessage
    {
        public object ReturnValue { get; private set; }

        public ResultMessage(object returnValue) { ReturnValue = returnValue; }
    }

    /// <summary>The error a hub method call ended with.</summary>
    public sealed class FailureMessage
    {
        public string ErrorMessage { get; private set; }

        public FailureMessage(string errorMessage) { ErrorMessage = errorMessage; }
    }
}
