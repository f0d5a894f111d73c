/*
 * Declares an empty abstract page base that binds ModelBoundContentPage to JobListViewModel,
 * adding no behavior.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalbeRio.Models;
using ZalbeRio.Abstractions;
using ZalbeRio.ViewModels;
using ZalbeRio.Views;
using ZalbeRio.Pages.Base;
using ZalbeRio.Localization;

namespace ZalbeRio.Pages
{
    public abstract class JobListPageXaml : ModelBoundContentPage<JobListViewModel>
    {
        public JobListPageXaml()
        {
        }
    }
}
