// Stand-in for the app's backend (it can't be reached from here): the members, codes, cards,
// referrals, vouchers and payments it keeps, in memory, with the rules each operation applies.
// Its SMS gateway and mailer are an outbox. It is a billing stand-in too: payments, vouchers and
// age checks only change when a test's own call says so.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ZaltedexApi;

public enum VerificationStatus { Required = -1, Pending = 0, Approved = 1, Rejected = 2 }

public class Member
{
    public int Id { get; set; }
    public string ApiKey { get; set; }
    public Guid AccountSecret { get; set; } = Guid.NewGuid();
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string MobileNumber { get; set; }
    public string Email { get; set; }
    public bool IsEmailVerified { get; set; }
    public string Password { get; set; }
    public string Pin { get; set; }
    public string Postcode { get; set; }
    public DateTime? DateOfBirth { get; set; }
    public bool IsFemale { get; set; }
    public bool IsDateOfBirthVerified { get; set; }
    public bool IsEmailOptIn { get; set; }
    public bool IsSmsOptIn { get; set; }
    public double Minutes { get; set; }
    public double Credits { get; set; }
    public VerificationStatus VerificationStatus { get; set; } = VerificationStatus.Required;
    public string AgeVerificationRejectionReason { get; set; }
    public int AppRequest { get; set; }
    public DateTime? FirstMobileAppLoginDate { get; set; }
    public string DeviceId { get; set; }
    public byte[] ProfilePicture { get; set; }
    public bool HasBoughtFirstTimeOffer { get; set; }
    public List<Card> Cards { get; } = new();
}

public class Card
{
    public Guid Id { get; set; }
    public bool IsDefault { get; set; }
    public string NameOnCard { get; set; }
    public string LastDigits { get; set; }
    public string ExpiryDate { get; set; }
    public int CreditCardType { get; set; }
}

/// <summary>A checkout session or a card payment: unpaid until a test's own call pays it.</summary>
public class Payment
{
    public Guid Id { get; set; }
    public int MemberId { get; set; }
    public double Amount { get; set; }
    public string Name { get; set; }
    public long? OfferId { get; set; }
    public double? TopUpCreditAmount { get; set; }
    public string VoucherCode { get; set; }
    public Guid? CardId { get; set; }
    public bool Paid { get; set; }
}

public record Message(string Kind, string To, string Text, DateTime SentUtc);

public class Store
{
    public const string SystemApiKey = "<system-api-key>";
    private static readonly Regex UkMobile = new(@"^07\d{9}$");

    private readonly object _lock = new();
    private readonly Random _random = new();
    private readonly List<Member> _members = new();
    private readonly Dictionary<string, string> _smsCodes = new();
    private readonly HashSet<(string Phone, string Code)> _verifiedCodes = new();
    private readonly Dictionary<string, int> _emailTokens = new();
    private readonly Dictionary<string, double> _vouchers = new(StringComparer.OrdinalIgnoreCase);
    private readonly HashSet<string> _redeemedVouchers = new(StringComparer.OrdinalIgnoreCase);
    private readonly List<(int ReferrerId, string Phone, DateTime SentUtc)> _referrals = new();
    private readonly List<Message> _outbox = new();

    public Store(JsonObject seed)
    {
        Seed = seed;
        foreach (var record in seed["Members"]?.AsArray() ?? new JsonArray())
        {
            _members.Add(new Member
            {
                Id = NextMemberId(),
                FirstName = (string)record["FirstName"],
                LastName = (string)record["LastName"],
                MobileNumber = (string)record["MobileNumber"],
                Email = (string)record["Email"],
                IsEmailVerified = true,
                Postcode = (string)record["Postcode"],
                DateOfBirth = (DateTime?)record["DateOfBirth"],
                IsFemale = (bool?)record["IsFemale"] ?? false,
                IsDateOfBirthVerified = (bool?)record["IsDateOfBirthVerified"] ?? false,
            });
        }
    }

    public JsonObject Seed { get; }

    public Dictionary<Guid, Payment> Payments { get; } = new();

    public object Lock => _lock;

    public IReadOnlyList<Message> Outbox
    {
        get { lock (_lock) return _outbox.ToList(); }
    }

    public static string Phone(string number) => (number ?? string.Empty).Replace(" ", string.Empty);

    public static bool IsUkMobile(string number) => UkMobile.IsMatch(Phone(number));

    public Member ByKey(string apiKey) => apiKey == SystemApiKey ? null : _members.FirstOrDefault(m => m.ApiKey != null && m.ApiKey == apiKey);

    public Member ByEmail(string email) =>
        _members.FirstOrDefault(m => string.Equals(m.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

    public Member ByPhone(string phone) => _members.FirstOrDefault(m => m.MobileNumber == Phone(phone));

    public Member ById(int id) => _members.FirstOrDefault(m => m.Id == id);

    private int NextMemberId() => 1000 + _members.Count + 1;

    public Member Add(Member member)
    {
        member.Id = NextMemberId();
        _members.Add(member);
        return member;
    }

    public void Send(string kind, string to, string text)
    {
        var message = new Message(kind, to, text, DateTime.UtcNow);
        _outbox.Add(message);
        Console.WriteLine($"[{kind} to {to}] {text}");
    }

    /// <summary>Sends a new code of five digits to the number, replacing any earlier one.</summary>
    public void SendSmsCode(string phone)
    {
        var code = _random.Next(0, 100000).ToString("D5");
        _smsCodes[Phone(phone)] = code;
        Send("sms", Phone(phone), $"Your Zaltedex verification code is {code}");
    }

    public bool CheckSmsCode(string phone, string code)
    {
        if (!_smsCodes.TryGetValue(Phone(phone), out var issued) || issued != code?.Trim())
            return false;
        _verifiedCodes.Add((Phone(phone), issued));
        return true;
    }

    public bool WasVerified(string phone, string code) => _verifiedCodes.Contains((Phone(phone), code?.Trim()));

    public void SendEmailVerification(Member member, string baseUrl)
    {
        member.IsEmailVerified = false;
        var token = Guid.NewGuid().ToString("N");
        _emailTokens[token] = member.Id;
        Send("email", member.Email, $"Please confirm your e-mail address: {baseUrl}verify-email?token={token}");
    }

    public bool ConfirmEmail(string token)
    {
        if (token == null || !_emailTokens.Remove(token, out var id))
            return false;
        ById(id).IsEmailVerified = true;
        return true;
    }

    public void AddVoucher(string code, double amount) => _vouchers[code] = amount;

    /// <summary>The amount of a voucher that exists and is not redeemed yet, else null.</summary>
    public double? VoucherAmount(string code) =>
        code != null && _vouchers.TryGetValue(code, out var amount) && !_redeemedVouchers.Contains(code) ? amount : null;

    public JsonObject Offer(long? offerId) =>
        Seed["Offers"].AsArray().Select(o => o.AsObject()).FirstOrDefault(o => (long?)o["OfferId"] == offerId);

    /// <summary>The price of a basket before any voucher: its offer's cost, else the top-up.</summary>
    public double? Price(long? offerId, double? topUp) => offerId != null ? (double?)Offer(offerId)?["Cost"] : topUp;

    /// <summary>Credits what was bought: an offer's value to its balance, a top-up of £N as N credits; redeems the voucher.</summary>
    public void Fulfil(Member member, long? offerId, double? topUp, string voucherCode)
    {
        var offer = offerId != null ? Offer(offerId) : null;
        if (offer != null)
        {
            var value = (double?)offer["Value"] ?? 0;
            if ((long?)offer["BalanceType"] == 7)
                member.Minutes += value;
            else
                member.Credits += value;
            if ((bool?)offer["IsFirstTimeOffer"] == true)
                member.HasBoughtFirstTimeOffer = true;
        }
        else
        {
            member.Credits += topUp ?? 0;
        }
        if (!string.IsNullOrEmpty(voucherCode))
            _redeemedVouchers.Add(voucherCode);
    }

    public (bool Queued, string Outcome, int? DaysLeft) Refer(Member referrer, string refereePhone, int maxPerDay)
    {
        var phone = Phone(refereePhone);
        if (!IsUkMobile(phone))
            return (false, "InvalidNumber", null);
        if (ByPhone(phone)?.Password != null)
            return (false, "RefereeAccountAlreadyExists", null);
        var now = DateTime.UtcNow;
        var active = _referrals.Where(r => r.Phone == phone && r.SentUtc > now.AddDays(-7)).OrderBy(r => r.SentUtc).FirstOrDefault();
        if (active.Phone != null)
            return (false, "ActiveReferralAlreadyExists", (int)Math.Ceiling((active.SentUtc.AddDays(7) - now).TotalDays));
        if (_referrals.Count(r => r.ReferrerId == referrer.Id && r.SentUtc.Date == now.Date) >= maxPerDay)
            return (false, "MaxReferralPerDayCountLimitReached", null);
        _referrals.Add((referrer.Id, phone, now));
        var hour = DateTime.Now.Hour;
        var queued = hour >= 21 || hour < 8;
        Send("sms", phone, $"{referrer.FirstName} has invited you to Zaltedex: sign up and get 15 FREE minutes.{(queued ? " (queued until the morning)" : string.Empty)}");
        return (queued, "SMSSent", null);
    }

    public static int CardType(string number) =>
        number.StartsWith("4") ? 1
        : Regex.IsMatch(number, "^5[1-5]") ? 2
        : Regex.IsMatch(number, "^3[47]") ? 3
        : Regex.IsMatch(number, "^3[068]") ? 4
        : 5;

    /// <summary>A card number, an expiry as MMyy that has not passed, and a CVC of 3 or 4 digits.</summary>
    public static string CardError(string number, string expiry, string cvc)
    {
        if (number == null || !Regex.IsMatch(number, @"^\d{12,19}$"))
            return "The card number is not valid.";
        if (expiry == null || !DateTime.TryParseExact(expiry, "MMyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var month)
            || month.AddMonths(1) <= DateTime.UtcNow)
            return "The expiry date is not valid.";
        if (cvc == null || !Regex.IsMatch(cvc, @"^\d{3,4}$"))
            return "The CVC is not valid.";
        return null;
    }

    /// <summary>Great-circle distance in miles.</summary>
    public static double Miles(double lat1, double lng1, double lat2, double lng2)
    {
        double Rad(double d) => d * Math.PI / 180;
        var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2) + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lng2 - lng1) / 2), 2);
        return 3958.8 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
    }

    public static JsonObject Load(string path) => JsonNode.Parse(File.ReadAllText(path)).AsObject();
}
