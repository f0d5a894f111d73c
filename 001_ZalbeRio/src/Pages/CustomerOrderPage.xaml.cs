/*
 * Shows one customer order: a view model built from the given order header becomes the binding
 * context, item data reloads on each appearance, and tapping an item opens that item's page.
 */
using ZalbeRio.ViewModels;
using System;
using Xamarin.Forms;
using ZalbeRio.Models;
using ZalbeRio.Views;

namespace ZalbeRio.Pages
{
    public partial class CustomerOrderPage : CustomerOrderPageXaml
    {
        CustomerOrderViewModel viewModel;
        OrderHeader orderHeader;
        public CustomerOrderPage(OrderHeader orderHeader)
        {
            InitializeComponent();

            this.orderHeader = orderHeader;

            viewModel = new CustomerOrderViewModel(orderHeader);
            this.BindingContext = viewModel;   
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs every time the page appears, including on return from an item page, so the
            // items are reloaded each time.
            await viewModel.LoadItemDataAsync(orderHeader);
        }
        void OrderItemTapped(Object sender, ItemTappedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () => {
                var ordeItem = (OrderItemSummary)e.Item;
                await Navigation.PushAsync(new CustomerOrderItemPage(ordeItem.OrderId, ordeItem.Id));
            });
        }
    }
}
