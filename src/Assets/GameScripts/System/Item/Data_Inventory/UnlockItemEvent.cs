/*
 * Event payload carrying the integer ID of an item.
 */
namespace Torvibex
{
    public class UnlockItemEvent
    {
        public int ItemID;
    }
}
