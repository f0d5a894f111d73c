/*
 * Reads a JSON settings resource embedded in this assembly into one shared ConfigOptions instance,
 * built when the type is first used and exposed through IConfigOptions.
 */
using System.IO;
using Newtonsoft.Json;
using ZalbeRio.Abstractions;

namespace ZalbeRio.Config
{
    /// <summary>
    /// The settings file that ships inside this assembly, read once.
    /// </summary>
    public class ConfigOptions : IConfigOptions
    {
        /// <summary>
        /// Built by the static initializer, so Load runs once and every caller shares the same
        /// object.
        /// </summary>
        public static ConfigOptions Instance { get; } = Load();

        public string Authority { get; set; }
        public string ClientId { get; set; }
        public string Secret { get; set; }
        public string Policy { get; set; }
        public string PasswordResetPolicy { get; set; }
        public string SignUpPolicy { get; set; }
        public string ApiUri { get; set; }
        public string GoogleMapsAndroidApiKey { get; set; }
        public string ApiKey { get; set; }
        public string ScopesBaseUri { get; set; }
        public string RedirectUri { get; set; }
        public string GraphUri { get; set; }
        public string GraphTokenUri { get; set; }
        public string TwilioUri { get; set; }

        private static ConfigOptions Load()
        {
            // The name must match the embedded resource exactly; if it does not, the stream is
            // null, StreamReader throws, and the first access to Instance fails.
            using (var stream = typeof(ConfigOptions).Assembly.GetManifestResourceStream("ZalbeRio.settings.json"))
            using (var reader = new StreamReader(stream))
            {
                // Json.NET fills properties whose names match JSON keys; keys the file lacks leave
                // those properties null.
                return JsonConvert.DeserializeObject<ConfigOptions>(reader.ReadToEnd());
            }
        }
    }
}
