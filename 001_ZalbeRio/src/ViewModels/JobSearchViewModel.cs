using System;
using System.Collections.Generic;
using ZalbeRio.Models;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// Collects a date range and opens the job list with it.
    /// </summary>
    public class JobSearchViewModel : BaseViewModel
    {
        private DateTime startDate;
        private DateTime endDate;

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
        public Command SearchCommand { get; private set; }

        public JobSearchViewModel(INavigation navigation = null) : base(navigation)
        {
            var today = DateTime.Now.Date;
            StartDate = today;
            EndDate = today.AddDays(30);

            SearchCommand = new Command(Search);
        }

        private async void Search(object obj)
        {
            // The keys "startDate" and "endDate" must match what RootPage reads for the list. The
            // server's end date is exclusive, so the day after takes in the last day picked.
            await App.Current.RootPage.NavigateAsync(MenuType.JobList, true, new Dictionary<string, object>
            {
                { "startDate", this.StartDate },
                { "endDate", this.EndDate.AddDays(1) }
            });
        }
    }
}
