/*
 * Exposes DateSystem's current TimeRange as a query, reading it fresh on each send.
 */
using QFramework;

namespace Torvibex
{
    public class Query_CurrentTimeRange : AbstractQuery<TimeRange>
    {
        protected override TimeRange OnDo()
        {
            return this.GetSystem<DateSystem>().TimeRange;
        }
    }
}
