/*
 * Groups the service's endpoints by area. Each interface lists one area's calls, and each class
 * implements them as one-line forwards to the shared client's SendAsync, or SendRawAsync for one
 * call. Every forward passes the HTTP method, the relative path, an optional JSON body and
 * optional query values. The groups keep no state beyond the client they were built with, so
 * request building, serializer settings and the status rule all live in the client. Models travel
 * as the body and scalar arguments as query values; each typed call throws on a status other than
 * 200 and otherwise returns the parsed envelope.
 */
namespace SymeNix
{
    using Microsoft.Rest;
    using Models;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Account operations. Each goes to api/Account/{operation}.
    /// </summary>
    public partial interface IAccount
    {
        /// <summary>
        /// The profile arrives in an envelope type that UpdateCommunicationPreferencesAsync also
        /// returns.
        /// </summary>
        Task<ApiResponseGetProfileResult> GetProfileAsync(CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponse> UpdateProfilePictureAsync(byte[] profilePicture, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponseGetProfileResult> UpdateCommunicationPreferencesAsync(UpdateCommunicationPreferencesPayload payload, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponseListCreditCardDetails> GetSavedCardsAsync(CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponse> AddCardAsync(CreditCardDetails card, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponse> RemoveCardAsync(System.Guid cardId, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponse> SetDefaultCardPreferenceAsync(System.Guid cardId, bool isDefault, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponse> UpdateNameAsync(string firstName, string lastName, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponse> UpdatePinNumberAsync(string newPinNumber, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponse> VerifyAgeAsync(AgeVerificationAttemptPayload payload, CancellationToken cancellationToken = default(CancellationToken));
    }

    public partial class Account : IServiceOperations<SymeNixClient>, IAccount
    {
        /// <summary>
        /// Client has a private setter and is assigned only here, so the group stays tied to the
        /// client that built it.
        /// </summary>
        public Account(SymeNixClient client)
        {
            Client = client;
        }

        /// <summary>
        /// The client that carries the base address, serializer settings and HTTP pipeline for
        /// every call in this group.
        /// </summary>
        public SymeNixClient Client { get; private set; }

        /// <summary>
        /// Passes null for both body and query, so SendRawAsync builds a bare URL and a request
        /// with no content.
        /// </summary>
        public Task<ApiResponseGetProfileResult> GetProfileAsync(CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponseGetProfileResult>(HttpMethod.Get, "api/Account/GetProfile", null, null, cancellationToken);

        /// <summary>
        /// The byte array is the JSON body, so Json.NET writes it as one base64 string: bytes 1, 2,
        /// 3 go out as the JSON string AQID.
        /// </summary>
        public Task<ApiResponse> UpdateProfilePictureAsync(byte[] profilePicture, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponse>(HttpMethod.Post, "api/Account/UpdateProfilePicture", profilePicture, null, cancellationToken);

        /// <summary>
        /// Posts the payload as the body; the reply is parsed into the same envelope type as
        /// GetProfileAsync.
        /// </summary>
        public Task<ApiResponseGetProfileResult> UpdateCommunicationPreferencesAsync(UpdateCommunicationPreferencesPayload payload, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponseGetProfileResult>(HttpMethod.Post, "api/Account/UpdateCommunicationPreferences", payload, null, cancellationToken);

        /// <summary>
        /// A GET that sends nothing; the cards come back in a list envelope.
        /// </summary>
        public Task<ApiResponseListCreditCardDetails> GetSavedCardsAsync(CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponseListCreditCardDetails>(HttpMethod.Get, "api/Account/GetSavedCards", null, null, cancellationToken);

        /// <summary>
        /// The card model is the JSON body, with null properties left out by the client's
        /// serializer settings.
        /// </summary>
        public Task<ApiResponse> AddCardAsync(CreditCardDetails card, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponse>(HttpMethod.Post, "api/Account/AddCard", card, null, cancellationToken);

        /// <summary>
        /// The card id goes in the query string, not the body: the Guid serializes to a quoted
        /// string, the quotes are trimmed, and the request carries cardId= followed by the
        /// 36-character hyphenated form.
        /// </summary>
        public Task<ApiResponse> RemoveCardAsync(System.Guid cardId, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponse>(HttpMethod.Post, "api/Account/RemoveCard", null, new Dictionary<string, object> { ["cardId"] = cardId }, cancellationToken);

        /// <summary>
        /// Both values are query parameters; a bool serializes without quotes, so a true flag is
        /// sent as isDefault=true after the cardId pair.
        /// </summary>
        public Task<ApiResponse> SetDefaultCardPreferenceAsync(System.Guid cardId, bool isDefault, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponse>(HttpMethod.Post, "api/Account/SetDefaultCardPreference", null, new Dictionary<string, object> { ["cardId"] = cardId, ["isDefault"] = isDefault }, cancellationToken);

        /// <summary>
        /// Names are escaped into the query, so a first name of a b is sent as firstName=a%20b. A
        /// null name serializes to the text null and is sent as firstName=null.
        /// </summary>
        public Task<ApiResponse> UpdateNameAsync(string firstName, string lastName, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponse>(HttpMethod.Post, "api/Account/UpdateName", null, new Dictionary<string, object> { ["firstName"] = firstName, ["lastName"] = lastName }, cancellationToken);

        /// <summary>
        /// The new PIN travels in the query string of a POST, not in the body.
        /// </summary>
        public Task<ApiResponse> UpdatePinNumberAsync(string newPinNumber, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponse>(HttpMethod.Post, "api/Account/UpdatePinNumber", null, new Dictionary<string, object> { ["newPinNumber"] = newPinNumber }, cancellationToken);

        /// <summary>
        /// Posts the verification payload as the body; only the plain envelope comes back.
        /// </summary>
        public Task<ApiResponse> VerifyAgeAsync(AgeVerificationAttemptPayload payload, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponse>(HttpMethod.Post, "api/Account/VerifyAge", payload, null, cancellationToken);
    }

    /// <summary>
    /// Registration operations. Each goes to api/Registration/{operation}.
    /// </summary>
    public partial interface IRegistration
    {
        /// <summary>
        /// The email checks and account creation take payload models, while SetNewEmailAddressAsync
        /// and ReferAFriendSendSMSAsync take plain strings that the client puts in the query.
        /// </summary>
        Task<ApiResponseBoolean> IsEmailValidAsync(IsEmailValidPayload payload, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponseBoolean> IsEmailVerifiedAsync(IsEmailValidPayload payload, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponseCreateAccountResult> CreateAccountAsync(CreateAccountPayload payload, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponseSendSmsVerificationResult> SendSmsVerificationAsync(SendSmsVerificationPayload payload, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponseVerifySmsCodeResult> VerifySmsCodeAsync(VerifySmsCodePayload payload, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponseVerifySmsCodeResult> VerifySmsCodeAndChangeNumberAsync(VerifySmsCodePayload payload, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponse> UpdateEmailAddressAsync(UpdateEmailAddressPayload payload, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponse> SetNewEmailAddressAsync(string emailAddress, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponseSendSmsReferAFriendResult> ReferAFriendSendSMSAsync(string refereeMobileNumber, CancellationToken cancellationToken = default(CancellationToken));
    }

    public partial class Registration : IServiceOperations<SymeNixClient>, IRegistration
    {
        public Registration(SymeNixClient client)
        {
            Client = client;
        }

        public SymeNixClient Client { get; private set; }

        /// <summary>
        /// Posts the payload and reads a bool envelope; IsEmailVerifiedAsync takes the same payload
        /// type and returns the same envelope, differing only in path.
        /// </summary>
        public Task<ApiResponseBoolean> IsEmailValidAsync(IsEmailValidPayload payload, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponseBoolean>(HttpMethod.Post, "api/Registration/IsEmailValid", payload, null, cancellationToken);

        public Task<ApiResponseBoolean> IsEmailVerifiedAsync(IsEmailValidPayload payload, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponseBoolean>(HttpMethod.Post, "api/Registration/IsEmailVerified", payload, null, cancellationToken);

        /// <summary>
        /// Any status other than 200 throws HttpOperationException, whose Response holds the reply
        /// text.
        /// </summary>
        public Task<ApiResponseCreateAccountResult> CreateAccountAsync(CreateAccountPayload payload, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponseCreateAccountResult>(HttpMethod.Post, "api/Registration/CreateAccount", payload, null, cancellationToken);

        public Task<ApiResponseSendSmsVerificationResult> SendSmsVerificationAsync(SendSmsVerificationPayload payload, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponseSendSmsVerificationResult>(HttpMethod.Post, "api/Registration/SendSmsVerification", payload, null, cancellationToken);

        public Task<ApiResponseVerifySmsCodeResult> VerifySmsCodeAsync(VerifySmsCodePayload payload, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponseVerifySmsCodeResult>(HttpMethod.Post, "api/Registration/VerifySmsCode", payload, null, cancellationToken);

        /// <summary>
        /// Shares VerifySmsCodeAsync's payload and result types; only the path differs.
        /// </summary>
        public Task<ApiResponseVerifySmsCodeResult> VerifySmsCodeAndChangeNumberAsync(VerifySmsCodePayload payload, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponseVerifySmsCodeResult>(HttpMethod.Post, "api/Registration/VerifySmsCodeAndChangeNumber", payload, null, cancellationToken);

        public Task<ApiResponse> UpdateEmailAddressAsync(UpdateEmailAddressPayload payload, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponse>(HttpMethod.Post, "api/Registration/UpdateEmailAddress", payload, null, cancellationToken);

        /// <summary>
        /// Unlike UpdateEmailAddressAsync, which posts a payload model, this sends the bare address
        /// as an escaped query value, so an @ goes out as %40.
        /// </summary>
        public Task<ApiResponse> SetNewEmailAddressAsync(string emailAddress, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponse>(HttpMethod.Post, "api/Registration/SetNewEmailAddress", null, new Dictionary<string, object> { ["emailAddress"] = emailAddress }, cancellationToken);

        /// <summary>
        /// The referee's number goes in the query; a leading + is escaped to %2B.
        /// </summary>
        public Task<ApiResponseSendSmsReferAFriendResult> ReferAFriendSendSMSAsync(string refereeMobileNumber, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponseSendSmsReferAFriendResult>(HttpMethod.Post, "api/Registration/ReferAFriendSendSMS", null, new Dictionary<string, object> { ["refereeMobileNumber"] = refereeMobileNumber }, cancellationToken);
    }

    /// <summary>
    /// Studio operations. Each goes to api/Studio/{operation}.
    /// </summary>
    public partial interface IStudio
    {
        /// <summary>
        /// Both studio calls return the same list envelope; only the postcode call sends any input.
        /// </summary>
        Task<ApiResponseListStudioSummary> GetStudiosAsync(CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponseListStudioSummary> GetClosestStudiosAsync(string postcode, CancellationToken cancellationToken = default(CancellationToken));
    }

    public partial class Studio : IServiceOperations<SymeNixClient>, IStudio
    {
        public Studio(SymeNixClient client)
        {
            Client = client;
        }

        public SymeNixClient Client { get; private set; }

        /// <summary>
        /// Passes no body or query, so the request is a bare GET of the path.
        /// </summary>
        public Task<ApiResponseListStudioSummary> GetStudiosAsync(CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponseListStudioSummary>(HttpMethod.Get, "api/Studio/GetStudios", null, null, cancellationToken);

        /// <summary>
        /// A GET whose only input is the postcode query value; a space is escaped, so AB1 2CD goes
        /// out as postcode=AB1%202CD.
        /// </summary>
        public Task<ApiResponseListStudioSummary> GetClosestStudiosAsync(string postcode, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponseListStudioSummary>(HttpMethod.Get, "api/Studio/GetClosestStudios", null, new Dictionary<string, object> { ["postcode"] = postcode }, cancellationToken);
    }

    /// <summary>
    /// Ecommerce operations. Each goes to api/Ecommerce/{operation}.
    /// </summary>
    public partial interface IEcommerce
    {
        /// <summary>
        /// Unlike the other calls, this returns the HttpResponseMessage undisposed, so the caller
        /// reads its status and body and must dispose it.
        /// </summary>
        Task<HttpResponseMessage> VoucherOnlyPayment(Basket basket, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponseListOffer> GetOffersAsync(CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponseListPromo> GetPromosAsync(CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponseVoucherCode> ValidateVoucherCodeAsync(string code, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponse> ProcessBasketAsync(Basket basket, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponseCheckoutSession> CreateCheckoutSessionAsync(Basket basket, CancellationToken cancellationToken = default(CancellationToken));
    }

    public partial class Ecommerce : IServiceOperations<SymeNixClient>, IEcommerce
    {
        public Ecommerce(SymeNixClient client)
        {
            Client = client;
        }

        public SymeNixClient Client { get; private set; }

        /// <summary>
        /// Answers with the raw response, whatever its status.
        /// </summary>
        public Task<HttpResponseMessage> VoucherOnlyPayment(Basket basket, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendRawAsync(HttpMethod.Post, "api/Ecommerce/VoucherOnlyPayment", basket, null, cancellationToken);

        /// <summary>
        /// Offers and promos are plain GETs that send nothing and parse list envelopes.
        /// </summary>
        public Task<ApiResponseListOffer> GetOffersAsync(CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponseListOffer>(HttpMethod.Get, "api/Ecommerce/GetOffers", null, null, cancellationToken);

        public Task<ApiResponseListPromo> GetPromosAsync(CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponseListPromo>(HttpMethod.Get, "api/Ecommerce/GetPromos", null, null, cancellationToken);

        /// <summary>
        /// The voucher code goes in the query of a GET; characters such as / or &amp; are escaped,
        /// so they cannot split the query.
        /// </summary>
        public Task<ApiResponseVoucherCode> ValidateVoucherCodeAsync(string code, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponseVoucherCode>(HttpMethod.Get, "api/Ecommerce/ValidateVoucherCode", null, new Dictionary<string, object> { ["code"] = code }, cancellationToken);

        /// <summary>
        /// Posts the basket as the body and gets a plain envelope; CreateCheckoutSessionAsync posts
        /// the same basket type to its own path and parses a checkout session envelope instead.
        /// </summary>
        public Task<ApiResponse> ProcessBasketAsync(Basket basket, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponse>(HttpMethod.Post, "api/Ecommerce/ProcessBasket", basket, null, cancellationToken);

        public Task<ApiResponseCheckoutSession> CreateCheckoutSessionAsync(Basket basket, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponseCheckoutSession>(HttpMethod.Post, "api/Ecommerce/CreateCheckoutSession", basket, null, cancellationToken);
    }

    /// <summary>
    /// MobileSettingsOperations operations. Each goes to api/MobileSettings/{operation}.
    /// </summary>
    public partial interface IMobileSettingsOperations
    {
        Task<ApiResponseMobileSettings> GetMobileSettingsAsync(CancellationToken cancellationToken = default(CancellationToken));
    }

    public partial class MobileSettingsOperations : IServiceOperations<SymeNixClient>, IMobileSettingsOperations
    {
        public MobileSettingsOperations(SymeNixClient client)
        {
            Client = client;
        }

        public SymeNixClient Client { get; private set; }

        /// <summary>
        /// A GET with no inputs; like the other typed calls, it throws on a status other than 200.
        /// </summary>
        public Task<ApiResponseMobileSettings> GetMobileSettingsAsync(CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponseMobileSettings>(HttpMethod.Get, "api/MobileSettings/GetMobileSettings", null, null, cancellationToken);
    }

    /// <summary>
    /// Authentication operations. Each goes to api/Authentication/{operation}.
    /// </summary>
    public partial interface IAuthentication
    {
        /// <summary>
        /// All three take payload models, so each is sent as a JSON body.
        /// </summary>
        Task<ApiResponseLoginResult> LoginAsync(LoginPayload payload, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponse> ChangePasswordAsync(ChangePasswordPayload payload, CancellationToken cancellationToken = default(CancellationToken));
        Task<ApiResponseResetPasswordResult> ResetPasswordAsync(ResetPasswordPayload payload, CancellationToken cancellationToken = default(CancellationToken));
    }

    public partial class Authentication : IServiceOperations<SymeNixClient>, IAuthentication
    {
        public Authentication(SymeNixClient client)
        {
            Client = client;
        }

        public SymeNixClient Client { get; private set; }

        /// <summary>
        /// Credentials travel in the JSON body and not the query, because the payload is passed as
        /// the body argument.
        /// </summary>
        public Task<ApiResponseLoginResult> LoginAsync(LoginPayload payload, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponseLoginResult>(HttpMethod.Post, "api/Authentication/Login", payload, null, cancellationToken);

        /// <summary>
        /// Only the plain envelope comes back, so a failure shows up as the exception from the
        /// status check.
        /// </summary>
        public Task<ApiResponse> ChangePasswordAsync(ChangePasswordPayload payload, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponse>(HttpMethod.Post, "api/Authentication/ChangePassword", payload, null, cancellationToken);

        public Task<ApiResponseResetPasswordResult> ResetPasswordAsync(ResetPasswordPayload payload, CancellationToken cancellationToken = default(CancellationToken)) =>
            Client.SendAsync<ApiResponseResetPasswordResult>(HttpMethod.Post, "api/Authentication/ResetPassword", payload, null, cancellationToken);
    }
}
