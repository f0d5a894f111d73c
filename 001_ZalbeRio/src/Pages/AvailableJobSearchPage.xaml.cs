/*
 * Job search page that binds a new AvailableJobSearchViewModel and adds a phone toolbar button,
 * which awaits PhoneUtils.CallRenreFen when tapped.
 */
using ZalbeRio.ViewModels;
using Xamarin.Forms;

namespace ZalbeRio.Pages
{
    public partial class AvailableJobSearchPage : AvailableJobSearchPageXaml
    {
        public AvailableJobSearchPage()
        {
            InitializeComponent();
            BindingContext = new AvailableJobSearchViewModel(null);
            ToolbarItems.Add(new ToolbarItem("Call RenreFen", "phone_white.png", async () =>
            {
                await PhoneUtils.CallRenreFen();
            }, ToolbarItemOrder.Default, 0));
        }
    }

    /// <summary>
    /// Closes ModelBoundContentPage over AvailableJobSearchViewModel, so the page derives from a
    /// non-generic base type.
    /// </summary>
    public abstract class AvailableJobSearchPageXaml : Base.ModelBoundContentPage<AvailableJobSearchViewModel>
    {
        public AvailableJobSearchPageXaml()
        {
        }
    }
}
