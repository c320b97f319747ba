/*
 * Declares the payloads for construction events and the per-instance ConstructionData record. The
 * record keeps a string ID, a config ID, a state, a grid position, build progress and an occupancy
 * flag.
 */
using QFramework;

namespace Torvibex
{
    public class ConstructionBuildEvent
    {
        public int ConstructionConfigID;
    }

    public class UnLockConstructionEvent
    {
        public int ConstructionID;
    }

    public class ConstructionRemovedEvent
    {
        public int ConstructionConfigID;
    }

    public class ConstructionUpdateEvent
    {
        public string ConstructionID;
    }

    public class ConstructionData
    {
        public string ID;
        public int ConfigID;
        public int State;
        public int PositionX;
        public int PositionY;
        public float BuildingProgress;
        public bool HasOccupied;
        /// <summary>
        /// Reads the config row from ConfigModel by ConfigID on every call rather than caching it.
        /// </summary>
        public cfg.construction.Construction GetInfoData()
        {
            return Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBConstruction.DataMap[ConfigID];
        }
    }
}
