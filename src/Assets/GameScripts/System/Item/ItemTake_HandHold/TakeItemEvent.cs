/*
 * Event payload with an item ID and count; AddCoin raises it.
 */
namespace Torvibex
{
    /// <summary>
    /// 取得道具事件
    /// </summary>
    public class TakeItemEvent
    {
        public int ItemID;
        public int Count;
    }
}
