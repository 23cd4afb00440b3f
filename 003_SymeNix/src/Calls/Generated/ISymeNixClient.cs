/*
 * Declares the client's surface: a settable base address, separate JSON settings for sending and
 * receiving, and one read-only operation group per API area, all disposable with the client.
 */
namespace SymeNix
{
    using Newtonsoft.Json;

    /// <summary>
    /// SymeNixClient
    /// </summary>
    public partial interface ISymeNixClient : System.IDisposable
    {
        System.Uri BaseUri { get; set; }

        JsonSerializerSettings SerializationSettings { get; }

        JsonSerializerSettings DeserializationSettings { get; }

        IAccount Account { get; }

        IRegistration Registration { get; }

        IStudio Studio { get; }

        IEcommerce Ecommerce { get; }

        IMobileSettingsOperations MobileSettingsOperations { get; }

        IAuthentication Authentication { get; }
    }
}
