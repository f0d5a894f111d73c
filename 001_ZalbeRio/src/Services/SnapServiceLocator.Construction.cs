/*
 * Builds the app's services once, in dependency order. One identity service, one alerting
 * connectivity service and one HttpClient are shared among them. Identity comes first because the
 * authorization and authentication services take it. Authentication is built before the API and
 * positions services, which are given it.
 */
using Microsoft.Rest;
using ZalbeRio.Abstractions;
using ZalbeRio.Config;
using System;
using System.Net.Http;

namespace ZalbeRio.Services
{
    partial class SnapServiceLocator : ISnapServiceLocator
	{
        public ISnapNativeServiceLocator Native { get; }

        public SnapServiceLocator(App app, ISnapNativeServiceLocator nativeServices)
        {
            // A null native locator throws at once rather than failing on first use.
            this.Native = nativeServices ?? throw new ArgumentNullException(nameof(nativeServices));

            this.Config = ConfigOptions.Instance;

            var httpClient = this.CreateHttpClient(this.Config);

            this.IdentityService = new IdentityService();

            this.ConnectivityService = new ConnectivityService();

            this.AuthorizationService = new AuthorizationService(this.IdentityService);

            this.AuthenticationService = new AuthenticationService(app, this.Config, this.IdentityService, this.ConnectivityService);

            this.ApiService = new ApiService(this.Config, this.AuthenticationService, this.ConnectivityService, httpClient);

            this.NotificationHubService = new NotificationHubService(this.Config, this.ConnectivityService , httpClient);

            this.PositionsService = new PositionsService(this.AuthenticationService, this.ApiService);
        }

        private HttpClient CreateHttpClient(IConfigOptions config)
        {
            var handler = new HttpClientHandler();

            // Requests pass through RetryDelegatingHandler before the plain handler; the 30-second
            // timeout covers each whole SendAsync call.
            var retryHandler = new RetryDelegatingHandler() { InnerHandler = handler };

            var httpClient = new HttpClient(retryHandler)
            {
                BaseAddress = new Uri(config.ApiUri),
                Timeout = TimeSpan.FromSeconds(30),
            };

            return httpClient;
        }
    }
}
