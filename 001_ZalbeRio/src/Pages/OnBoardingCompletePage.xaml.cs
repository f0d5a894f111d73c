/*
 * Sets up the onboarding-complete page by binding a new view model and adding a toolbar button
 * whose tap places a call through PhoneUtils.
 */
using ZalbeRio.ViewModels;

using System;

using Xamarin.Forms;

namespace ZalbeRio.Pages
{
    public partial class OnBoardingCompletePage : OnBoardingCompletePageXaml
    {
        public OnBoardingCompletePage()
        {
            InitializeComponent();
            BindingContext = new OnBoardingCompleteViewModel();

            // Each tap runs this action.
            ToolbarItems.Add(new ToolbarItem("Call RenreFen", "phone_white.png", async () =>
            {
                // handle the toolbar item being clicked  
                await PhoneUtils.CallRenreFen();
                return;
            }));
        }
    }
}
