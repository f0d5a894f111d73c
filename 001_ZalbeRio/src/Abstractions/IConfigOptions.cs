/*
 * Read-only settings the services need: the identity authority, client, policies and redirect, the
 * API, Graph and Twilio addresses, API keys and the scopes base address, all exposed through
 * ISnapServiceLocator.Config.
 */
namespace ZalbeRio.Abstractions
{
    public interface IConfigOptions
    {
        string Authority { get; }
        string ClientId { get; }
        string Secret { get; }
        string Policy { get; }
        string PasswordResetPolicy { get; }
        string SignUpPolicy { get; }
        string ApiUri { get; }
        string GoogleMapsAndroidApiKey { get; }
        string ApiKey { get; }
        string ScopesBaseUri { get; }
        string RedirectUri { get; }
        string GraphUri { get; }
        string GraphTokenUri { get; }
        string TwilioUri { get; }
    }
}
