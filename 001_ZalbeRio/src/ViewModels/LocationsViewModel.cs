namespace ZalbeRio.ViewModels
{
    /// <summary>
    /// The locations page is a map only; it binds nothing of its own.
    /// </summary>
    public class LocationsViewModel : BaseViewModel
    {
    }
}
