/*
 * Base for REST API clients. Every request goes through HandleCallAsync, which runs it inside a
 * shared TasksLimiter. There it is retried after a single token refresh on 401 or session expiry,
 * and with growing delays on 429. Unless told not to, HandleCallAsync then turns a failed response
 * into a typed exception. The RestClient is built from the active environment's base address with
 * a user agent derived from the add-in reference; ResetBaseUrl rebuilds it and UpdateBaseUrl
 * points it elsewhere. Responses that match no special case become an ApiException whose message
 * combines a server message, the status code and any field errors parsed from the body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Properties;
using JalsaBex.Common.Threading;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;

using ApiErrorStatus = JalsaBex.Common.WebAPI.Models.Model.v2.ErrorStatus;
using ApiErrorModel = JalsaBex.Common.WebAPI.Models.Model.v2.ErrorModel;
using ApiUserProfileNotCreatedModel = JalsaBex.Common.WebAPI.Models.Model.v2.UserProfileNotCreatedErrorModel;

namespace PriraTix.JalsaBex.Addins.Common.Services
{
	// ReSharper disable once InconsistentNaming
	public abstract class JalsaBexApiClientBase : IDisposable
	{
		protected const int MAX_SIMULTANEOUS_CALLS = 10;
		/// <summary>
		/// Used as the number of milliseconds per second of Retry-After when computing the 429
		/// back-off delay.
		/// </summary>
		protected const int MIN_DURATION_IN_MS_FOR_BATCH_CALLS = 1000;

		/// <summary>
		/// Compared with the HResult of a WebException in ThrowExceptionOnSocketException to report
		/// a missing connection.
		/// </summary>
		private const int HRESULT_VALUE_CANNOT_RESOLVE_NAME = -2146233079;

		private readonly IAuthenticator authenticator;
		private readonly IConfigurationProvider configurationProvider;
		private readonly AddinReferenceBase addinReference;

		private RestClient restClient;
		private TasksLimiter tasksLimiter;
		private string userAgent;

		protected JalsaBexApiClientBase(
			IAuthenticator authenticator,
			IConfigurationProvider configurationProvider,
			AddinReferenceBase addinReference)
		{
			this.authenticator = authenticator;
			this.configurationProvider = configurationProvider;
			this.addinReference = addinReference;
			
			InitializeRestClient();
		}

		private void InitializeRestClient()
		{
			tasksLimiter = new TasksLimiter(MAX_SIMULTANEOUS_CALLS);

			var apiVersion = addinReference.SoftwareRuntimeName;
			var softwareVersion = addinReference.SoftwareReleaseVersion;

			var assemblyVersion = addinReference.BaseAssemblyVersion;
			// The format is JalsaBex/{assembly version} ({runtime name}/{release version}); it is
			// fixed at construction and reused whenever the client is rebuilt.
			userAgent = $"JalsaBex/{assemblyVersion} ({apiVersion}/{softwareVersion})";

			ResetBaseUrl();
		}

		public void ResetBaseUrl()
		{
			// With no active environment the current client is kept, which at construction means
			// none is created yet.
			if (configurationProvider.ActiveEnvironment is not null)
			{
				var baseUrl = configurationProvider.ActiveEnvironment.BaseWebApiAddress;
				restClient = RestRequestFactory.GetRestClient(baseUrl, authenticator, userAgent);
			}
		}

		public void UpdateBaseUrl(string url)
		{
			// Points the client at any given address until the next ResetBaseUrl brings back the
			// environment's address.
			restClient = RestRequestFactory.GetRestClient(url, authenticator, userAgent);
		}

		protected async Task<RestResponse<T>> HandleCallAsync<T>(
			RestRequest request,
			CancellationToken cancelToken = default,
			bool ensureSuccess = true)
		{
			// The retry loop, including its back-off delays, runs inside the delegate handed to
			// the limiter. With ensureSuccess false the caller receives the raw response, even a
			// 429 left over after retries ran out.
			var response = await tasksLimiter.ExecuteAsync(() => ExecuteWithRetryAsync<T>(request, cancelToken));

			if (ensureSuccess)
				EnsureSuccess(response);

			return response;
		}

		protected abstract Task<bool> TryRefreshTokenOnUnauthorizedResponse();

		private async Task<RestResponse<T>> ExecuteWithRetryAsync<T>(RestRequest request, CancellationToken cancelToken)
		{
			// Only one token refresh is allowed per call; the flag is never reset, so a second 401
			// ends the call even after later 429 retries.
			var hasEncounteredUnauthorizedOnce = false;
			var tooManyRequestsAttempts = 0;
			RestResponse<T> response;

			while (true)
			{
				response = await ExecuteOrNullOnSessionExpiredAsync<T>(request, cancelToken);

				// A null response means the client threw ApiRefreshTokenExpiredException, and it
				// is handled like a 401.
				if (response is null || response.StatusCode is HttpStatusCode.Unauthorized)
				{
					if (hasEncounteredUnauthorizedOnce || !await TryRefreshTokenOnUnauthorizedResponse())
						throw new ApiRefreshTokenExpiredException();

					hasEncounteredUnauthorizedOnce = true;
				}
				else
				{
					// Any status other than 429 ends the loop; a 429 loops again only while
					// HandleTooManyRequests has waited and returned true, so the last 429 is
					// returned once retries are exhausted.
					if (response.StatusCode is not (HttpStatusCode)429 || !await HandleTooManyRequests(response, ++tooManyRequestsAttempts))
						break;
				}
			}

			return response;
		}

		private async Task<RestResponse<T>> ExecuteOrNullOnSessionExpiredAsync<T>(
			RestRequest request,
			CancellationToken cancelToken)
		{
			try
			{
				return await restClient.ExecuteAsync<T>(request, cancelToken);
			}
			catch (ApiRefreshTokenExpiredException)
			{
				return null;
			}
		}

		/// <summary>
		/// hasNextAttempt is the 1-based count of 429s so far; once it exceeds MaxNbRetriesOn429 no
		/// delay is made and false ends the retries.
		/// </summary>
		private async Task<bool> HandleTooManyRequests(RestResponseBase response, int hasNextAttempt)
		{
			if (hasNextAttempt <= configurationProvider.MaxNbRetriesOn429)
			{
				// A missing, unparsable or non-positive Retry-After, or one above 30 seconds,
				// falls back to 1 second.
				if (!TryGetRetryAfterValue(response, out var retryAfterInSeconds) || retryAfterInSeconds > 30)
					retryAfterInSeconds = 1;

				// Only the power is truncated to int. With Retry-After 2, attempt 1 waits 1*2*1000
				// = 2000 ms; attempt 2 truncates 2.46 to 2 and waits 4000 ms; attempt 3 truncates
				// 4.17 to 4 and waits 8000 ms.
				await Task.Delay((int)Math.Pow(hasNextAttempt, 1.3) * retryAfterInSeconds * MIN_DURATION_IN_MS_FOR_BATCH_CALLS);
				return true;
			}

			return false;
		}

		private static bool TryGetRetryAfterValue(RestResponseBase response, out int retryAfterInSeconds)
		{
			retryAfterInSeconds = 0;
			var retryValue = response.Headers.FirstOrDefault(
				p => p.Name is not null &&
				     p.Name.Equals("retry-after", StringComparison.OrdinalIgnoreCase));

			// Only an integer number of seconds is accepted; the HTTP-date form of Retry-After
			// fails the parse and returns false.
			if (retryValue is null || retryValue.Value is null || !int.TryParse(
				    retryValue.Value.ToString(),
				    out retryAfterInSeconds) || retryAfterInSeconds <= 0)
				return false;

			return true;
		}

		protected static void EnsureSuccess(RestResponseBase response)
		{
			if (!response.IsSuccessful)
			{
				// Checked before the status code because a name-resolution failure has no HTTP
				// status to map.
				ThrowExceptionOnSocketException(response);

				ThrowExceptionBasedOnStatusCode(response);
			}
		}

		private static void ThrowExceptionOnSocketException(RestResponseBase response)
		{
			if (response.ErrorException is WebException && response.ErrorException.HResult == HRESULT_VALUE_CANNOT_RESOLVE_NAME)
				throw new ApiException(response, Resources.Error_NoInternetConnection);
		}

		private static void ThrowExceptionBasedOnStatusCode(RestResponseBase response)
		{
			switch (response.StatusCode)
			{
				case HttpStatusCode.ServiceUnavailable:
					throw new ApiException(response, Resources.Error_ServerIsUnavailable);

				// A 404 is reported as a deleted or archived issue only for the issue requests
				// matched by IsRequestForAccessingArchivedOrDeletedIssue; other 404s fall through
				// to the generic exception.
				case HttpStatusCode.NotFound when IsRequestForAccessingArchivedOrDeletedIssue(response.Request):
					throw new ApiException(response, Resources.Error_IssueDeletedOrArchived);

				case (HttpStatusCode)429:
					throw new ApiException(response, Resources.Error_ApiTooManyRequests);

				// A 409 becomes IncompleteUserProfileException only when a JSON body parses
				// without errors into the profile-not-created code; otherwise the switch breaks
				// out to the generic exception.
				case HttpStatusCode.Conflict:
					if (response.ContentType?.Contains("application/json", StringComparison.OrdinalIgnoreCase) == true)
					{
						var errors = new List<string>();
						var model = JsonConvert.DeserializeObject<ApiUserProfileNotCreatedModel>(
							response.Content,
							GetJsonSerializerSettingsForErrorHandling(errors));

						if (errors.Count == 0 && model != null && model.Code == ApiErrorStatus.ProfileNotCreated)
						{
							throw new IncompleteUserProfileException
							{
								CompleteProfileUrl = model.WebsiteLoginUrl
							};
						}
					}

					break;

				// A 403 always throws: the subscription exception when the JSON body carries that
				// code, otherwise ApiRequestForbiddenException.
				case HttpStatusCode.Forbidden:
					if (response.ContentType.Contains("application/json", StringComparison.OrdinalIgnoreCase))
					{
						var errors = new List<string>();
						var model = JsonConvert.DeserializeObject<ApiErrorModel>(
							response.Content,
							GetJsonSerializerSettingsForErrorHandling(errors));

						if (errors.Count == 0 && model != null && model.Code == ApiErrorStatus.SubscriptionIsNotActive)
						{
							throw new ApiExpiredSubscriptionException(
								response,
								PriraTix.JalsaBex.Common.Properties.Resources.ExpiredSubscription);
						}
					}

					throw new ApiRequestForbiddenException();
			}

			// Reached for every status without its own case and for a 409 that is not a profile
			// error.
			throw CreateApiException(response);
		}

		private static bool IsRequestForAccessingArchivedOrDeletedIssue(RestRequest responseRequest)
		{
			// Matching uses case-sensitive substrings of the resource path: any GET or PATCH on
			// issues, a POST to an updatefull resource, or a POST or PUT to a viewpoints resource.
			if (!responseRequest.Resource.Contains("issues")) return false;

			return ResponseIsGetOrPatch(responseRequest) ||
			       (responseRequest.Resource.Contains("updatefull") && ResponseIsPost(responseRequest)) ||
			       (responseRequest.Resource.Contains("viewpoints") && ResponseIsPostOrPut(responseRequest));
		}

		private static bool ResponseIsPostOrPut(RestRequest responseRequest) =>
			responseRequest.Method == RestRequestFactory.GetMethod(RestMethod.Post) ||
			responseRequest.Method == RestRequestFactory.GetMethod(RestMethod.Put);

		private static bool ResponseIsPost(RestRequest responseRequest) =>
			responseRequest.Method == RestRequestFactory.GetMethod(RestMethod.Post);

		private static bool ResponseIsGetOrPatch(RestRequest responseRequest) =>
			responseRequest.Method == RestRequestFactory.GetMethod(RestMethod.Get) ||
			responseRequest.Method == RestRequestFactory.GetMethod(RestMethod.Patch);

		/// <summary>
		/// Returns the exception rather than throwing it; any failure while reading the body falls
		/// back to the message built from the status code alone.
		/// </summary>
		private static Exception CreateApiException(RestResponseBase response)
		{
			try
			{
				var errors = CreateErrorsDictionaryFromResponse(response);
				var responseErrorMessage = GetResponseErrorMessage(response);

				return !string.IsNullOrWhiteSpace(responseErrorMessage)
					? CreateGenericApiException(response, responseErrorMessage, errors)
					: CreateGenericApiException(response, errors);
			}
			catch (Exception)
			{
				return CreateGenericApiException(response);
			}
		}

		private static Dictionary<string, string[]> CreateErrorsDictionaryFromResponse(RestResponseBase response)
		{
			try
			{
				// This shape picks up a ModelState map when the body has one; when it is absent
				// ModelState comes back null, which leads to the flat-map attempt below.
				var anonymousType = new
				{
					Message = string.Empty, ModelState = new Dictionary<string, string[]>()
				};

				var errorsObject = JsonConvert.DeserializeAnonymousType(
					response.Content,
					anonymousType);

				if (errorsObject is null)
					return new Dictionary<string, string[]>();

				if (errorsObject.ModelState is not null)
					return errorsObject.ModelState;

				// A body such as {"title":"Required"} gives title mapped to ["Required"]; a body
				// with nested objects throws and lands in the catch.
				return JsonConvert
					.DeserializeObject<Dictionary<string, string>>(response.Content)
					.ToDictionary(kvp => kvp.Key, kvp => new[] { kvp.Value });
			}
			catch (Exception)
			{
				var errors = new Dictionary<string, string[]>();
				// Unparsable content is kept whole under an empty key.
				errors.Add(string.Empty, new[] { response.Content });
				return errors;
			}
		}
		
		private static ApiException CreateGenericApiException(
			RestResponseBase response,
			string responseErrorMessage,
			Dictionary<string, string[]> errors)
		{
			var statusCode = GetStatusCodeDescription(response.StatusCode);
			var message = BuildErrorMessage(string.Format(Resources.Error_ApiGenericErrorWithMessage, responseErrorMessage, statusCode), errors);

			return new ApiException(response, message, errors);
		}
		
		private static ApiException CreateGenericApiException(
			RestResponseBase response,
			Dictionary<string, string[]> errors = null)
		{
			var statusCode = GetStatusCodeDescription(response.StatusCode);
			var message = BuildErrorMessage(string.Format(Resources.Error_ApiGenericErrorWithStatusCode, statusCode), errors);

			return new ApiException(response, message, errors);
		}

		/// <summary>
		/// The layout is the message, then for each entry its key on one line followed by each of
		/// its values on its own line.
		/// </summary>
		private static string BuildErrorMessage(string message, Dictionary<string, string[]> errors)
		{
			var errorMessages = new System.Text.StringBuilder(message).AppendLine();

			if (errors is null || errors.Count == 0)
				return errorMessages.ToString();

			foreach (var error in errors)
			{
				errorMessages.AppendLine(error.Key);
				foreach (var val in error.Value)
				{
					errorMessages.AppendLine(val);
				}
			}

			return errorMessages.ToString();
		}

		private static string GetResponseErrorMessage(RestResponseBase response)
		{
			try
			{
				// A 503 gets no server message, so its text is built from the status code alone.
				if (response.StatusCode is HttpStatusCode.ServiceUnavailable)
					return null;

				// A transport-level error message from RestSharp wins over any message in the
				// body.
				if (!string.IsNullOrWhiteSpace(response.ErrorMessage))
					return response.ErrorMessage;

				var anonymousType = new { message = "" };
				var errorObject = JsonConvert.DeserializeAnonymousType(
					response.Content,
					anonymousType);

				return errorObject.message;
			}
			catch (Exception)
			{
				return null;
			}
		}

		private static string GetStatusCodeDescription(HttpStatusCode statusCode)
		{
			// For example 404 gives "404 (NotFound)", while an undefined value such as 499 gives
			// just "499".
			var code = (int)statusCode;

			if (!Enum.IsDefined(statusCode))
				return $"{code}";

			return $"{code} ({statusCode})";
		}

		private static JsonSerializerSettings GetJsonSerializerSettingsForErrorHandling(List<string> errors) => new()
		{
			Error = (_, args) =>
			{
				// Errors are recorded and marked handled so deserialization carries on; callers
				// treat a non-empty list as meaning the model cannot be relied on.
				errors.Add(args.ErrorContext.Error.Message);
				args.ErrorContext.Handled = true;
			}
		};

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposing)
				return;

			// Only the limiter is disposed, and only when called through Dispose() rather than
			// from a finalizer.
			tasksLimiter?.Dispose();
		}
	}
}
