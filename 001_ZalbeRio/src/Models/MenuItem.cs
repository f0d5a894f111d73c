namespace ZalbeRio.Models
{
    /// <summary>
    /// The values number up from 0 in this order, so inserting a member renumbers every later one.
    /// </summary>
    public enum MenuType
    {
        Home,
        Profile,
        Schedule,
        Timeslips,
        Notifications,
        Function,
        Downloads,
    }

    public class MenuItem
    {
        public string Title { get; set; }
        public MenuType MenuType { get; set; }
        public bool PushNavigation { get; set; }
        public string Icon { get; set; }
    }
}
