using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace SymeNix.Features.Dashboard
{
    /// <summary>
    /// Holds the inputs for one sign-in code; Timestamp is set by the caller before each
    /// GenerateCode call.
    /// </summary>
    public class QRCodeModel
    {
        private const string DateTimeStringFormat = "MMddHHmmss";
        private const string AccountIdStringFormat = "D7";

        public string Version { get; set; }
        public long? AccountId { get; set; }
        public DateTime? Timestamp { get; set; }
        public Guid? AccountSecret { get; set; }
        public string DeviceId { get; set; }

        /// <summary>
        /// Returns a code consisting of Version (2) + AccountId (7 digits) + Timestamp (MMddHHmmss) + DeviceId
        /// + the first 8 Base64 characters of a SHA-256 hash.
        /// The hash is computed over the version, account id, timestamp, account secret and device id.
        /// Returns null when any of the required values is missing.
        /// </summary>
        public string GenerateCode()
        {
            // A two-character Version keeps the fixed-width prefix parseable; for example "01" +
            // "0001234" + "0315142530" + "a1b2c3" + 8 hash chars.
            if (string.IsNullOrEmpty(Version) || Version.Length != 2
                || !Timestamp.HasValue
                || !AccountId.HasValue
                || !AccountSecret.HasValue || DeviceId == null)
            {
                return null;
            }

            // "D7" zero-pads the account id to seven digits, but an id of eight or more digits
            // widens the field.
            return $"{Version}"
                   + $"{AccountId?.ToString(AccountIdStringFormat)}"
                   + $"{Timestamp?.ToString(DateTimeStringFormat, CultureInfo.InvariantCulture)}"
                   + $"{DeviceId}"
                   + $"{GenerateQRCodeHash().Substring(0, 8)}";
        }

        private string GenerateQRCodeHash()
        {
            // Here AccountId is unpadded, so the hash input differs from the visible code: 1234
            // hashes as "1234" but appears as "0001234".
            var rawValue = $"{Version}"
                         + $"{AccountId}"
                         + $"{Timestamp?.ToString(DateTimeStringFormat, CultureInfo.InvariantCulture)}"
                         + $"{AccountSecret}"
                         + $"{DeviceId}";

            try
            {
                var bytes = Encoding.ASCII.GetBytes(rawValue);

                using (var hash = SHA256.Create())
                {
                    // Returns the Base64 form of the 32 byte hash; the caller uses only its first 8 characters.
                    return Convert.ToBase64String(hash.ComputeHash(bytes));
                }
            }
            catch (Exception)
            {
                // A null here would make Substring in GenerateCode throw.
                return null;
            }
        }
    }
}
