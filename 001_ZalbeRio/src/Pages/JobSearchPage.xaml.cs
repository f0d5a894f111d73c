/*
 * Builds a Xamarin.Forms page bound to a new job search view model, with a toolbar button that
 * starts a phone call.
 */
using ZalbeRio.Pages.Base;
using ZalbeRio.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalbeRio.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobSearchPage 
    {
        public JobSearchPage()
        {
            InitializeComponent();

            // The view model is constructed with null as its only argument.
            this.BindingContext = new JobSearchViewModel(null);

            this.ToolbarItems.Add(new ToolbarItem("Call RenreFen", "phone_white.png", async () =>
            {
                await PhoneUtils.CallRenreFen();
            }));
        }
    }

    /// <summary>
    /// Closes the generic base page over JobSearchViewModel as a non-generic type.
    /// </summary>
    public abstract class JobSearchPageXaml : ModelBoundContentPage<JobSearchViewModel>
    {

    }
}
