using System.Collections.Generic;
using BestHTTP.SignalR.Authentication;

namespace ServerlessBackend.Common
{
	/// <summary>
	/// Tells the server the app key and the user id of the connection.
	/// </summary>
	internal class AuthenticationProvider : IAuthenticationProvider
	{
		private readonly string appKey;
		private readonly string userId;

		public AuthenticationProvider(string appKey, string userId)
		{
			this.appKey = appKey;
			this.userId = userId;
		}

		/// <summary>
		/// Runs for each request, sending the app key and user id fixed when this provider was
		/// built.
		/// </summary>
		public void PrepareRequest(IDictionary<string, string> headers)
		{
			headers["AppKey"] = appKey;
			headers["UserId"] = userId;
		}
	}
}
