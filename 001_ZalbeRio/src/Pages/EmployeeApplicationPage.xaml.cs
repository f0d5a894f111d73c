/*
 * Code-behind for the employee application page. The constructor sets a new
 * EmployeeApplicationViewModel as the binding context. Each time the page appears, it awaits the
 * view model's Init. Choosing a franchise in the picker enables the cost center picker and fills
 * it with that franchise's cost centers.
 */
using ZalbeRio.Models;
using ZalbeRio.ViewModels;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalbeRio.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeApplicationPage : EmployeeApplicationPageXaml
    {
        public EmployeeApplicationPage()
        {
            InitializeComponent();
            this.BindingContext = new EmployeeApplicationViewModel();
        }

        protected override async void OnAppearing()
        {
            // Because the method is async void, the caller resumes at this await, so
            // base.OnAppearing runs only after Init completes.
            await ViewModel.Init();

            base.OnAppearing();
        }

        private void Picker_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            Picker p = sender as Picker;

            var franchises = ViewModel.Franchises;
            var index = p.SelectedIndex;

            // SelectedIndex is -1 when nothing is selected, and it can exceed the list if
            // Franchises changed since the picker was filled.
            if (franchises == null || index < 0 || index >= franchises.Count)
            {
                return;
            }

            if(!costCenter.IsEnabled)
            {
                costCenter.IsEnabled = true;
            }

            // Assigning a new collection replaces the earlier list, so switching franchises never
            // leaves stale cost centers.
            costCenter.ItemsSource = new ObservableCollection<CostCenter>(franchises[index].CostCenters);
        }
    }
}
