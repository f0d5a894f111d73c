/*
 * Ties a page to EmployeeApplicationCompleteViewModel; only subclasses can construct it.
 */
using ZalbeRio.ViewModels;

namespace ZalbeRio.Pages
{
    public abstract class EmployeeApplicationCompletePageXaml : Base.ModelBoundContentPage<EmployeeApplicationCompleteViewModel>
    {
        protected EmployeeApplicationCompletePageXaml()
        {
        }
    }
}
