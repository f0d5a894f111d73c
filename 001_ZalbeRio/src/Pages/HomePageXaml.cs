/*
 * Defines an abstract home page that closes ModelBoundContentPage over HomeViewModel for
 * subclasses to extend.
 */
namespace ZalbeRio.Pages
{
    using Microsoft.AppCenter;
    using ZalbeRio.Pages.Base;
    using ZalbeRio.ViewModels;
    using Xamarin.Forms;

    public abstract class HomePageXaml : ModelBoundContentPage<HomeViewModel>
    {
         /// <summary>
         /// Protected and empty, so only subclasses construct it and no setup is added here.
         /// </summary>
         protected HomePageXaml()
        {
           
        }
    }
}
