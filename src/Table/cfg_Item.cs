using Luban;

namespace cfg.item
{ 
public enum ItemType
{
    MATERIALS = 1,
    TOOL = 2,
    CONSUMABLES = 3,
    RECIPE = 4,
    SKILLBOOK = 5,
    FOOD = 6,
    FISH = 7,
    DECORATION = 8,
}

/// <summary>
/// 物品功能类型 - 决定使用时调用哪个效果
/// </summary>
public enum FunctionType
{
    /// <summary>
    /// 无作用
    /// </summary>
    None = 0,
    /// <summary>
    /// 恢复幻兽体力
    /// </summary>
    PetRecoverHP = 1,
    /// <summary>
    /// 恢复幻兽的STM耐力值
    /// </summary>
    PetRecoverSTM = 2,
    /// <summary>
    /// 增加幻兽的经验值
    /// </summary>
    PetLevelUP = 3,
    /// <summary>
    /// 修改幻兽特定 能力值 的等级变化值(perc)
    /// </summary>
    PetAbilityLevelChange = 4,
    /// <summary>
    /// 修改幻兽的特定状态(perc)
    /// </summary>
    PetConditionChange = 5,
    /// <summary>
    /// 让濒死幻兽（体力≤0）恢复起来（需要后台计算，即时生效）
    /// </summary>
    PetBackToLife = 6,
    /// <summary>
    /// 战斗时使用，用于在野外生擒幻兽
    /// </summary>
    PetCapture = 7,
    /// <summary>
    /// 增加幻兽的心情值（持续生效）[Perc]、并发布通知
    /// </summary>
    PetRecoverMood = 8,
    /// <summary>
    /// 修改幻兽的工作速度（持续生效）[Number/s]
    /// </summary>
    PetWorkSpeedUp = 9,
    /// <summary>
    /// 修改幻兽的产物产量（持续生效）[Perc]
    /// </summary>
    PetOutPutUp = 10,
    PlayerRecoverSTM = 11,
    PlayerKeepRecoverSTM = 12,
    PlayerSTMExpendDerate = 13,
    PlayerEncounterBattleChange = 14,
    PlayerMoveSpeedUp = 15,
    PlayerWorkSpeedUp = 16,
    /// <summary>
    /// 解锁新的制作配方（需要后台计算）
    /// </summary>
    UnLockCraft = 17,
    /// <summary>
    /// 替换物品功能 (烈焰玫瑰碎片 01)
    /// </summary>
    Conversion = 18,
    /// <summary>
    /// 接受任务
    /// </summary>
    AcceptQuest = 19,
}

public enum ItemSubType
{
    FIELD_COLLECTION = 1,
    PETPRODUCT = 2,
    CRAFTPRODUCT = 3,
    REWARD = 4,
    ORNAMENTAL = 5,
    FORAGE = 6,
    FRUIT_TREE = 7,
    STALL = 8,
    FRUIT = 9,
    FRAGMENT = 10,
    ORE = 11,
    WOOD = 12,
    SOIL = 13,
    TreasureMap = 14,
}

}
