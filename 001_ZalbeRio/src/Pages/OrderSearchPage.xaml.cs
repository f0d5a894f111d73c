/*
 * Sets up the order search page: loads its XAML, binds a new OrderSearchViewModel, and adds
 * toolbar items that navigate to order creation or call PhoneUtils.CallRenreFen.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalbeRio.Styles;
using ZalbeRio.Localization;
using ZalbeRio.Converters;
using ZalbeRio.Pages.Base;
using ZalbeRio.ViewModels;
using ZalbeRio.Models;

namespace ZalbeRio.Pages
{
    public partial class OrderSearchPage : OrderSearchPageXaml
    {
        public OrderSearchPage()
        {
            InitializeComponent();
            BindingContext = new OrderSearchViewModel(null);
            // Each async lambda is passed as an Action, so it runs as async void when tapped and
            // nothing awaits it.
            ToolbarItems.Add(new ToolbarItem("Create Order", "add.png", async () =>
            {
                await App.Current.RootPage.NavigateAsync(MenuType.OrderCreate, true, null);
            }));
            ToolbarItems.Add(new ToolbarItem("Call RenreFen", "phone_white.png", async () =>
            {
                await PhoneUtils.CallRenreFen();
            }));
        }
    }
}
