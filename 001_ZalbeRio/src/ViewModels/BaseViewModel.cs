/*
 * Base view model: it raises PropertyChanged for its own busy, title and subtitle state and for
 * any property a subclass names, and it turns a failed HttpResponse into an alert on the main
 * page. Subclasses call OnPropertyChanged from their setters, set IsBusy around service calls, and
 * use ShowErrorsAsync's result to decide whether to go on.
 */
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        private bool isBusy;
        private string title;
        private string subtitle;

        /// <summary>
        /// Navigation stays null when none is passed, as DocumentPageViewModel does.
        /// </summary>
        public BaseViewModel(INavigation navigation = null)
        {
            this.Navigation = navigation;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public INavigation Navigation { get; }

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                // IsNotBusy is computed, so it is announced here as well; otherwise bindings to it
                // would keep showing the old value.
                isBusy = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsNotBusy));
            }
        }

        public bool IsNotBusy => !IsBusy;

        public string Title
        {
            get { return title; }
            set { title = value; OnPropertyChanged(); }
        }

        public string Subtitle
        {
            get { return subtitle; }
            set { subtitle = value; OnPropertyChanged(); }
        }

        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in the calling property's name, so a setter can call this
            // with no argument.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Shows what went wrong with a call and answers true when it failed; a null response
        /// (no connection, already announced) counts as failed.
        /// </summary>
        protected async Task<bool> ShowErrorsAsync(HttpResponse response)
        {
            // Returns at once with no alert.
            if (response == null)
                return true;

            // With ModelErrors null the comparison is false. Each error message goes on its own
            // line of one alert.
            if (response.ModelErrors?.Count > 0)
            {
                await App.Current.MainPage.DisplayAlert(TextResources.Alert_Title_InvalidRequest, string.Join("\n", response.ModelErrors.Values.Select(e => e.Message)), TextResources.OK);
                return true;
            }

            if (response.Error != null)
            {
                // Falls back to the general error text when the error has no message.
                await App.Current.MainPage.DisplayAlert(TextResources.Alert_Title_Error, response.Error.Message ?? TextResources.Alert_Message_Error_General, TextResources.OK);
                return true;
            }

            // False means the caller can use the response.
            return false;
        }
    }
}
