/*
 * Loads the applicant's documents from the API service into a bindable list, moves any document
 * named "Form I-9" to the front, and pushes a document page when one is opened. The constructor
 * starts the first load right away and marks it with IsBusy. RefreshCommand reruns the same
 * ordering logic and marks it with IsRefreshing. Both loads replace ApplicantDocumentsList as a
 * whole, so the setter's change notice is what updates bound views. A failure while building the
 * list shows an alert instead.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalbeRio.Abstractions;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using ZalbeRio.Pages;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    public class ApplicantDocumentListViewModel : BaseViewModel
    {
        readonly App app;
        readonly IApiService apiService;
        public ICommand OpenSelectedDocument;
        private ObservableCollection<ApplicantDocuments> applicantDocumentsList;
        private bool _isRefreshing;
        public Command ApplicantDocumentsCommand { get; private set; }
        public ObservableCollection<ApplicantDocuments> ApplicantDocumentsList
        {
            get => applicantDocumentsList;
            set
            {
                this.applicantDocumentsList = value;
                OnPropertyChanged(nameof(ApplicantDocumentsList));
            }
        }
        public ICommand RefreshCommand { get; set; }
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }
        /// <summary>
        /// Takes the API service from the running App and passes null navigation to the base.
        /// LoadApplicantDocumentsAsync is not awaited, so the constructor returns before any data
        /// arrives, and IsBusy stays true until that load finishes.
        /// </summary>
        public ApplicantDocumentListViewModel() : base(null)
        {
            this.app = App.Current;
            this.apiService = app.Services.ApiService;
            IsBusy = true;
            LoadApplicantDocumentsAsync();
            // IsRefreshing is set before and after the refresh. RefreshDocuments also clears it on
            // its own before returning.
            RefreshCommand = new Command(async () =>
            {
                IsRefreshing = true;
                await RefreshDocuments();
                IsRefreshing = false;
            });
        }
        async Task RefreshDocuments()
        {
            ApplicantDocumentsResponse applicantDocumentsResponse = await apiService.GetApplicantDocuments();
            // Errors raised while ordering the list, such as the ArgumentNullException a null
            // DocumentList gives the collection constructor, are caught and shown as an alert.
            try
            {
                var list = new ObservableCollection<ApplicantDocuments>(applicantDocumentsResponse.DocumentList);
                // Example: an API order of [W-4, Form I-9, Handbook] becomes [Form I-9, W-4,
                // Handbook]. The name match is exact and case-sensitive. Only the first match is
                // placed at the front, and the filter below drops every other item with that name.
                var formI9 = list.FirstOrDefault(doc => doc.Name == "Form I-9");
                if (formI9 != null)
                {
                    // A fresh collection is built rather than reordering the old one, so the
                    // setter raises a single change notice for the swap.
                    ApplicantDocumentsList = new ObservableCollection<ApplicantDocuments>();
                    ApplicantDocumentsList.Insert(0, formI9);
                    foreach (var item in list)
                    {
                        if (item.Name != "Form I-9")
                        {
                            ApplicantDocumentsList.Add(item);
                        }
                    }
                }
                else
                {
                    // With no Form I-9 the API order is kept unchanged.
                    ApplicantDocumentsList = list;
                }
            }
            catch (Exception)
            {
                await App.Current.MainPage.DisplayAlert("Information", "Loading Error, Please Refresh", TextResources.OK);
            }
            IsRefreshing = false;
        }
        /// <summary>
        /// Uses the same ordering as RefreshDocuments but ends by clearing IsBusy instead of
        /// IsRefreshing. It is async void, so callers cannot await it or observe its completion.
        /// </summary>
        public async void LoadApplicantDocumentsAsync()
        {
            ApplicantDocumentsResponse applicantDocumentsResponse = await apiService.GetApplicantDocuments();
            try
            {
                var list = new ObservableCollection<ApplicantDocuments>(applicantDocumentsResponse.DocumentList);
                var formI9 = list.FirstOrDefault(doc => doc.Name == "Form I-9");
                if (formI9 != null)
                {
                    ApplicantDocumentsList = new ObservableCollection<ApplicantDocuments>();
                    ApplicantDocumentsList.Insert(0, formI9);
                    foreach (var item in list)
                    {
                        if (item.Name != "Form I-9")
                        {
                            ApplicantDocumentsList.Add(item);
                        }
                    }
                    
                }
                else
                {
                    ApplicantDocumentsList = list;
                }
            }
            catch (Exception)
            {
                await App.Current.MainPage.DisplayAlert("Information", "Loading Error, Please Refresh", TextResources.OK);
            }
            IsBusy = false;
        }
        /// <summary>
        /// Opens the given document on a new DocumentPage pushed onto the detail navigation stack,
        /// and returns true once the push completes.
        /// </summary>
        public async Task<bool> LoadDocumentAsync(ApplicantDocuments data, bool isPDF = false)
        {
            DocumentPage page = new DocumentPage(data);
            await app.RootPage.Detail.Navigation.PushAsync(page);
            return true;
        }
        /// <summary>
        /// Pops the detail navigation stack back to its root page.
        /// </summary>
        public async void BackToHome()
        {
            await app.RootPage.Detail.Navigation.PopToRootAsync();
        }
    }
}
