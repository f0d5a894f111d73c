/*
 * Closes the generic ModelBoundContentPage over TimeConfirmationViewModel as an abstract,
 * non-generic class with no members.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZalbeRio.Pages.Base;
using ZalbeRio.ViewModels;

namespace ZalbeRio.Pages
{
    public abstract class TimeConfirmationPageXaml : ModelBoundContentPage<TimeConfirmationViewModel>
    {
    }
}
