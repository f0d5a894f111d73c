/*
 * Closes the generic model-bound content page base over LeaveManagementViewModel as a non-generic
 * abstract page type.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalbeRio.Pages.Base;
using ZalbeRio.ViewModels;

namespace ZalbeRio.Pages
{
    public abstract class LeaveManagementPageXaml : ModelBoundContentPage<LeaveManagementViewModel>
    {
        public LeaveManagementPageXaml() { }
    }
}
