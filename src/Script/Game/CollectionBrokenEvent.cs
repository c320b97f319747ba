/*
 * Event carrying the config ID of a collection that broke.
 */
namespace Torvibex
{
    public class CollectionBrokenEvent
    {
        public int ConfigID;
    }
}
