/*
 * Abstract base that ties the order search page to OrderSearchViewModel through
 * ModelBoundContentPage.
 */
using ZalbeRio.Pages.Base;
using ZalbeRio.ViewModels;

namespace ZalbeRio.Pages
{
    public abstract class OrderSearchPageXaml : ModelBoundContentPage<OrderSearchViewModel>
    {
        public OrderSearchPageXaml()
        {
        }
    }
}
