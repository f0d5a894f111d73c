/*
 * Builds an order-creation page bound to a view model, either empty or for an existing order
 * header, and on each appearance limits both date pickers to today and loads positions into the
 * view model.
 */
using System;
using ZalbeRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalbeRio.Models;

namespace ZalbeRio.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OrderCreatePage : OrderCreatePageXaml
	{
		readonly OrderCreateViewModel viewModel;

		public OrderCreatePage()
		{
			InitializeComponent();

			viewModel = new OrderCreateViewModel();
			BindingContext = viewModel;

			ToolbarItems.Add(new ToolbarItem("Call RenreFen", "phone_white.png", async () => await PhoneUtils.CallRenreFen()));
		}

		public OrderCreatePage(OrderHeader orderHeader)
		{
			InitializeComponent();
			viewModel = new OrderCreateViewModel(orderHeader);
			BindingContext = viewModel;

			// Only the existing-order constructor sets the title, resolving the "AddToOrder" key
			// through the translate extension in code.
			Title = new Localization.TranslateExtension { Text = "AddToOrder" }.ProvideValue(null).ToString();

			ToolbarItems.Add(new ToolbarItem("Call RenreFen", "phone_white.png", async () => await PhoneUtils.CallRenreFen()));
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			var now = DateTime.Now.Date;
			var startDatePicker = this.FindByName<DatePicker>("StartDatePicker");
			// Reset on every appearance, so a page reopened on a later day still blocks past
			// dates.
			startDatePicker.MinimumDate = now;
			var endDatePicker = this.FindByName<DatePicker>("EndDatePicker");
			endDatePicker.MinimumDate = now;
			viewModel.Positions = await App.Current.Services.PositionsService.GetAsync();
			// Raised by hand so bindings on Positions re-read the fetched list.
			viewModel.OnPropertyChanged("Positions");
		}
	}
}
