/*
 * Ties a page to AvailableJobListViewModel and adds nothing else.
 */
using ZalbeRio.Pages.Base;
using ZalbeRio.ViewModels;

namespace ZalbeRio.Pages
{
    public abstract class AvailableJobListPageXaml : ModelBoundContentPage<AvailableJobListViewModel>
    {
        public AvailableJobListPageXaml()
        {
        }
    }
}
