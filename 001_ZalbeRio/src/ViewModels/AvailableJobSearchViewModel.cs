/*
 * Holds the date range for an available-job search. On search, it logs an analytics event and
 * navigates to the available job list, passing both dates as named parameters. The range defaults
 * to tomorrow through fourteen days from today.
 */
using System;
using System.Collections.Generic;
using Analytics = Microsoft.AppCenter.Analytics.Analytics;
using ZalbeRio.Models;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    public class AvailableJobSearchViewModel : BaseViewModel
    {
        private DateTime startDate;
        private DateTime endDate;
        private Command searchCommand;

        public DateTime StartDate
        {
            get => startDate;
            set
            {
                startDate = value;
                OnPropertyChanged(nameof(StartDate));
            }
        }
        public DateTime EndDate
        {
            get => endDate;
            set
            {
                endDate = value;
                OnPropertyChanged(nameof(EndDate));
            }
        }
        public Command SearchCommand
        {
            get => searchCommand;
            private set
            {
                searchCommand = value;
                OnPropertyChanged(nameof(SearchCommand));
            }
        }

        public AvailableJobSearchViewModel(INavigation navigation = null) : base(navigation)
        {
            var today = DateTime.Now.Date;
            // Default, skip today
            StartDate = today.AddDays(1);
            // Example: on day D the range runs from D+1 to D+14. Both ends fall at midnight
            // because today carries no time part.
            EndDate = today.AddDays(14);
            
            SearchCommand = new Command(Search);
        }

        /// <summary>
        /// Matches the Action&lt;object&gt; form that Command accepts. The dates go out under the
        /// keys "startDate" and "endDate", with their values as of the moment of the tap.
        /// </summary>
        private async void Search(object obj)
        {
            Analytics.TrackEvent("Searched For Available Jobs");

            await App.Current.RootPage.NavigateAsync(MenuType.AvailableJobList, true, new Dictionary<string, object>
            {
                { "startDate", this.StartDate },
                { "endDate", this.EndDate }
            });
        }
    }
}
