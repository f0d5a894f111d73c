/*
 * A menu entry made of a title, a MenuType, an icon and a PushNavigation flag.
 */
namespace ZalbeRio.Models
{
    public class MenuItem
    {
        public string Title { get; set; }
        public MenuType MenuType { get; set; }
        public bool PushNavigation { get; set; }
        public string Icon { get; set; }
    }
}
