/*
 * Builds a Xamarin.Forms page for an order fulfillment, binds it to a TimeConfirmationViewModel,
 * and adds a toolbar item that awaits PhoneUtils.CallRenreFen.
 */
using ZalbeRio.ViewModels;
using ZalbeRio.Models;
using Xamarin.Forms;

namespace ZalbeRio.Pages
{
    public partial class TimeConfirmationPage : TimeConfirmationPageXaml
    {
        public TimeConfirmationPage (OrderFullfillment orderFullfillment)
        {
            InitializeComponent ();
            // The XAML controls created above resolve their bindings against this view model.
            BindingContext = new TimeConfirmationViewModel (orderFullfillment);
            
            ToolbarItems.Add(new ToolbarItem ("Call RenreFen", "phone_white.png", async () => await PhoneUtils.CallRenreFen()));
        }
    }
}
