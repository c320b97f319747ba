/*
 * Event payload holding a single integer Type and nothing else.
 */
namespace Torvibex
{
    public class SellOrBuyItmeEvent
    {
        public int Type;
    }
}
