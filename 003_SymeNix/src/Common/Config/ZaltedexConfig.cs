namespace SymeNix.Common.Config
{
    public static class ZaltedexConfig
    {
        /// <summary>
        /// Stripe merchant id to enable Apple Pay (B2C Live)
        /// </summary>
        public const string StripeMerchantId = "<stripe-merchant-id>";

        public static string MsAppCenterSecretAndroid =>
              GetSettingValue(new ConfigSettingValue<string>()
              {
                  Debug = "<app-center-secret-android>",
                  QA = "<app-center-secret-android>",
                  Live = "<app-center-secret-android>",
              });

        public static string MsAppCenterSecretiOS =>
              GetSettingValue(new ConfigSettingValue<string>()
              {
                  Debug = "<app-center-secret-ios>",
                  QA = "<app-center-secret-ios>",
                  Live = "<app-center-secret-ios>",
              });

        public static string StripePublishableKey =>
               GetSettingValue(new ConfigSettingValue<string>()
               {
                   Debug = "<stripe-publishable-key-test>",
                   QA = "<stripe-publishable-key-test>",
                   Live = "<stripe-publishable-key-live>",
               });

        /// <summary>
        /// SYMENIX_API_BASE_URL points the app at another server; without it the setting below stands.
        /// </summary>
        public static string ApiBaseUrl =>
               System.Environment.GetEnvironmentVariable("SYMENIX_API_BASE_URL") ?? GetSettingValue(new ConfigSettingValue<string>()
               {
                   Debug = "http://10.0.2.2:21487/",
                   QA = "https://mobile-api-qa.example/",
                   Live = "https://mobile-api-live.example/",
               });

        public static string SystemApiKey => "<system-api-key>";

        /// <summary>
        /// Period in milliseconds: 5000 is five seconds.
        /// </summary>
        public static int QRCodeRotationPeriodInMs => 5000;

        public static string QRCodeVersion => "02";

        /// <summary>
        /// Gets the setting value.
        /// </summary>
        /// <param name="configValues">The configuration values.</param>
        /// <returns>configuration setting</returns>
        private static T GetSettingValue<T>(ConfigSettingValue<T> configValues)
        {
            // For reference types the default is null; for value types such as int it is zero.
            T defaultValue = default(T);
            T valueToReturn = defaultValue;

            // The build chooses: a Debug build reads the Debug value, a QA build the QA value, any
            // other the Live value.
#if DEBUG
            valueToReturn = configValues.Debug;
#elif QA
            valueToReturn = configValues.QA;
#else
            if (configValues.Live != null)
            {
                valueToReturn = configValues.Live;
            }
#endif

            // A missing or default value falls back to Debug, so a null QA or Live string returns
            // the Debug one.
            if (valueToReturn == null || valueToReturn.Equals(defaultValue))
            {
                return configValues.Debug;
            }
            else
            {
                return valueToReturn;
            }
        }

        /// <summary>
        /// Holds one candidate value per environment for a single setting.
        /// </summary>
        private class ConfigSettingValue<T>
        {
            public T Debug { get; set; }
            public T QA { get; set; }
            public T Live { get; set; }
        }
    }
}
