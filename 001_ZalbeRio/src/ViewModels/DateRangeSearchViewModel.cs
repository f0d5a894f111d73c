using System;
using System.Collections.Generic;
using ZalbeRio.Models;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// Collects a date range, from today to 30 days out by default, and opens a list page with
    /// it.
    /// </summary>
    public abstract class DateRangeSearchViewModel : BaseViewModel
    {
        private readonly MenuType listType;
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

        /// <summary>
        /// The end date the list page gets.
        /// </summary>
        protected virtual DateTime ListEndDate => EndDate;

        protected DateRangeSearchViewModel(MenuType listType, INavigation navigation) : base(navigation)
        {
            this.listType = listType;
            var today = DateTime.Now.Date;
            StartDate = today;
            EndDate = today.AddDays(30);

            SearchCommand = new Command(Search);
        }

        private async void Search(object obj)
        {
            // The keys "startDate" and "endDate" must match what RootPage reads for the list.
            await App.Current.RootPage.NavigateAsync(listType, true, new Dictionary<string, object>
            {
                { "startDate", this.StartDate },
                { "endDate", this.ListEndDate }
            });
        }
    }
}
