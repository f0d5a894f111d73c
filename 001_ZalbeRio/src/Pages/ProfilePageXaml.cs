/*
 * Declares an abstract, empty page base that binds a content page to the profile page view model.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace ZalbeRio.Pages
{
    public abstract class ProfilePageXaml : ZalbeRio.Pages.Base.ModelBoundContentPage<ZalbeRio.ViewModels.ProfilePageViewModel>
    {
        public ProfilePageXaml()
        {
        }
    }
}
