/*
 * Binds a new leave-management view model to the page and, each time the page appears, stops both
 * date pickers from offering dates before today.
 */
using ZalbeRio.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalbeRio.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeaveManagementPage : LeaveManagementPageXaml
    {
        public LeaveManagementPage()
        {
            InitializeComponent();

            BindingContext = new LeaveManagementViewModel();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Date drops the time of day, so the minimum is midnight and today itself stays
            // selectable.
            var today = DateTime.Now.Date;

            this.FindByName<DatePicker>("StartDatePicker").MinimumDate = today;
            this.FindByName<DatePicker>("EndDatePicker").MinimumDate = today;
        }
    }
}
