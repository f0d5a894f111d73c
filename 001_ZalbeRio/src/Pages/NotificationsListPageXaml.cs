/*
 * Abstract page base that ties a content page to NotificationsListViewModel through the generic
 * ModelBoundContentPage.
 */
using ZalbeRio.Pages.Base;
using ZalbeRio.ViewModels;
using Xamarin.Forms;

namespace ZalbeRio.Pages
{
    public abstract class NotificationsListPageXaml : ModelBoundContentPage<NotificationsListViewModel>
    {
        public NotificationsListPageXaml()
        {
        }
    }
}
