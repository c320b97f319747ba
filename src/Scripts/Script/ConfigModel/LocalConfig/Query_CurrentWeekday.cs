/*
 * Returns DateSystem's current weekday value, reading it fresh on every send.
 */
using QFramework;

namespace Torvibex
{
    public class Query_CurrentWeekday : AbstractQuery<int>
    {
        protected override int OnDo()
        {
            return this.GetSystem<DateSystem>().CurrentWeekday;
        }
    }
}
