// Stand-in for the app's backend (it can't be reached from here): an ASP.NET Core minimal API on
// http://127.0.0.1:21487 unless --urls names another loopback address. Every operation answers
// 200 with the app's envelope (IsSuccess, ErrorMessage, Result); the caller is the member whose
// key is in the apiKey header, or nobody with the system key. /outbox lists the SMS and e-mails
// it sent; the routes under /test are a test's own calls (pay, vouchers, age checks, settings).
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http.Features;
using ZaltedexApi;

var app = ZaltedexServer.Build(args);
app.Run();

public record LoginPayload(string Username, string Password, string DeviceId);
public record ChangePasswordPayload(string CurrentPassword, string NewPassword);
public record EmailPayload(string Email, string PhoneNumber);
public record PhonePayload(string PhoneNumber, string Code);
public record UpdateEmailAddressPayload(string OldEmailAddress, string NewEmailAddress, string Password);
public record PreferencesPayload(bool? IsEmailOptIn, bool? IsSmsOptIn);
public record CardPayload(Guid? Id, bool? IsDefault, string NameOnCard, string Number, string Cvc, string ExpiryDate);
public record AgePayload(byte[] ProfileImage, byte[] DocumentImage, byte[] Video);
public record BasketPayload(long? OfferId, string VoucherCode, Guid? CardId, string Cvc, double? TopUpCreditAmount, double? VoucherAmount, double? AmountToPay, string StripeToken, string Name);
public record CreateAccountPayload(string FirstName, string LastName, string MobileNumber, string VerificationCode, string EmailAddress, string PostalCode,
    DateTime? DateOfBirth, bool? IsFemale, string Password, byte[] ProfileImage, byte[] DocumentImage, byte[] Video, bool? AgeVerificationSkipped);
public record VoucherPayload(string Code, double Amount);
public record AgeCheckPayload(bool Approve, string Reason);

public static class ZaltedexServer
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            builder.WebHost.UseUrls("http://127.0.0.1:21487");
        builder.WebHost.ConfigureKestrel(o => o.Limits.MaxRequestBodySize = 100_000_000);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
        var store = new Store(Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json")));
        var app = builder.Build();
        Map(app, store);
        return app;
    }

    private static object Ok(object result = null) => new { IsSuccess = true, ErrorMessage = (string)null, Result = result };

    private static object Fail(string message) => new { IsSuccess = false, ErrorMessage = message };

    private const string SignInFirst = "You must be signed in to do this.";

    private static Member Caller(HttpContext context, Store store) => store.ByKey(context.Request.Headers["apiKey"]);

    private static string BaseUrl(HttpContext context) => $"{context.Request.Scheme}://{context.Request.Host}/";

    private static object Profile(Member m) => new
    {
        m.FirstName, m.LastName, m.MobileNumber, PIN = m.Pin, AccountSecret = m.AccountSecret.ToString(), m.Email, m.Postcode,
        SiteId = (long?)null, m.IsFemale, m.IsEmailOptIn, m.IsSmsOptIn, m.DateOfBirth, m.Minutes, m.Credits,
        IsAgeVerified = m.VerificationStatus == VerificationStatus.Approved, VerificationStatus = (int)m.VerificationStatus,
        m.AgeVerificationRejectionReason, m.FirstMobileAppLoginDate, RequestUpdateProfilePicture = (m.AppRequest & 1) != 0, m.AppRequest,
        TanningStreak = 0, MembershipLevelID = 1, MembershipLevelAquiredDate = (DateTime?)null, MemberLevelProgress = 0.0,
    };

    private static void Map(WebApplication app, Store store)
    {
        var api = app.MapGroup("/api");
        // Every operation runs under the store's lock, one at a time.
        api.AddEndpointFilter((context, next) =>
        {
            lock (store.Lock)
                return ValueTask.FromResult(next(context).AsTask().GetAwaiter().GetResult());
        });

        api.MapGet("/MobileSettings/GetMobileSettings", () => Ok(store.Seed["MobileSettings"]));

        api.MapPost("/Authentication/Login", (LoginPayload p) =>
        {
            var member = store.ByEmail(p.Username);
            if (member?.Password == null || member.Password != p.Password)
                return Fail("The email address or password is incorrect.");
            member.ApiKey ??= Guid.NewGuid().ToString("N");
            member.DeviceId = p.DeviceId;
            member.FirstMobileAppLoginDate ??= DateTime.UtcNow;
            return Ok(new { UserId = member.Id, member.ApiKey, AccountSecret = member.AccountSecret.ToString(), member.FirstName, member.LastName, member.Email, member.IsEmailVerified });
        });

        api.MapPost("/Authentication/ChangePassword", (HttpContext c, ChangePasswordPayload p) =>
        {
            var member = Caller(c, store);
            if (member == null)
                return Fail(SignInFirst);
            if (member.Password != p.CurrentPassword)
                return Fail("The current password is incorrect.");
            if ((p.NewPassword ?? string.Empty).Length < 8)
                return Fail("The new password must be at least 8 characters long.");
            member.Password = p.NewPassword;
            return Ok();
        });

        api.MapPost("/Authentication/ResetPassword", (HttpContext c, EmailPayload p) =>
        {
            var member = store.ByEmail(p.Email);
            if (member?.Password == null)
                return Ok(new { IsEmailValid = false });
            store.Send("email", member.Email, $"To reset your password, follow {BaseUrl(c)}reset-password?member={member.Id}");
            return Ok(new { IsEmailValid = true });
        });

        api.MapPost("/Registration/IsEmailValid", (EmailPayload p) =>
        {
            var owner = store.ByEmail(p.Email);
            return Ok(owner == null || (owner.Password == null && owner.MobileNumber == Store.Phone(p.PhoneNumber)));
        });

        api.MapPost("/Registration/IsEmailVerified", (EmailPayload p) => Ok(store.ByEmail(p.Email)?.IsEmailVerified == true));

        api.MapPost("/Registration/SendSmsVerification", (HttpContext c, PhonePayload p) =>
        {
            var result = new { PasswordAlreadySet = false, VerificationSent = false, ErrorSendingVerification = false, InvalidNumber = false };
            if (!Store.IsUkMobile(p.PhoneNumber))
                return Ok(result with { InvalidNumber = true });
            if (store.ByPhone(p.PhoneNumber)?.Password != null)
                return Ok(result with { PasswordAlreadySet = true });
            store.SendSmsCode(p.PhoneNumber);
            return Ok(result with { VerificationSent = true });
        });

        api.MapPost("/Registration/VerifySmsCode", (PhonePayload p) =>
        {
            if (!store.CheckSmsCode(p.PhoneNumber, p.Code))
                return Fail("The verification code is not correct. Please check it and try again.");
            var known = store.ByPhone(p.PhoneNumber);
            return Ok(new { EmailAddress = known?.Email, known?.FirstName, known?.LastName, PostalCode = known?.Postcode, known?.DateOfBirth, known?.IsFemale, IsDateOfBirthVerified = known?.IsDateOfBirthVerified });
        });

        api.MapPost("/Registration/VerifySmsCodeAndChangeNumber", (HttpContext c, PhonePayload p) =>
        {
            var member = Caller(c, store);
            if (member == null)
                return Fail(SignInFirst);
            if (!store.CheckSmsCode(p.PhoneNumber, p.Code))
                return Fail("The verification code is not correct. Please check it and try again.");
            member.MobileNumber = Store.Phone(p.PhoneNumber);
            return Ok(new { });
        });

        api.MapPost("/Registration/CreateAccount", (HttpContext c, CreateAccountPayload p) =>
        {
            if (!store.WasVerified(p.MobileNumber, p.VerificationCode))
                return Fail("The mobile number has not been verified.");
            var existing = store.ByPhone(p.MobileNumber);
            if (existing?.Password != null)
                return Fail("An account with this mobile number already exists.");
            var owner = store.ByEmail(p.EmailAddress);
            if (owner != null && owner != existing)
                return Fail("The specified email is already taken.");
            if ((p.Password ?? string.Empty).Length < 8)
                return Fail("The password must be at least 8 characters long.");
            var member = existing ?? store.Add(new Member { MobileNumber = Store.Phone(p.MobileNumber) });
            var emailChanged = !string.Equals(member.Email, p.EmailAddress?.Trim(), StringComparison.OrdinalIgnoreCase);
            member.FirstName = p.FirstName;
            member.LastName = p.LastName;
            member.Email = p.EmailAddress?.Trim();
            member.Postcode = p.PostalCode;
            member.DateOfBirth = p.DateOfBirth;
            member.IsFemale = p.IsFemale ?? false;
            member.Password = p.Password;
            member.Pin = new Random().Next(0, 10000).ToString("D4");
            member.VerificationStatus = p.AgeVerificationSkipped == true ? VerificationStatus.Approved
                : p.ProfileImage?.Length > 0 || p.DocumentImage?.Length > 0 || p.Video?.Length > 0 ? VerificationStatus.Pending
                : VerificationStatus.Required;
            if (emailChanged || !member.IsEmailVerified)
                store.SendEmailVerification(member, BaseUrl(c));
            return Ok(new { IsEmailVerificationRequired = !member.IsEmailVerified });
        });

        api.MapPost("/Registration/UpdateEmailAddress", (HttpContext c, UpdateEmailAddressPayload p) =>
        {
            var member = store.ByEmail(p.OldEmailAddress);
            if (member?.Password == null || member.Password != p.Password)
                return Fail("The email address or password is incorrect.");
            if (store.ByEmail(p.NewEmailAddress) is Member other && other != member)
                return Fail("The specified email is already taken.");
            member.Email = p.NewEmailAddress.Trim();
            store.SendEmailVerification(member, BaseUrl(c));
            return Ok();
        });

        api.MapPost("/Registration/SetNewEmailAddress", (HttpContext c, string emailAddress) =>
        {
            var member = Caller(c, store);
            if (member == null)
                return Fail(SignInFirst);
            if (store.ByEmail(emailAddress) is Member other && other != member)
                return Fail("The specified email is already taken.");
            member.Email = emailAddress.Trim();
            store.SendEmailVerification(member, BaseUrl(c));
            return Ok();
        });

        api.MapPost("/Registration/ReferAFriendSendSMS", (HttpContext c, string refereeMobileNumber) =>
        {
            var member = Caller(c, store);
            if (member == null)
                return Ok(new { ReferrerAccountNotFound = true });
            var (queued, outcome, daysLeft) = store.Refer(member, refereeMobileNumber, (int?)store.Seed["MobileSettings"]["ReferralMaxReferralsPerDay"] ?? 5);
            var result = new JsonObject { [outcome] = true, ["SMSPutInQueueToSendLater"] = queued, ["DaysLeftUntilReferralExpires"] = daysLeft };
            return Ok(result);
        });

        api.MapGet("/Account/GetProfile", (HttpContext c) => Caller(c, store) is Member m ? Ok(Profile(m)) : Fail(SignInFirst));

        api.MapPost("/Account/UpdateCommunicationPreferences", (HttpContext c, PreferencesPayload p) =>
        {
            var member = Caller(c, store);
            if (member == null)
                return Fail(SignInFirst);
            member.IsEmailOptIn = p.IsEmailOptIn ?? false;
            member.IsSmsOptIn = p.IsSmsOptIn ?? false;
            return Ok(Profile(member));
        });

        api.MapPost("/Account/UpdateName", (HttpContext c, string firstName, string lastName) =>
        {
            var member = Caller(c, store);
            if (member == null)
                return Fail(SignInFirst);
            (member.FirstName, member.LastName) = (firstName, lastName);
            return Ok();
        });

        api.MapPost("/Account/UpdatePinNumber", (HttpContext c, string newPinNumber) =>
        {
            var member = Caller(c, store);
            if (member == null)
                return Fail(SignInFirst);
            if (newPinNumber?.Length != 4 || !newPinNumber.All(char.IsDigit))
                return Fail("The PIN must be 4 numbers.");
            member.Pin = newPinNumber;
            return Ok();
        });

        api.MapPost("/Account/UpdateProfilePicture", (HttpContext c, [Microsoft.AspNetCore.Mvc.FromBody] byte[] picture) =>
        {
            var member = Caller(c, store);
            if (member == null)
                return Fail(SignInFirst);
            if (!(picture?.Length > 0))
                return Fail("There is no picture.");
            member.ProfilePicture = picture;
            member.AppRequest &= ~1;
            return Ok();
        });

        api.MapPost("/Account/VerifyAge", (HttpContext c, AgePayload p) =>
        {
            var member = Caller(c, store);
            if (member == null)
                return Fail(SignInFirst);
            if (!(p.ProfileImage?.Length > 0) || !(p.DocumentImage?.Length > 0) || !(p.Video?.Length > 0))
                return Fail("A photo of you, a photo of your ID and a video are all needed.");
            member.VerificationStatus = VerificationStatus.Pending;
            member.AgeVerificationRejectionReason = null;
            member.AppRequest = 0;
            return Ok();
        });

        api.MapGet("/Account/GetSavedCards", (HttpContext c) => Caller(c, store) is Member m
            ? Ok(m.Cards.Select(card => new { card.Id, card.IsDefault, card.NameOnCard, Number = card.LastDigits, card.ExpiryDate, card.CreditCardType }).ToList())
            : Fail(SignInFirst));

        api.MapPost("/Account/AddCard", (HttpContext c, CardPayload p) =>
        {
            var member = Caller(c, store);
            if (member == null)
                return Fail(SignInFirst);
            var number = Store.Phone(p.Number);
            if (Store.CardError(number, p.ExpiryDate, p.Cvc) is string error)
                return Fail(error);
            var isDefault = p.IsDefault == true || member.Cards.Count == 0;
            if (isDefault)
                member.Cards.ForEach(card => card.IsDefault = false);
            member.Cards.Add(new Card { Id = Guid.NewGuid(), IsDefault = isDefault, NameOnCard = p.NameOnCard, LastDigits = number[^4..], ExpiryDate = p.ExpiryDate, CreditCardType = Store.CardType(number) });
            return Ok();
        });

        api.MapPost("/Account/RemoveCard", (HttpContext c, Guid cardId) =>
        {
            var member = Caller(c, store);
            if (member == null)
                return Fail(SignInFirst);
            return member.Cards.RemoveAll(card => card.Id == cardId) > 0 ? Ok() : Fail("The card was not found.");
        });

        api.MapPost("/Account/SetDefaultCardPreference", (HttpContext c, Guid cardId, bool isDefault) =>
        {
            var member = Caller(c, store);
            var target = member?.Cards.FirstOrDefault(card => card.Id == cardId);
            if (target == null)
                return Fail(member == null ? SignInFirst : "The card was not found.");
            if (isDefault)
                member.Cards.ForEach(card => card.IsDefault = false);
            target.IsDefault = isDefault;
            return Ok();
        });

        api.MapGet("/Studio/GetStudios", () => Ok(store.Seed["Studios"]));

        api.MapGet("/Studio/GetClosestStudios", (string postcode) =>
        {
            var key = (postcode ?? string.Empty).Trim().ToUpperInvariant();
            var known = store.Seed["Postcodes"].AsObject()
                .FirstOrDefault(p => p.Key == key || p.Key.Replace(" ", "") == key.Replace(" ", ""));
            if (known.Value == null)
                return Fail("We couldn't find that postcode. Please check it and try again.");
            var (lat, lng) = ((double)known.Value[0], (double)known.Value[1]);
            return Ok(store.Seed["Studios"].AsArray()
                .OrderBy(s => Store.Miles(lat, lng, (double)s["Lat"], (double)s["Lng"])).ToList());
        });

        api.MapGet("/Ecommerce/GetOffers", (HttpContext c) =>
        {
            var member = Caller(c, store);
            return Ok(store.Seed["Offers"].AsArray()
                .Where(o => (bool?)o["IsFirstTimeOffer"] != true || member?.HasBoughtFirstTimeOffer != true).ToList());
        });

        api.MapGet("/Ecommerce/GetPromos", () => Ok(store.Seed["Promos"]));

        api.MapGet("/Ecommerce/ValidateVoucherCode", (HttpContext c, string code) =>
        {
            if (Caller(c, store) == null)
                return Fail(SignInFirst);
            return store.VoucherAmount(code) is double amount
                ? Ok(new { Amount = amount, Code = code })
                : Fail("This gift card/voucher code is not valid or has already been used.");
        });

        api.MapPost("/Ecommerce/VoucherOnlyPayment", (HttpContext c, BasketPayload p) =>
        {
            var member = Caller(c, store);
            string reason = member == null ? "Not signed in"
                : store.Price(p.OfferId, p.TopUpCreditAmount) is not double price ? "Nothing to pay for"
                : store.VoucherAmount(p.VoucherCode) is not double voucher ? "The voucher is not valid"
                : voucher < price ? "The voucher does not cover the price"
                : null;
            if (reason != null)
            {
                c.Response.StatusCode = 400;
                c.Features.Get<IHttpResponseFeature>().ReasonPhrase = reason;
                return Results.Empty;
            }
            store.Fulfil(member, p.OfferId, p.TopUpCreditAmount, p.VoucherCode);
            return Results.Ok();
        });

        api.MapPost("/Ecommerce/CreateCheckoutSession", (HttpContext c, BasketPayload p) =>
        {
            var member = Caller(c, store);
            if (member == null)
                return Fail(SignInFirst);
            if (store.Price(p.OfferId, p.TopUpCreditAmount) is not double price)
                return Fail("There is nothing in the basket.");
            var voucher = string.IsNullOrEmpty(p.VoucherCode) ? 0 : store.VoucherAmount(p.VoucherCode);
            if (voucher == null)
                return Fail("This gift card/voucher code is not valid or has already been used.");
            var amount = Math.Max(0, price - voucher.Value);
            if (amount == 0)
                return Ok(new { StripeCheckoutUrl = (string)null });
            var payment = new Payment { Id = Guid.NewGuid(), MemberId = member.Id, Amount = amount, Name = p.Name, OfferId = p.OfferId, TopUpCreditAmount = p.TopUpCreditAmount, VoucherCode = p.VoucherCode };
            store.Payments[payment.Id] = payment;
            return Ok(new { StripeCheckoutUrl = $"{BaseUrl(c)}checkout/{payment.Id}" });
        });

        api.MapPost("/Ecommerce/ProcessBasket", (HttpContext c, BasketPayload p) =>
        {
            var member = Caller(c, store);
            if (member == null)
                return Fail(SignInFirst);
            if (member.Cards.All(card => card.Id != p.CardId))
                return Fail("The card was not found.");
            if (store.Price(p.OfferId, p.TopUpCreditAmount) is not double price)
                return Fail("There is nothing in the basket.");
            var payment = new Payment { Id = Guid.NewGuid(), MemberId = member.Id, Amount = Math.Max(0, price - (store.VoucherAmount(p.VoucherCode) ?? 0)), Name = p.Name, OfferId = p.OfferId, TopUpCreditAmount = p.TopUpCreditAmount, VoucherCode = p.VoucherCode, CardId = p.CardId };
            store.Payments[payment.Id] = payment;
            return Fail("The card payment is waiting for the bank's authorisation.");
        });

        // The hosted checkout page: it reloads itself until the payment is paid, then goes on to the app.
        app.MapGet("/checkout/{id:guid}", (Guid id) =>
        {
            lock (store.Lock)
            {
                if (!store.Payments.TryGetValue(id, out var payment))
                    return Results.NotFound();
                if (payment.Paid)
                    return Results.Redirect("zaltedex://checkoutstatussuccess");
                // The page takes no card details, and nothing on it can pay. Only a POST to
                // /test/payments/{id}/pay marks the payment paid. A real Stripe Checkout page
                // differs: the buyer enters a card on it and is sent to the success address once
                // Stripe takes the payment.
                return Results.Content($"<html><head><meta http-equiv=\"refresh\" content=\"1\"></head><body><h1>{payment.Name}</h1><p>£{payment.Amount:0.00}: waiting for the payment.</p><a href=\"/checkout/{id}/cancel\">Cancel</a></body></html>", "text/html");
            }
        });
        app.MapGet("/checkout/{id:guid}/cancel", () => Results.Redirect("zaltedex://checkoutstatuscancel"));

        app.MapGet("/verify-email", (string token) =>
        {
            lock (store.Lock)
                return store.ConfirmEmail(token) ? Results.Content("Your e-mail address is confirmed.") : Results.NotFound();
        });

        app.MapGet("/outbox", (string to = null) => store.Outbox.Where(m => to == null || m.To == to || m.To == Store.Phone(to)));

        var test = app.MapGroup("/test");
        test.MapPost("/payments/{id:guid}/pay", (Guid id) =>
        {
            lock (store.Lock)
            {
                if (!store.Payments.TryGetValue(id, out var payment) || payment.Paid)
                    return Results.NotFound();
                payment.Paid = true;
                store.Fulfil(store.ById(payment.MemberId), payment.OfferId, payment.TopUpCreditAmount, payment.VoucherCode);
                return Results.Ok();
            }
        });
        test.MapGet("/payments", () =>
        {
            lock (store.Lock)
                return store.Payments.Values.ToList();
        });
        test.MapPost("/vouchers", (VoucherPayload p) =>
        {
            lock (store.Lock)
                store.AddVoucher(p.Code, p.Amount);
            return Results.Ok();
        });
        test.MapPost("/members/{email}/age-check", (string email, AgeCheckPayload p) =>
        {
            lock (store.Lock)
            {
                var member = store.ByEmail(email);
                if (member?.VerificationStatus != VerificationStatus.Pending)
                    return Results.NotFound();
                member.VerificationStatus = p.Approve ? VerificationStatus.Approved : VerificationStatus.Rejected;
                member.AgeVerificationRejectionReason = p.Approve ? null : p.Reason;
                return Results.Ok();
            }
        });
        test.MapPost("/members/{email}/app-request", (string email, JsonObject request) =>
        {
            lock (store.Lock)
            {
                if (store.ByEmail(email) is not Member member)
                    return Results.NotFound();
                member.AppRequest = (int)request["Flags"];
                return Results.Ok();
            }
        });
        test.MapPost("/mobile-settings", (JsonObject changes) =>
        {
            lock (store.Lock)
            {
                foreach (var (key, value) in changes)
                    store.Seed["MobileSettings"][key] = value?.DeepClone();
            }
            return Results.Ok();
        });
        test.MapGet("/members/{email}", (string email) =>
        {
            lock (store.Lock)
                return store.ByEmail(email) is Member m ? Results.Ok(new { m.Id, m.ApiKey, m.DeviceId, Profile = Profile(m) }) : Results.NotFound();
        });
    }
}
