/*
 * Declares no members, so any class can implement it without adding anything.
 */
namespace ZalbeRio.Abstractions
{
    public interface IAuthorizationService
    {
    }
}
