/*
 * Gives the applicant documents page a non-generic base bound to the document list view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
#pragma warning disable 612, 618
namespace ZalbeRio.Pages {
    public abstract class ApplicantDoumentsPageXaml : ZalbeRio.Pages.Base.ModelBoundContentPage<ZalbeRio.ViewModels.ApplicantDocumentListViewModel> {
    }
}
#pragma warning restore 612, 618
