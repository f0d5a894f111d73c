/*
 * Code-behind for a page of upcoming jobs: it creates its view model, makes it the binding context
 * and reloads the data each time the page appears. The two button handlers read a job id from the
 * tapped button's CommandParameter and pass it to the view model's ShowDetail, differing only in
 * the boolean flag they send.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalbeRio.Models;
using ZalbeRio.ViewModels;
using ZalbeRio.Views;
using ZalbeRio.Services;

namespace ZalbeRio.Pages
{
    public partial class UpCommmingJobSearchPage : UpCommmingJobSearchPageXaml
    {
        readonly UpcommingJobSearchViewModel viewModel;

        public UpCommmingJobSearchPage()
        {
            InitializeComponent();
            viewModel = new UpcommingJobSearchViewModel();
             
            BindingContext = viewModel;

            ToolbarItems.Add(new ToolbarItem("Call RenreFen", "phone_white.png", async () =>                              
            {
                await PhoneUtils.CallRenreFen();
            }));
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not only the first, so returning to the page refreshes the
            // list.
            await viewModel.LoadDataAsync();
        }

        public async void ShowDetail(Object sender, EventArgs e)
        {
        Button bt = (Button)sender;

        // A null or non-Guid parameter makes the Guid constructor throw here.
        Guid id = new Guid(Convert.ToString(bt.CommandParameter));
        await viewModel.ShowDetail(id,false);
        }
        public async void ShowDetailreturn(Object sender, EventArgs e)
        {
            Button bt = (Button)sender;

            Guid id = new Guid(Convert.ToString(bt.CommandParameter));
            await viewModel.ShowDetail(id,true);
        }
    }
}
