using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalbeRio.Pages.Base;
using ZalbeRio.ViewModels;

namespace ZalbeRio.Pages
{
    /// <summary>
    /// Implements the behind-the-scenes code for <see cref="OrderListPage"/>.
    /// </summary>
    public abstract class OrderListPageXaml : ModelBoundContentPage<OrderListViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OrderListPageXaml"/> class.
        /// </summary>
        protected OrderListPageXaml()
        {
        }
    }
}
