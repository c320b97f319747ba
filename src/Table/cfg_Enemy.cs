/*
 * Battle kinds numbered from 1, and battle AI variants with Default as 0.
 */
using Luban;

namespace cfg.enemy
{ 
/// <summary>
/// 战斗类型
/// </summary>
public enum BattleType
{
    Custom = 1,
    Wild = 2,
    Rival = 3,
    PointRace = 4,
    EliminationRace = 5,
    EliminationRace_Rival = 6,
}

public enum BattleAIType
{
    Default = 0,
    Rodentitan = 1,
}

}
