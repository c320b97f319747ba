/*
 * Enumerations for battles: the phases a battle moves through, its outcome, priority bands for
 * actions, and which side a combatant is on.
 */
namespace Torvibex
{
    public enum BattlePhase
    {
        Idle = 0,
        BattleStarting = 1,
        TurnSetup = 2,
        ConditionCooldown = 3,
        EnemyTurn = 4,
        PlayerTurn = 5,
        ActionResolution = 6,
        PostActionCheck = 7,
        BattleEnding = 8,
    }

    public enum BattleState
    {
        START = 0,
        WON = 3,
        /// <summary>
        /// Win is an alias with the same value as WON (3), so the two names compare equal; values 1
        /// and 2 are unused.
        /// </summary>
        Win = WON,
        LOST = 4,
        FLEE = 5,
    }

    public enum PriorityType
    {
        NONE = 0,
        BATTLE = 100000,
        RECOVER_SP = 200000,
        FLEE = 300000,
        USE_ITEM = 400000,
        EXCHANGE_PET = 500000,
        SUMMON_PET = 600000,
    }

    public enum TeamType
    {
        NONE = 0,
        PLAYER = 1,
        ENEMY = 2,
    }
}
