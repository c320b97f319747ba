/*
 * Returns ConstructionSystem's count of constructions built from the given config ID.
 */
using QFramework;

namespace Torvibex
{
    public class Query_ConstructionCount : AbstractQuery<int>
    {
        public int ConstructionConfigID;

        protected override int OnDo()
        {
            return this.GetSystem<ConstructionSystem>().GetConstructionCount(ConstructionConfigID);
        }
    }
}
