namespace Torvibex
{
    /// <summary>
    /// 卸载事件
    /// </summary>
    public class UnLoadItemEvent
    {
    }
}
