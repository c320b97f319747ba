using Luban;

namespace cfg.quest
{ 
/// <summary>
/// 目标类型
/// </summary>
public enum ObjectiveType
{
    /// <summary>
    /// 收集，需要玩家到达位置进行收集操作
    /// </summary>
    Collect = 1,
    /// <summary>
    /// 建造
    /// </summary>
    Build = 2,
    /// <summary>
    /// 制作
    /// </summary>
    Craft = 3,
    /// <summary>
    /// 播种浇水
    /// </summary>
    Plant = 4,
    /// <summary>
    /// 交互，交任务物品
    /// </summary>
    Interact = 5,
    /// <summary>
    /// 生擒
    /// </summary>
    Capture = 6,
    /// <summary>
    /// 战斗胜利
    /// </summary>
    BattleWin = 7,
    /// <summary>
    /// 幻兽进驻工作
    /// </summary>
    PetJoinWork = 8,
    /// <summary>
    /// 赠送幻兽
    /// </summary>
    GiveGift = 9,
    /// <summary>
    /// 清理
    /// </summary>
    Clear = 10,
    /// <summary>
    /// 使用物品
    /// </summary>
    UseItem = 11,
    /// <summary>
    /// 完成特定行为
    /// </summary>
    SpecifiedBehavior = 12,
    /// <summary>
    /// 战斗
    /// </summary>
    Battle = 13,
    /// <summary>
    /// 完成情节后任务
    /// </summary>
    PlotSequenceRecord = 14,
    RandomlyCollect = 15,
}

/// <summary>
/// 前置任务条件
/// </summary>
public enum PrerequisiteType
{
    TargetQuestStatus = 1,
    CraftUnLockStatus = 2,
    CraftUnLockCount = 3,
    ItemUnlockStatus = 4,
    NpcFeelValueGreaterThan = 5,
    CarryTorvibex_AnySpecifiedType = 6,
    CarryItem_AnySpecifiedID = 7,
    EnoughScoreValue = 8,
    EnoughGameTime = 9,
    /// <summary>
    /// 玩家达成某些遭遇战条件
    /// </summary>
    EnemyEncounterStatus = 10,
}

public enum QuestType
{
    Main = 0,
    Side = 1,
    Daily = 2,
}

public enum QuestStatus
{
    NotStarted = 1,
    InProgress = 2,
    ReadyToTurnIn = 3,
    Completed = 4,
    // 调用方使用的别名
    NotAccept = NotStarted,
    Active = InProgress,
    Accepted = InProgress,
    CanTurnIn = ReadyToTurnIn,
    CanBeAccepted = ReadyToTurnIn,
    Turned = Completed,
    WaitForRewardClaim = Completed,
}

}
