/*
 * Abstract page base that fixes ModelBoundContentPage's type argument to DocumentPageViewModel,
 * for subclasses to derive from.
 */
using ZalbeRio.Pages.Base;
using ZalbeRio.ViewModels;

namespace ZalbeRio.Pages
{
    public abstract class DocumentPageXaml
        : ModelBoundContentPage<DocumentPageViewModel>
    {
        protected DocumentPageXaml()
        {
            // Nothing here.
        }
    }
}
