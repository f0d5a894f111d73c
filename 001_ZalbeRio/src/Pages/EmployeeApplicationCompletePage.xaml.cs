/*
 * Builds the page, gives it a fresh view model as binding context, and adds a toolbar button whose
 * tap awaits PhoneUtils.CallRenreFen.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZalbeRio.ViewModels;

namespace ZalbeRio.Pages
{
    public partial class EmployeeApplicationCompletePage : EmployeeApplicationCompletePageXaml
    {
        public EmployeeApplicationCompletePage()
        {
            InitializeComponent();

            BindingContext = new EmployeeApplicationCompleteViewModel();

            // The async lambda awaits the call, so the tap handler does not block while it runs.
            this.ToolbarItems.Add(new ToolbarItem("Call RenreFen", "phone_white.png", async () =>
            {
                await PhoneUtils.CallRenreFen();
            }));
        }
    }
}
