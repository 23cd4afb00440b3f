/*
 * Builds the client's operation groups and JSON settings, then sends every endpoint call through
 * two helpers. SendRawAsync turns a method, a relative path, an optional body and optional query
 * values into one HTTP request. SendAsync adds the status check and parses the envelope. Both
 * helpers use the settings built in the constructor, so changing those settings changes every
 * request and reply.
 */
namespace SymeNix
{
    using Microsoft.Rest;
    using Microsoft.Rest.Serialization;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    public partial class SymeNixClient
    {
        /// <summary>
        /// Initializes a new instance of the SymeNixClient class.
        /// </summary>
        /// <param name='baseUri'>The base URI of the service.</param>
        /// <param name='handlers'>The delegating handlers to add to the http client pipeline.</param>
        public SymeNixClient(System.Uri baseUri, params DelegatingHandler[] handlers) : base(handlers)
        {
            // A null base address fails here, before any group exists.
            BaseUri = baseUri ?? throw new System.ArgumentNullException(nameof(baseUri));
            // Each group receives this instance so its calls reach the helpers below.
            Account = new Account(this);
            Registration = new Registration(this);
            Studio = new Studio(this);
            Ecommerce = new Ecommerce(this);
            MobileSettingsOperations = new MobileSettingsOperations(this);
            Authentication = new Authentication(this);
            // Outgoing JSON is indented, dates are ISO 8601 in UTC, and null properties are left
            // out of bodies.
            SerializationSettings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                NullValueHandling = NullValueHandling.Ignore,
                ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                ContractResolver = new ReadOnlyJsonContractResolver(),
            };
            DeserializationSettings = new JsonSerializerSettings
            {
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                NullValueHandling = NullValueHandling.Ignore,
                ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                ContractResolver = new ReadOnlyJsonContractResolver(),
            };
        }

        public virtual IAccount Account { get; private set; }

        public virtual IRegistration Registration { get; private set; }

        public virtual IStudio Studio { get; private set; }

        public virtual IEcommerce Ecommerce { get; private set; }

        public virtual IMobileSettingsOperations MobileSettingsOperations { get; private set; }

        public virtual IAuthentication Authentication { get; private set; }

        /// <summary>
        /// Sends one operation: scalars go in the query string, a model as the JSON body.
        /// </summary>
        internal async Task<HttpResponseMessage> SendRawAsync(HttpMethod method, string path, object body, IDictionary<string, object> query, CancellationToken cancellationToken)
        {
            // The base gets exactly one trailing slash before the path is resolved: a base ending
            // in /app becomes /app/, so api/Studio/GetStudios lands under it. Without the slash,
            // resolution would replace the app segment.
            var url = new System.Uri(new System.Uri(BaseUri.AbsoluteUri.TrimEnd('/') + "/"), path).ToString();
            if (query != null && query.Count > 0)
            {
                // Each value is JSON-serialized, stripped of surrounding quotes and
                // percent-escaped, while keys go in unescaped. A Guid becomes its bare hyphenated
                // text and true stays true.
                url += "?" + string.Join("&", query.Select(q =>
                    q.Key + "=" + System.Uri.EscapeDataString(SafeJsonConvert.SerializeObject(q.Value, SerializationSettings).Trim('"'))));
            }
            var request = new HttpRequestMessage(method, url);
            // Calls that pass a null body, such as the GETs, carry no content.
            if (body != null)
            {
                request.Content = new StringContent(SafeJsonConvert.SerializeObject(body, SerializationSettings), Encoding.UTF8, "application/json");
            }
            return await HttpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends one operation and reads its envelope; a status other than 200 throws.
        /// </summary>
        internal async Task<T> SendAsync<T>(HttpMethod method, string path, object body = null, IDictionary<string, object> query = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var response = await SendRawAsync(method, path, body, query, cancellationToken).ConfigureAwait(false))
            {
                // The body is read before the status check so a failure can carry it in the
                // exception's Response.
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // Only exactly 200 counts as success; 201 or 204 also throw.
                if ((int)response.StatusCode != 200)
                {
                    throw new HttpOperationException($"Operation returned an invalid status code '{response.StatusCode}'")
                    {
                        Response = new HttpResponseMessageWrapper(response, content),
                    };
                }
                // The response is disposed when the using block ends, after its text has been
                // parsed.
                return SafeJsonConvert.DeserializeObject<T>(content, DeserializationSettings);
            }
        }
    }
}
