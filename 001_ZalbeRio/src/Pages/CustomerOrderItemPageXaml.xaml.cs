/*
 * Binds the generic page base to the customer order item view model, adding no members.
 */
using ZalbeRio.Extensions;
using ZalbeRio.Models;
using ZalbeRio.ViewModels;
using Xamarin.Forms;

namespace ZalbeRio.Pages
{
    public abstract class CustomerOrderItemPageXaml : Base.ModelBoundContentPage<CustomerOrderItemViewModel>
    {
    }
}
