using Xamarin.Forms;

namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// Continue signs in again, so the new token carries the applicant's employee record and the
    /// dashboard shows the documents to complete.
    /// </summary>
    public class EmployeeApplicationCompleteViewModel : LogInViewModelBase
    {
        public Command ContinueCommand => GoToLogInCommand;
    }
}
