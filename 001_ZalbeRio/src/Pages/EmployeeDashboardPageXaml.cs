/*
 * Ties a page to EmployeeDashboardViewModel; only subclasses construct it.
 */
using ZalbeRio.ViewModels;

namespace ZalbeRio.Pages
{
    public abstract class EmployeeDashboardPageXaml : Base.ModelBoundContentPage<EmployeeDashboardViewModel>
    {
        protected EmployeeDashboardPageXaml()
        {
        }
    }
}
