/*
 * Abstract page base tied to OnBoardingCompleteViewModel; its protected constructor is callable
 * only from derived pages.
 */
using ZalbeRio.Pages.Base;
using ZalbeRio.ViewModels;
using Xamarin.Forms;

namespace ZalbeRio.Pages
{
    public abstract class OnBoardingCompletePageXaml : ModelBoundContentPage<OnBoardingCompleteViewModel>
    {
        protected OnBoardingCompletePageXaml()
        {
        }
    }
}
