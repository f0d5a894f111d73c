/*
 * Binds the generic base page to EmployeeApplicationViewModel, giving the XAML page a non-generic
 * class to inherit.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalbeRio.Models;
using ZalbeRio.Pages.Base;
using ZalbeRio.ViewModels;

namespace ZalbeRio.Pages
{
	public abstract class EmployeeApplicationPageXaml : ModelBoundContentPage<EmployeeApplicationViewModel>
	{
		protected EmployeeApplicationPageXaml() { }
	}
}
