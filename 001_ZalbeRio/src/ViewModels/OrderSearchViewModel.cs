using ZalbeRio.Models;
using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// Collects a date range and opens the order list with it.
    /// </summary>
    public class OrderSearchViewModel : DateRangeSearchViewModel
    {
        public OrderSearchViewModel(INavigation navigation = null) : base(MenuType.OrderList, navigation)
        {
        }
    }
}
