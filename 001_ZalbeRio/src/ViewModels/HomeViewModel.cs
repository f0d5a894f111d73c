/*
 * A home page view model that adds nothing to its log-in base class.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalbeRio.ViewModels
{
    public class HomeViewModel : LogInViewModelBase
    {
        public HomeViewModel()
        {

        }
    }
}
