/*
 * Describes a fluent request. The authorization and cancellation methods each return a builder of
 * the same response type, so they can chain before one of the send methods issues the call and
 * yields the typed response.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;

namespace FenriVo.SmartClient.Data.Remote.Abstraction {
	public interface IRequestBuilder<TResponse> {
		System.Uri Uri { get; }

		IRequestBuilder<TResponse> WithAuthorization( string accessTokenString );
		/// <summary>
		/// Authorization can come from a fixed token string or from a token source.
		/// </summary>
		IRequestBuilder<TResponse> WithAuthorization( IAccessTokenSource accessTokenSource );
		IRequestBuilder<TResponse> CanBeCanceled( CancellationToken cancellationToken );

		Task<TResponse> GetAsync();
		Task<TResponse> PostFormAsync( FormDataCollection formData );
		Task<TResponse> PostAsync<TRequest>( TRequest request );
		Task<TResponse> PostMultipartFormAsync( Dictionary<string, HttpContent> content );
	}
}
