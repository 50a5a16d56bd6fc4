/*
 * A UIMenu subtype that adds no members of its own.
 */
namespace Zalvavia.UI
{
    public class MapShortcutMenu : UIMenu
    {
    }
}
