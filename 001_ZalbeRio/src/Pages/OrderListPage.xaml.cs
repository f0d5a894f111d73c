using ZalbeRio.Localization;
using ZalbeRio.Models;
using ZalbeRio.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalbeRio.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderListPage : OrderListPageXaml
    {
        public OrderListPage()
        {
            InitializeComponent();

            BindingContext = new OrderListViewModel();
          
            ToolbarItems.Add(new ToolbarItem("Create Order", "add.png", async () =>
            {
                // Create Order is pushed onto the flyout's Detail stack, not this page's
                // Navigation.
                await App.Current.RootPage.Detail.Navigation.PushAsync(new OrderCreatePage());
            }));

            ToolbarItems.Add(new ToolbarItem("Call RenreFen", "phone_white.png", async () =>
            {
                await PhoneUtils.CallRenreFen();
            }));
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // This runs on every appearance, so returning from the create or detail pages reloads
            // the list.
            await ViewModel.GetDataAsync();
        }

        public async void OrderHeaderTapped(object sender, ItemTappedEventArgs e)
        {
            OrderHeader orderHeader = (OrderHeader)e.Item;

            await Navigation.PushAsync(new CustomerOrderPage(orderHeader));
        }

        /// <summary>
        /// Call this before the page appears, so OnAppearing loads the chosen range.
        /// </summary>
        public void SetDates(DateTime startDate, DateTime endDate)
        {
            ViewModel.StartDate = startDate;
            ViewModel.EndDate = endDate;
        }
    }
}
