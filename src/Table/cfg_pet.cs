/*
 * Pet and battle-skill enumerations: elements, management skills, weather, skill categories,
 * targets, action kinds, ability stats, value sources and status conditions.
 */
using System;
using Luban;

namespace cfg.pet
{ 
/// <summary>
/// Each element is its own bit, so a pet with two elements is stored as, for example, Water | Fire
/// = 6 and tested with a bitwise AND. No element has the value 0.
/// </summary>
[Flags]
public enum Element
{
    Normal = 1,
    Water = 2,
    Fire = 4,
    Nature = 8,
    Wind = 16,
    Mineral = 32,
    Electric = 64,
    Dark = 128,
    Mystery = 256,
    Poison = 512,
    Insect = 1024,
}

public enum ManageSkillType
{
    None = 0,
    Caring = 1,
    Cooling = 2,
    Crafting = 3,
    Electricity = 4,
    Gathering = 5,
    Heating = 6,
    Logging = 7,
    Mining = 8,
    Moving = 9,
    Planting = 10,
    Watering = 11,
    Fishing = 12,
    Build = 13,
    /// <summary>
    /// Build and Building share the value 13, so either name gives the same value.
    /// </summary>
    Building = 13,
    IndividualBuilding = 14,
    Power = 15,
}

public enum BattleEnvironmentType
{
    Normal = 0,
    Rainy = 1,
    Sandstorm = 2,
    Snow = 3,
    Hot = 4,
}

public enum BattleSkillType
{
    PHYSICAL = 1,
    SPECIAL = 2,
    STATUS = 3,
}

public enum BattleActionTargetType
{
    Self = 1,
    Enemy = 2,
}

public enum BattleSkillActionType
{
    Attack = 1,
    TempAbilityChange = 2,
    AbilityChange = 3,
    AttrChange = 4,
    Conditions = 5,
    HPChange = 6,
    STMChange = 7,
    Capture = 8,
    Defense = 9,
    CopySkill = 10,
}

/// <summary>
/// 能力类型
/// </summary>
public enum BattleAbilityType
{
    /// <summary>
    /// 命中(HIT)
    /// </summary>
    HIT = 1,
    /// <summary>
    /// 閃避(EVAS)
    /// </summary>
    EVAS = 2,
    CRIT = 3,
    ATK = 4,
    DEF = 5,
    SATK = 6,
    SDEF = 7,
    SPE = 8,
}

public enum ValueSourceComposeType
{
    DefaultValue = 1,
    DamagePercentValue = 2,
    SelfLevelPercentValue = 3,
    SelfHpPercentValue = 4,
    EnemyHpPercentValue = 5,
    SelfStmPercentValue = 6,
}

public enum ConditionsType
{
    None = 0,
    Poisoned = 1,
    Fatigued = 2,
    Cursed = 3,
    Burnt = 4,
    Paralyzed = 5,
    Asleep = 6,
    Dizzy = 7,
    Flinch = 8,
    /// <summary>
    /// Several names here are aliases: Healthy equals None (0), Poison equals Poisoned, Confusion
    /// equals Dizzy and Frozen equals Cursed. Values 10 and 11 are unused.
    /// </summary>
    Healthy = 0,
    Poison = 1,
    Blind = 9,
    Confusion = Dizzy,
    Frozen = Cursed,
    Heavy = 12,
}

}
