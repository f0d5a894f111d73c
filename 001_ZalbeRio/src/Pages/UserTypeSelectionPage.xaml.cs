/*
 * Code-behind that loads the XAML layout, gives the page a new view model to bind to, and adds a
 * toolbar item.
 */
using ZalbeRio.ViewModels;
using ZalbeRio.Models;
using Xamarin.Forms;

namespace ZalbeRio.Pages
{
   public partial class UserTypeSelectionPage : UserTypeSelectionPageXaml
   {
      public UserTypeSelectionPage()
      {
         InitializeComponent();

         BindingContext = new UserTypeSelectionViewModel();

         // The toolbar item has a label, an icon file name and an async handler that awaits
         // PhoneUtils.CallRenreFen.
         ToolbarItems.Add(new ToolbarItem(
            "Call RenreFen",
            "phone_white.png",
            async () => await PhoneUtils.CallRenreFen()));
      }
   }
}
