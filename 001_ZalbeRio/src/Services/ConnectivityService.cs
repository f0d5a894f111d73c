/*
 * Guards work behind the device's current network state. Each overload runs its delegate only when
 * connected; otherwise it alerts the user on the main thread and returns a default result. Offline
 * callers get null, zero or a completed task, so they must read default(T) as "not run".
 */
using ZalbeRio.Abstractions;
using ZalbeRio.Localization;
using System;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace ZalbeRio.Services
{
    public class ConnectivityService : IConnectivityService
    {
        public bool IsConnected => CrossConnectivity.Current.IsConnected;

        public void ExecuteIfConnected(Action actionToExecuteIfConnected)
        {
            if (this.IsConnected)
            {
                actionToExecuteIfConnected.Invoke();

                return;
            }

            // Reached only when offline; the alert is queued, not awaited, so this returns before
            // the user sees it.
            this.ShowNetworkConnectionAlert();
        }

        public T ExecuteIfConnected<T>(Func<T> actionToExecuteIfConnected)
        {
            if (this.IsConnected)
            {
                return actionToExecuteIfConnected.Invoke();
            }

            this.ShowNetworkConnectionAlert();

            return default(T);
        }

        public Task ExecuteIfConnected(Func<Task> actionToExecuteIfConnected)
        {
            if (this.IsConnected)
            {
                return actionToExecuteIfConnected.Invoke();
            }

            this.ShowNetworkConnectionAlert();

            // A completed task, so awaiting callers continue at once.
            return Task.Delay(0);
        }

        public async Task<T> ExecuteIfConnected<T>(Func<Task<T>> actionToExecuteIfConnected)
        {
            if (this.IsConnected)
            {
                return await actionToExecuteIfConnected.Invoke();
            }

            this.ShowNetworkConnectionAlert();

            return default(T);
        }

        private void ShowNetworkConnectionAlert()
        {
            // Marshalled to the UI thread so offline checks made from background work can still
            // show the alert; MainPage must be set by the time it runs.
            Device.BeginInvokeOnMainThread(async () => await App.Current.MainPage.DisplayAlert(TextResources.NetworkConnection_Alert_Title, TextResources.NetworkConnection_Alert_Message, TextResources.NetworkConnection_Alert_Confirm));
        }
    }
}
