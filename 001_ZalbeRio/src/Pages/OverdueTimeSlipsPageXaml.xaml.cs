/*
 * Abstract base that types the overdue time slips page to OverdueTimeSlipsViewModel.
 */
using ZalbeRio.Pages.Base;
using ZalbeRio.ViewModels;

namespace ZalbeRio.Pages
{
    public abstract class OverdueTimeSlipsPageXaml : ModelBoundContentPage<OverdueTimeSlipsViewModel>
    {
    }
}
