/*
 * Returns the working limit: Pet_BaseWorkingCount plus one for each construction with config ID
 * 10025 or 10026 that is in the Working state. For example, two such working constructions add 2
 * to the base.
 */
using QFramework;

namespace Torvibex
{
    public class Query_MaxWorkingCount : AbstractQuery<int>
    {
        protected override int OnDo()
        {
            int workingCount = ConfigModel.Pet_BaseWorkingCount;
            int extraCount = this.GetSystem<ConstructionSystem>()
                .mConstructionDatas.FindAll(data => (data.ConfigID == 10025 || data.ConfigID == 10026)
                && data.State == ConstructionState.Working)
                .Count;
            return workingCount + extraCount;
        }
    }
}
