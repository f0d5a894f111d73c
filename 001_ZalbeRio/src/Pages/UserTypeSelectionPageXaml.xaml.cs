/*
 * Fixes ModelBoundContentPage to UserTypeSelectionViewModel as an abstract base, adding no
 * members.
 */
namespace ZalbeRio.Pages
{
    public abstract class UserTypeSelectionPageXaml : ZalbeRio.Pages.Base.ModelBoundContentPage<ZalbeRio.ViewModels.UserTypeSelectionViewModel>
    {
    }
}
