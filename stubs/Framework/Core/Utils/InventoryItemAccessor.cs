// Stand-in for the framework's InventoryItemAccessor: the handle an item-equipped event carries (the game reads nothing from it).
namespace Core.Utils
{
    public class InventoryItemAccessor
    {
    }
}
