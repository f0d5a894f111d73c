/*
 * Sends device push registrations and tag updates to the app's API through ApiServiceBase. Each
 * request is authenticated with an API key header instead of a user token. Both calls PUT their
 * JSON body and return the base response, with errors mapped by SendAsync.
 */
using ZalbeRio.Abstractions;
using ZalbeRio.Models;
using ZalbeRio.Services;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace ZalbeRio.Services
{
    public class NotificationHubService : ApiServiceBase, INotificationHubService
    {
        private readonly string apiKey;

        public NotificationHubService(IConfigOptions config, IConnectivityService connectivityService, HttpClient httpClient) : base(config, connectivityService, httpClient)
        {
            this.apiKey = config.ApiKey;
        }

        public async Task<HttpResponse> UpdateNotificationHubRegistrationAsync(PushNotificationRegistration registration)
        {
            return await this.SendAsync<HttpResponse>("notificationhub/installations", HttpMethod.Put, registration, null, null);
        }

        public async Task<HttpResponse> UpdateNotificationHubTagsAsync(string deviceId, string[] tags)
        {
            // The device id is placed in the path unescaped, so it must contain only URL-safe
            // characters.
            return await this.SendAsync<HttpResponse>($"notificationhub/installations/{deviceId}/tags", HttpMethod.Put, tags, null, null);
        }

        /// <summary>
        /// The key is added after the base has built the URL and body, so every request from this
        /// service carries it.
        /// </summary>
        protected override async Task<HttpRequestMessage> CreateUserRequest(string uri, HttpMethod method, object content)
        {
            var request = await base.CreateUserRequest(uri, method, content);

            request.Headers.Add("X-Api-Key", apiKey);

            return request;
        }
    }
}
