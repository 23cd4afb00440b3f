namespace SymeNix
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Net.Http;
    using System;
    
    /// <summary>
    /// SymeNixClient
    /// </summary>
    public partial class SymeNixClient : ServiceClient<SymeNixClient>, ISymeNixClient
    {
        /// <summary>
        /// The base URI of the service.
        /// </summary>
        public System.Uri BaseUri { get; set; }

        /// <summary>
        /// Gets or sets json serialization settings.
        /// </summary>
        public JsonSerializerSettings SerializationSettings { get; private set; }

        /// <summary>
        /// Gets or sets json deserialization settings.
        /// </summary>
        public JsonSerializerSettings DeserializationSettings { get; private set; }
    }
}
