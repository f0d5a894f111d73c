/*
 * Builds the side menu for either a customer or an employee and turns a tapped row into an action.
 * The constructor fills one list of menu items whose contents depend on the role flag and, for
 * employees, on the identity service's active state. A shared tail of account, call and log-out
 * entries is then added. The selection handler clears the highlight, places the call itself for
 * the call entry, and hands every other entry's menu type and push flag to the root page for
 * navigation.
 */
using ZalbeRio.Models;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms;
using ZalbeRio.Pages.Base;
using ZalbeRio.ViewModels;
using MenuItem = ZalbeRio.Models.MenuItem;

namespace ZalbeRio.Pages
{
    public partial class MenuPage
    {
        /// <summary>
        /// Root page that performs navigation for a chosen entry; the selection handler depends on
        /// it being set in the constructor.
        /// </summary>
        RootPage rootPage;

        List<MenuItem> menuItems;

        public MenuPage(RootPage rootPage, INavigation navigation, bool isCustomer)
        {
            InitializeComponent();

            Init();
            // Reads the version from the assembly that defines the page's runtime type.
            versionLabel.Text = "Version: " + GetType().GetTypeInfo().Assembly.GetName().Version.ToString();
            this.rootPage = rootPage;
            BindingContext = new BaseViewModel(navigation)
            {
                Title = "ZalbeRio",
                Subtitle = "Menu"
            };

            ListViewMenu.ItemsSource = menuItems = new List<MenuItem>();

            bool isActive = App.Current.Services.IdentityService.IsActive;

            if (isCustomer)
            {
                menuItems.Add(new MenuItem { Title = "Home", MenuType = MenuType.CustomerHome, PushNavigation = false, Icon = "home.png" });
                menuItems.Add(new MenuItem { Title = "Order Search", MenuType = MenuType.OrderHistory, PushNavigation = true, Icon = "search.png" });
                menuItems.Add(new MenuItem { Title = "Create Order", MenuType = MenuType.OrderCreate, PushNavigation = true, Icon = "add_order.png" });
                menuItems.Add(new MenuItem { Title = "Time Confirmations", MenuType = MenuType.TimeConfirmations, PushNavigation = true, Icon = "clock.png" });
            }
            else
            {
                menuItems.Add(new MenuItem { Title = "Home", MenuType = MenuType.EmployeeHome, PushNavigation = false, Icon = "home.png" });
                menuItems.Add(new MenuItem { Title = "Profile", MenuType = MenuType.ProfilePage, PushNavigation = false, Icon = "dailyschedule.png" });
                menuItems.Add(new MenuItem { Title = "Job History", MenuType = MenuType.JobHistory, PushNavigation = true, Icon = "search.png" });
                menuItems.Add(new MenuItem { Title = "Notifications", MenuType = MenuType.Notifications, PushNavigation = true, Icon = "notificationicon1.png" });
                menuItems.Add(new MenuItem { Title = "Request Time Off", MenuType = MenuType.Leave, PushNavigation = true, Icon = "dailyschedule.png" });

                // Only active employees see the available-jobs entry.
                if (isActive)
                {
                    menuItems.Add(new MenuItem { Title = "Available Jobs", MenuType = MenuType.AvailableJobs, PushNavigation = true, Icon = "assignment.png" });
                }

                menuItems.Add(new MenuItem { Title = "EMAIL HR", MenuType = MenuType.HRMail, PushNavigation = false, Icon = "hrmail.png" });
            }

            // These three entries are added for both roles, so they always appear last, below the
            // role-specific ones.
            menuItems.Add(new MenuItem { Title = "Delete Account", MenuType = MenuType.DeleteAccount, PushNavigation = false, Icon = "hrmail.png" });
            menuItems.Add(new MenuItem { Title = "Call RenreFen", MenuType = MenuType.CallRenreFen, PushNavigation = false, Icon = "phone_white.png" });
            menuItems.Add(new MenuItem { Title = "Log Out", MenuType = MenuType.LogOut, PushNavigation = false, Icon = "logout.png" });

            ListViewMenu.ItemSelected += async (sender, e) =>
            {
                // Setting the selection to null on the next line raises this event again with no
                // item; this check ends that second call. Clearing the selection also lets the
                // same row be tapped again.
                if (ListViewMenu.SelectedItem == null)
                    return;
                ListViewMenu.SelectedItem = null;

                // Reads the item from the event arguments, which still hold the tapped item after
                // the list selection has been cleared.
                var menuItem = (MenuItem)e.SelectedItem;

                // The call entry never reaches the root page's navigation.
                if (menuItem.MenuType == MenuType.CallRenreFen)
                {
                    await PhoneUtils.CallRenreFen();
                    return;
                }

                await this.rootPage.NavigateAsync(menuItem.MenuType, menuItem.PushNavigation, null);
            };
        }

        void Init()
        {
            BackgroundColor = Color.FromHex("#009900");
        }
    }
}
