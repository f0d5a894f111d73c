/*
 * Contract for signing up, signing out and getting an access token, with both an interactive and a
 * silent token call.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZalbeRio.Abstractions
{
    public interface IAuthenticationService
    {
        Task<bool> Logout();
        Task<string> SignUpAsync(string gn,string ln,string email,string password);
        Task<string> GetTokenAsync();
        Task<string> GetTokenSilentAsync();
    }
}
