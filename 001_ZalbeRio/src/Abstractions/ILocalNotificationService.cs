/*
 * Takes one OrderFullfillment to raise a device-side notice that its time confirmation is overdue.
 */
using ZalbeRio.Models;

namespace ZalbeRio.Abstractions
{
    public interface ILocalNotificationService
    {
        void SendTimeConfirmationOverdue(OrderFullfillment orderFullfillment);
    }
}
