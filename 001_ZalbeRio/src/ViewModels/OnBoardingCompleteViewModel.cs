namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// Its Login runs the sign-in of LogInViewModelBase again, so the new token carries the
    /// enrolled role.
    /// </summary>
    public class OnBoardingCompleteViewModel : LogInViewModelBase
    {
    }
}
