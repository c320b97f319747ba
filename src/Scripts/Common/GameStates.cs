/*
 * Gives game-state names that map onto LocationStatus and BuildState values, so the same stored
 * int can be compared under either name. It also fixes raw constants for a tile layer, a tile-map
 * update type and the Player tag.
 */
namespace Torvibex
{
    // 宠物在场状态（PetData.Status 的取值，同 LocationStatus）
    public enum PetStatus
    {
        OnScene = (int)LocationStatus.InBreed, // 在养殖场/农田中
    }

    public enum PetState
    {
        ON_TRIP = (int)LocationStatus.WorkInBase, // 在基地工作
    }

    // 建筑状态（ConstructionData.State 为 int，取值同 BuildState）
    public static class ConstructionState
    {
        public const int Working = (int)BuildState.Finish; // 建成，正在运作
    }

    public static class E_ConstructionState
    {
        public const int BuiltInHome = (int)BuildState.Finish; // 预置建成的家
    }

    // 地块层（TileData.LayerIndex）
    public enum ELayerIndex
    {
        UpEntity_2 = 4, // 开垦的土地
    }

    // TileMapDataUpdateEvent.Type
    public enum ETileMapDataUpdateType
    {
        Add = 0,
    }

    // GameObject 标签
    public static class Tag
    {
        /// <summary>
        /// Unity tag comparison is case-sensitive, so this must match the tag defined in the
        /// project exactly.
        /// </summary>
        public const string Player = "Player";
    }
}
