/*
 * Builds RestSharp clients and requests for the Web API. GetRestClient attaches the given
 * authenticator and user agent, and plugs in a Newtonsoft.Json serializer for request bodies and
 * responses. Create and GetMethod turn the add-ins' own RestMethod into a RestSharp request.
 * Multipart uploads pair AddFile with AddOnBeforeRequestEvent, which rewrites the boundary just
 * before the message is sent.
 */
using System.IO;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serializers;

namespace PriraTix.JalsaBex.Addins.Common.Services;

/// <summary>
/// Builds the REST clients and requests of the add-ins. Bodies are read and written with Newtonsoft.Json,
/// the serializer the Web API models are annotated for.
/// </summary>
public static class RestRequestFactory
{
    public static RestRequest Create(string url, RestMethod method = RestMethod.Get) => new(url, GetMethod(method));

    public static RestClient GetRestClient(string baseUrl, IAuthenticator authenticator, string userAgent)
    {
        var options = new RestClientOptions(baseUrl)
        {
            Authenticator = authenticator,
            UserAgent = userAgent
        };

        return new RestClient(options, configureSerialization: config => config.UseSerializer(() => new NewtonsoftRestSerializer()));
    }

    /// <summary>
    /// Any value outside the four named non-GET verbs falls back to Get, so a cast number such as
    /// (RestMethod)9 still produces a GET request.
    /// </summary>
    public static Method GetMethod(RestMethod method) => method switch
    {
        RestMethod.Post => Method.Post,
        RestMethod.Put => Method.Put,
        RestMethod.Patch => Method.Patch,
        RestMethod.Delete => Method.Delete,
        _ => Method.Get
    };

    /// <summary>
    /// The factory lambda returns the same stream instance on every call, and the name is used both
    /// as the form field name and as the file name.
    /// </summary>
    public static void AddFile(RestRequest request, string name, Stream stream) => request.AddFile(name, () => stream, name);

    /// <summary>
    /// Sends the multipart boundary without quotes, which the Web API's multipart reader expects.
    /// </summary>
    public static void AddOnBeforeRequestEvent(RestRequest request)
    {
        request.OnBeforeRequest = message =>
        {
            var contentType = message.Content?.Headers.ContentType;
            // Only the first parameter named exactly "boundary" is changed; content without such a
            // parameter, or without content headers, is left as it is. For example, a quoted
            // boundary "abc" is sent as abc.
            var boundary = contentType?.Parameters.FirstOrDefault(p => p.Name == "boundary");
            if (boundary?.Value is not null)
            {
                boundary.Value = boundary.Value.Trim('"');
            }

            // default is an already completed ValueTask, so the hook adds no asynchronous work.
            return default;
        };
    }

    private sealed class NewtonsoftRestSerializer : IRestSerializer, ISerializer, IDeserializer
    {
        public ISerializer Serializer => this;

        public IDeserializer Deserializer => this;

        public string[] AcceptedContentTypes => ContentType.JsonAccept;

        /// <summary>
        /// Any content type whose value contains "json", such as application/problem+json, is read
        /// with this deserializer.
        /// </summary>
        public SupportsContentType SupportsContentType => contentType => contentType.Value.Contains("json");

        public DataFormat DataFormat => DataFormat.Json;

        public ContentType ContentType { get; set; } = ContentType.Json;

        public string Serialize(object obj) => obj is null ? null : JsonConvert.SerializeObject(obj);

        public string Serialize(Parameter parameter) => Serialize(parameter.Value);

        /// <summary>
        /// An empty or missing body yields default(T), which is null for reference types, instead
        /// of a Newtonsoft parse error.
        /// </summary>
        public T Deserialize<T>(RestResponse response) =>
            string.IsNullOrEmpty(response.Content) ? default : JsonConvert.DeserializeObject<T>(response.Content);
    }
}
