using System;
using ZalbeRio.Models;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// Collects a date range and opens the job list with it.
    /// </summary>
    public class JobSearchViewModel : DateRangeSearchViewModel
    {
        public JobSearchViewModel(INavigation navigation = null) : base(MenuType.JobList, navigation)
        {
        }

        /// <summary>
        /// The server's end date is exclusive, so the day after takes in the last day picked.
        /// </summary>
        protected override DateTime ListEndDate => EndDate.AddDays(1);
    }
}
