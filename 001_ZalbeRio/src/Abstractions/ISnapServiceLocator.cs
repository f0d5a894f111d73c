/*
 * Single access point for the app's shared services: configuration, authorization, identity, API,
 * notification hub, positions, authentication and connectivity, plus the platform services through
 * Native.
 */
namespace ZalbeRio.Abstractions
{
    public interface ISnapServiceLocator
    {
        IConfigOptions Config { get; }
        IAuthorizationService AuthorizationService { get; }
        IIdentityService IdentityService { get; }
        IApiService ApiService { get; }
        INotificationHubService NotificationHubService { get; }
        IPositionsService PositionsService { get; }
        IAuthenticationService AuthenticationService { get; }

        IConnectivityService ConnectivityService { get; }

        ISnapNativeServiceLocator Native { get; }
    }
}
