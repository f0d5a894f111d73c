/*
 * Abstract page type built on ModelBoundContentPage with CustomerOrderViewModel as its type
 * argument, so it can only be used through subclasses.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalbeRio.ViewModels;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace ZalbeRio.Pages
{
    public abstract class CustomerOrderPageXaml : Pages.Base.ModelBoundContentPage<CustomerOrderViewModel>
    {
        protected CustomerOrderPageXaml()
        {
        }
    }
}
