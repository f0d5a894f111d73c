/*
 * Keeps the identity service for authorization use but exposes no members beyond its constructor.
 */
using ZalbeRio.Abstractions;

namespace ZalbeRio.Services
{
    public class AuthorizationService : IAuthorizationService
    {
        private IIdentityService identityService;

        public AuthorizationService(IIdentityService identityService)
        {
            this.identityService = identityService;
        }
    }
}
