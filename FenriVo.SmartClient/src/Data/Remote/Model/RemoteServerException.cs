/*
 * Reports a failed HTTP exchange, keeping the response and raw error body; the public constructors
 * differ only in where the message comes from.
 */
using System;
using System.Net.Http;

using JetBrains.Annotations;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	[PublicAPI]
	public class RemoteServerException: Exception
	{
		/// <summary>
		/// Uses the HTTP reason phrase as the message.
		/// </summary>
		public RemoteServerException(HttpResponseMessage response,
									string rawError)
			: this(response, rawError, response.ReasonPhrase) {}
				
		/// <summary>
		/// Takes the message from the parsed error element instead.
		/// </summary>
		public RemoteServerException(HttpResponseMessage response,
									string rawError,
									Error error)
			: this(response, rawError, error.Message) {}
		
		/// <summary>
		/// Keeps the reason phrase as the message and wraps the causing exception.
		/// </summary>
		public RemoteServerException(HttpResponseMessage response,
									string rawError,
									Exception innerException): base(response.ReasonPhrase, innerException)
		{
			this.Response = response;
			this.RawError = rawError;
		}
		
		private RemoteServerException(HttpResponseMessage response,
									string rawError,
									string message): base(message)
		{
			this.Response = response;
			this.RawError = rawError;
		}
		
		public HttpResponseMessage Response { get; }
		
		public string RawError { get; }
	}
}
