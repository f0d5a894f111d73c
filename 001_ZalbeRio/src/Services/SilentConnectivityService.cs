/*
 * Offers the same connectivity guard as the alerting version but stays silent when offline. Each
 * overload skips the delegate and returns default(T) or a completed task, with no alert and no
 * access to the UI.
 */
using ZalbeRio.Abstractions;
using System;
using System.Threading.Tasks;
using Plugin.Connectivity;

namespace ZalbeRio.Services
{
    public class SilentConnectivityService : IConnectivityService
    {
        public bool IsConnected => CrossConnectivity.Current.IsConnected;

        public void ExecuteIfConnected(Action actionToExecuteIfConnected)
        {
            if (this.IsConnected)
            {
                actionToExecuteIfConnected.Invoke();

                return;
            }
        }

        public T ExecuteIfConnected<T>(Func<T> actionToExecuteIfConnected)
        {
            if (this.IsConnected)
            {
                return actionToExecuteIfConnected.Invoke();
            }

            return default(T);
        }

        public Task ExecuteIfConnected(Func<Task> actionToExecuteIfConnected)
        {
            if (this.IsConnected)
            {
                return actionToExecuteIfConnected.Invoke();
            }

            // A completed task, so awaiting callers continue at once without any prompt.
            return Task.Delay(0);
        }

        public async Task<T> ExecuteIfConnected<T>(Func<Task<T>> actionToExecuteIfConnected)
        {
            if (this.IsConnected)
            {
                return await actionToExecuteIfConnected.Invoke();
            }

            return default(T);
        }
    }
}
