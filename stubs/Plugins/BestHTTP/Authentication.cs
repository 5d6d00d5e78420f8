// Stand-in for BestHTTP's SignalR authentication provider interface: it fills the headers
// that go with the connection's requests, so the server knows who connects.
using System.Collections.Generic;

namespace BestHTTP.SignalR.Authentication
{
    public interface IAuthenticationProvider
    {
        void PrepareRequest(IDictionary<string, string> headers);
    }
}
