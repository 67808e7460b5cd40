/*
 * Holds a menu entry's name and image path; its automation id reuses the name.
 */
namespace EvroRa.Model
{
    public class DRAROREXMenu
    {
        public string MenuName { get; set; }

        public string ImagePath { get; set; }

        public string AutomationId => MenuName;
    }
}
