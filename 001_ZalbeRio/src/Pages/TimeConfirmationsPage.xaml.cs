/*
 * Shows a Xamarin.Forms page bound to a view model that is created once, reloads that view model's
 * data every time the page appears, and pushes a detail page for whichever order fulfillment is
 * tapped in the list; a toolbar button starts a phone call.
 */
using System;

using ZalbeRio.Extensions;
using ZalbeRio.Models;
using ZalbeRio.Services;

using ZalbeRio.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalbeRio.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeConfirmationsPage : TimeConfirmationsPageXaml
    {
        private readonly TimeConfirmationsViewModel viewModel;
        public TimeConfirmationsPage()        
        {
            InitializeComponent();
            viewModel = new TimeConfirmationsViewModel();
            // Set after InitializeComponent so the bindings built from the XAML pick up this view
            // model.
            this.BindingContext = viewModel;

            this.ToolbarItems.Add(new ToolbarItem
            {
                Text = "Call RenreFen",
                Order = ToolbarItemOrder.Default,
                Priority = 0,
                IconImageSource = "phone_white.png",
                Command = new Command(async () => await PhoneUtils.CallRenreFen())
            });
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so returning from a pushed detail page reloads the list.
            await viewModel.LoadDataAsync();
        }

        private async void OrderFullfillmentTapped(object sender, ItemTappedEventArgs e)
        {
            // The cast requires the list's items to be OrderFullfillment; any other item type
            // throws InvalidCastException.
            var item = (OrderFullfillment)e.Item;
            await Navigation.PushAsync(new TimeConfirmationPage(item));
        }   
    }
}
