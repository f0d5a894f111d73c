/*
 * State for the sign-up form. Choosing a franchise through SelectedRoute refills the location
 * picker's items and enables it; clearing the choice empties and disables the picker. The
 * remaining fields hold the typed sign-up details.
 */
using System.Collections.Generic;
using ZalbeRio.Models;

namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// The sign-up form: picking a franchise (SelectedRoute) offers its locations (cost
    /// centers).
    /// </summary>
    public class CostCenterViewModel : BaseViewModel
    {
        private List<FranchiseResult> selectedFranchises;
        private FranchiseResult selectedRoute;
        private IEnumerable<CC> ccPickerItems;
        private CC selectedCostCenter;
        private bool isCCPickerEnabled;

        public List<FranchiseResult> SelectedFranchises
        {
            get { return selectedFranchises; }
            set { selectedFranchises = value; OnPropertyChanged(); }
        }

        public FranchiseResult SelectedRoute
        {
            get { return selectedRoute; }
            set
            {
                // The route is stored and announced first; the picker items and the enabled flag
                // follow, each raising its own notification.
                selectedRoute = value;
                OnPropertyChanged();
                // A null route gives null items, which empties the picker.
                CCPickerItems = value?.CostCenters;
                IsCCPickerEnabled = value != null;
            }
        }

        public IEnumerable<CC> CCPickerItems
        {
            get { return ccPickerItems; }
            set { ccPickerItems = value; OnPropertyChanged(); }
        }

        public CC SelectedCostCenter
        {
            get { return selectedCostCenter; }
            set { selectedCostCenter = value; OnPropertyChanged(); }
        }

        public bool IsCCPickerEnabled
        {
            get { return isCCPickerEnabled; }
            set { isCCPickerEnabled = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// These properties raise no change notification: two-way bindings can write them, but
        /// setting them from code does not refresh the entries.
        /// </summary>
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Password { get; set; }
        public string FN { get; set; }
        public string LN { get; set; }
        public string CustNo { get; set; }
    }
}
