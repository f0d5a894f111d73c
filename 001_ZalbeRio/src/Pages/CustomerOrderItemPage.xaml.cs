/*
 * Shows one item of a customer order: it builds a view model for the order and item IDs and binds
 * the page to it. Each time the page appears it reloads the data, then shows a cancel toolbar
 * button only when the fulfillment is still open.
 */
using ZalbeRio.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalbeRio.Pages
{
    public partial class CustomerOrderItemPage : CustomerOrderItemPageXaml
    {
        private readonly CustomerOrderItemViewModel viewModel;
        private readonly ToolbarItem cancelToolBarItem;

        public CustomerOrderItemPage(Guid orderId, Guid orderItemId)
        {
            InitializeComponent();

            this.viewModel = new CustomerOrderItemViewModel(
                this, orderId, orderItemId, null
            );

            // Created once here but only added to the toolbar in OnAppearing, after data has
            // loaded.
            this.cancelToolBarItem = new ToolbarItem(
                "Cancel Shift", "cancel.png", async () =>
                await this.viewModel.CancelAsync());

            this.BindingContext = this.viewModel;

            this.ToolbarItems.Add(new ToolbarItem("Call RenreFen", "phone_white.png", async () => await PhoneUtils.CallRenreFen()));
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            await this.viewModel.LoadDataAsync();

            // Removing first keeps repeated appearances from adding a second copy of the button.
            this.ToolbarItems.Remove(this.cancelToolBarItem);

            // The cancel button is offered only if fulfillment data exists and is neither filled
            // nor canceled; inserting at index 0 puts it before the call button.
            if (this.viewModel.OrderFullfillment != null &&
                !this.viewModel.OrderFullfillment.Filled &&
                !this.viewModel.OrderFullfillment.Canceled)
            {
                this.ToolbarItems.Insert(0, this.cancelToolBarItem);
            }
        }
    }
}
