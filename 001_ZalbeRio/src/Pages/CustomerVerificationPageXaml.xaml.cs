/*
 * Abstract page type that ties a content page to the customer verification view model; only
 * derived pages can be created.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalbeRio.Pages
{
    public abstract class CustomerVerificationPageXaml : Pages.Base.ModelBoundContentPage<ViewModels.CustomerVerificationViewModel>
    {
        protected CustomerVerificationPageXaml() // can't be instantiated
        {
        }
     }
}
