using System;
using SymeNix.Common;
using SymeNix.Common.Config;
using SymeNix.Common.Helpers;
using Xunit;

namespace SymeNix.Tests
{
    /// <summary>The small rules that sign-in, registration and the API calls rest on.</summary>
    public class RulesTests
    {
        [Theory]
        [InlineData("member@example.com", true)]
        [InlineData("", false)]
        [InlineData("   ", false)]
        [InlineData("not-an-email", false)]
        [InlineData("Name <member@example.com>", false)]
        public void EmailIsValidOnlyWhenItParsesUnchanged(string email, bool valid)
        {
            Assert.Equal(valid, EmailUtilities.IsValidEmail(email));
        }

        [Fact]
        public void ApiBaseUrlIsTheSettingElseTheBuildsOwnValue()
        {
            var setting = Environment.GetEnvironmentVariable("SYMENIX_API_BASE_URL");
            try
            {
                Environment.SetEnvironmentVariable("SYMENIX_API_BASE_URL", null);
#if DEBUG
                Assert.Equal("http://10.0.2.2:21487/", ZaltedexConfig.ApiBaseUrl);
                Assert.Equal("<stripe-publishable-key-test>", ZaltedexConfig.StripePublishableKey);
#else
                Assert.Equal("https://mobile-api-live.example/", ZaltedexConfig.ApiBaseUrl);
#endif
                Environment.SetEnvironmentVariable("SYMENIX_API_BASE_URL", "http://127.0.0.1:5000/");
                Assert.Equal("http://127.0.0.1:5000/", ZaltedexConfig.ApiBaseUrl);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SYMENIX_API_BASE_URL", setting);
            }
        }

        [Fact]
        public void GuardRejectsBlankStringsAndWrongLengths()
        {
            Assert.Throws<ArgumentNullException>(() => Guard.AgainstEmptyString(" ", "v"));
            Assert.Throws<ArgumentException>(() => Guard.AgainstStringLength("12345", 4, "v"));
            Guard.AgainstStringLength("1234", 4, "v");
            Assert.Throws<ArgumentNullException>(() => Guard.AgainstArrayNullOrEmpty(null, "v"));
            Assert.Throws<ArgumentNullException>(() => Guard.AgainstArrayNullOrEmpty(new byte[0], "v"));
        }
    }
}
