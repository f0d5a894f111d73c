/*
 * Binds a page to HomeViewModel and adds no members.
 */
using ZalbeRio.Pages.Base;
using ZalbeRio.ViewModels;

namespace ZalbeRio.Pages
{
    public abstract class NewHomePageXaml : ModelBoundContentPage<HomeViewModel>
    {
    }
}
