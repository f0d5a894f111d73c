using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalbeRio.ViewModels;
using ZalbeRio.Models;

namespace ZalbeRio.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplicantDoumentsPage : ApplicantDoumentsPageXaml
    {
        /// <summary>
        /// Created once in the constructor and also used as the page's BindingContext, so the
        /// bindings and the event handlers act on the same view model instance.
        /// </summary>
        public ApplicantDocumentListViewModel viewModel;
        public ApplicantDoumentsPage()
        {
            InitializeComponent();
            viewModel = new ApplicantDocumentListViewModel();
            BindingContext = viewModel;
        }



        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, so the back button stays hidden even when the page is
            // shown again.
            NavigationPage.SetHasBackButton(this, false);
        }

        private async void DocumentList_ItemSelected(Object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem back to null at the end of this handler fires the event again,
            // and this check stops that second call.
            if (((ListView)sender).SelectedItem == null)
            {
                return;
            }
                ApplicantDocuments selectedDocument = ((ListView)sender).SelectedItem as ApplicantDocuments;
            // Only PDF and HTML types are loaded. Any other type does nothing here, but its
            // selection is still cleared.
            switch (selectedDocument.DataType)
            {
                case "application/pdf":
                    await this.viewModel.LoadDocumentAsync(selectedDocument, true);
                    break;
                case "text/html":
                    await this.viewModel.LoadDocumentAsync(selectedDocument, true);
                    break;

            }

            ((ListView)sender).SelectedItem = null;
        }
        private async void BackToHome(Object sender, EventArgs e)
        {
            // Navigation is left to the view model.
            this.viewModel.BackToHome();
        }

    }
}
