/*
 * Contract for choosing an enemy pet's action against a player pet.
 */
namespace Torvibex
{
    public interface IEnemyBehavior
    {
        void DecideAction(BattlePetData enemy, BattlePetData player, BattleFlowController battleFlowController);
    }
}
