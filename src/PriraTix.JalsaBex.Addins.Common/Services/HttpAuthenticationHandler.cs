/*
 * HTTP message handler that adds a Bearer access token to every non-OAuth request and renews the
 * token through the RefreshTokenRequested event. It renews before sending when the token is within
 * an hour of expiry, and once more after a 401 reply if no renewal just ran. If renewal fails, or
 * the retried request still gets 401, InvalidApiTokenException is thrown and
 * ExpiredApiTokenDetected is raised first. AccessToken is read on every send, so a refresh handler
 * that assigns it affects the retry.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using PriraTix.JalsaBex.Addins.Common.Exceptions;

namespace PriraTix.JalsaBex.Addins.Common.Services
{
    public class HttpAuthenticationHandler : DelegatingHandler
    {
        /// <summary>
        /// Subscribers receive args whose RefreshTokenTask is then awaited; any fault in that task
        /// surfaces as InvalidApiTokenException.
        /// </summary>
        public event EventHandler<RefreshTokenRequestEventArgs> RefreshTokenRequested;

        public event EventHandler ExpiredApiTokenDetected;

        public string AccessToken { get; set; }

        /// <summary>
        /// Compared with DateTime.Now, so it is treated as local time; for example, an expiry of
        /// 14:00 makes every request from 13:00 on refresh first.
        /// </summary>
        public DateTime AccessTokenExpiration { get; set; }

        public HttpAuthenticationHandler(HttpMessageHandler innerHandler) : base(innerHandler)
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // OAuth requests pass straight through, with no token header and no refresh.
            if (IsOauthRequest(request))
            {
                return await base.SendAsync(request, cancellationToken);
            }

            try
            {
                return await SendNormalRequestInternal(request, cancellationToken);
            }
            catch (InvalidApiTokenException)
            {
                // Raised before rethrowing, so listeners learn of the bad token even if the caller
                // swallows the exception.
                ExpiredApiTokenDetected?.Invoke(this, EventArgs.Empty);
                throw;
            }
        }

        private async Task<HttpResponseMessage> SendNormalRequestInternal(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            bool wasAccessTokenJustRefreshed = false;

            // Refresh access token proactively if it expires in 1 hour or less
            if (DateTime.Now >= AccessTokenExpiration.AddHours(-1))
            {
                if (RefreshTokenRequested != null)
                {
                    await RefreshAccessToken();
                    // Set only when a refresh actually ran; it blocks the reactive retry below, so
                    // one request triggers at most one refresh.
                    wasAccessTokenJustRefreshed = true;
                }
            }

            var response = await SendAsyncWithAuthorization(request, cancellationToken);

            // Refresh access token reactively upon a 401 response, but don't try twice in a row
            if (response.StatusCode == HttpStatusCode.Unauthorized && !wasAccessTokenJustRefreshed)
            {
                await RefreshAccessToken();
                // The same request object is sent again, with its Authorization header replaced by
                // the current token.
                response = await SendAsyncWithAuthorization(request, cancellationToken);

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new InvalidApiTokenException("The request was not authorized by the server.");
                }
            }

            return response;
        }

        private async Task<HttpResponseMessage> SendAsyncWithAuthorization(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            SetAuthorizationHeader(request, AccessToken);
            return await base.SendAsync(request, cancellationToken);
        }

        private async Task RefreshAccessToken()
        {
            var args = new RefreshTokenRequestEventArgs();

            RefreshTokenRequested?.Invoke(this, args);

            try
            {
                // Any exception from the refresh task is wrapped, so callers only ever see
                // InvalidApiTokenException from a failed refresh.
                await args.RefreshTokenTask;
            }
            catch (Exception ex)
            {
                throw new InvalidApiTokenException("An error occurred while refreshing the access token.", ex);
            }
        }

        private static bool IsOauthRequest(HttpRequestMessage request)
        {
            // Uri segments keep their trailing slash, so a path such as /api/oauth/token matches
            // (ignoring case), but a path ending in /oauth does not.
            return request.RequestUri.Segments.Any(s => s.Equals("oauth/", StringComparison.InvariantCultureIgnoreCase));
        }

        private static void SetAuthorizationHeader(HttpRequestMessage request, string token)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }
    }
}
