/*
 * Updates a device's push notification hub registration, or its tags by device id, and each call
 * returns an HttpResponse.
 */
using System.Threading.Tasks;
using ZalbeRio.Models;

namespace ZalbeRio.Abstractions
{
    public interface INotificationHubService
    {
        Task<HttpResponse> UpdateNotificationHubRegistrationAsync(PushNotificationRegistration registration);
        Task<HttpResponse> UpdateNotificationHubTagsAsync(string deviceId, string[] tags);
    }
}
