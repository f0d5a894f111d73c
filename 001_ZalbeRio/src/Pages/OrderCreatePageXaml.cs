using ZalbeRio.Pages.Base;
using ZalbeRio.ViewModels;

namespace ZalbeRio.Pages
{
	/// <summary>
	/// Xaml page for Order creation.
	/// </summary>
	public abstract class OrderCreatePageXaml : ModelBoundContentPage<OrderCreateViewModel>
	{
		/// <summary>
		/// Protected so only subclasses can create this page; it's abstract anyway.
		/// </summary>
		protected OrderCreatePageXaml()
		{
		}
	}
}
