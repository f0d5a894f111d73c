using System;
using System.Collections.Generic;
using ZalbeRio.Models;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// Collects a date range and opens the order list with it.
    /// </summary>
    public class OrderSearchViewModel : BaseViewModel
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

        public OrderSearchViewModel(INavigation navigation = null) : base(navigation)
        {
            var today = DateTime.Now.Date;
            StartDate = today;
            EndDate = today.AddDays(30);

            SearchCommand = new Command(Search);
        }

        private async void Search(object obj)
        {
            // The keys "startDate" and "endDate" must match what RootPage reads for the list.
            await App.Current.RootPage.NavigateAsync(MenuType.OrderList, true, new Dictionary<string, object>
            {
                { "startDate", this.StartDate },
                { "endDate", this.EndDate }
            });
        }
    }
}
