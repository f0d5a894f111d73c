/*
 * Abstract page type that fixes the base page's model type to TimeConfirmationsViewModel and adds
 * no behaviour of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalbeRio.Pages.Base;
using ZalbeRio.ViewModels;

namespace ZalbeRio.Pages
{
	public abstract class TimeConfirmationsPageXaml : ModelBoundContentPage<TimeConfirmationsViewModel>
    {
        /// <summary>
        /// The body is empty, so constructing the page only runs the implicit base constructor.
        /// </summary>
        public TimeConfirmationsPageXaml()
        {

        }

    }


}
