/*
 * Exposes DateSystem's TimeSwitch flag as a query, so callers do not need to fetch the system.
 */
using QFramework;

namespace Torvibex
{
    public class Query_CurrentTimeSwitch : AbstractQuery<bool>
    {
        protected override bool OnDo()
        {
            return this.GetSystem<DateSystem>().TimeSwitch;
        }
    }
}
