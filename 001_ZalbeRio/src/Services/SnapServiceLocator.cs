/*
 * Declares the locator's service properties; they are get-only and set once in the constructor, so
 * the same instances are shared for the locator's lifetime.
 */
using Microsoft.Rest;
using ZalbeRio.Abstractions;
using System.Net.Http;

namespace ZalbeRio.Services
{
    partial class SnapServiceLocator : ISnapServiceLocator
    {
        public IConfigOptions Config { get; }

        public IAuthorizationService AuthorizationService { get; }

        public IIdentityService IdentityService { get; }

        public IApiService ApiService { get; }

        public INotificationHubService NotificationHubService { get; }

        public IPositionsService PositionsService { get; }

        public IAuthenticationService AuthenticationService { get; }

        public IConnectivityService ConnectivityService { get; }
    }
}
