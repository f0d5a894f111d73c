using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Twilio.Clients;
using Twilio.Http;

namespace ZalbeRio.Services
{
    /// <summary>
    /// Sends the requests meant for one base address to the base address the settings name
    /// instead.
    /// </summary>
    public class RebaseHandler : DelegatingHandler
    {
        private readonly string fromBase;
        private readonly string toBase;

        public RebaseHandler(string fromBase, string toBase) : base(new HttpClientHandler())
        {
            this.fromBase = fromBase;
            this.toBase = toBase;
        }

        /// <summary>
        /// A Twilio client whose Verify calls go to the settings' Twilio address.
        /// </summary>
        public static TwilioRestClient TwilioClientFor(string accountSid, string authToken, string twilioUri)
        {
            var httpClient = new System.Net.Http.HttpClient(new RebaseHandler("https://verify.twilio.com/", twilioUri));
            return new TwilioRestClient(accountSid, authToken, httpClient: new SystemNetHttpClient(httpClient));
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var uri = request.RequestUri.ToString();
            if (uri.StartsWith(fromBase, StringComparison.OrdinalIgnoreCase))
            {
                request.RequestUri = new Uri(toBase + uri.Substring(fromBase.Length));
            }

            return base.SendAsync(request, cancellationToken);
        }
    }
}
