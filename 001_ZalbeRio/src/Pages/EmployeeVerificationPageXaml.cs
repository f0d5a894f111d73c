/*
 * A non-generic base that fixes ModelBoundContentPage to EmployeeVerificationViewModel for the
 * page to derive from.
 */
using ZalbeRio.Pages.Base;
using ZalbeRio.ViewModels;

namespace ZalbeRio.Pages
{
    public abstract class EmployeeVerificationPageXaml : ModelBoundContentPage<EmployeeVerificationViewModel>
    {
        protected EmployeeVerificationPageXaml()
        {
        }
    }
}
