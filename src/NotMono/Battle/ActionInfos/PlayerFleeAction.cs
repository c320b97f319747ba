/*
 * Attempts a player retreat. It is refused when the battle config disallows running. Otherwise it
 * succeeds outright if the player's pet is faster, or else by a roll that improves with each
 * attempt. Success sets BattleState to FLEE.
 */
using System.Collections;

namespace Torvibex
{
    /// <summary>
    /// 玩家逃跑行为
    /// </summary>
    public class PlayerFleeAction : IBattleAction
    {
        public int Priority => 300000;
        
        public BattlePetData User { get; set; }
        public BattlePetData Target { get; set; }
        public TeamType Team { get; set; }

        private BattleSceneMgr SceneMgr => BattleSceneMgr.Instance;

        public IEnumerator Execute()
        {
            if (!Game.Interface.GetSystem<BattleSystem>().GetBattleConfigInfo().RunAllow)
            {
                yield return SceneMgr.PresentationHandler.ShowBattleMsg($"You can't retreat from this battle!".Localized());
                yield break;
            }

            // Counted before the roll, so the current attempt already raises the chance.
            SceneMgr.DataContext.TryEscapeCount++;

            if (SceneMgr.DataContext.CurBattlePlayerPet.SPE > SceneMgr.DataContext.CurBattleEnemyPet.SPE || TryCalculateEscape())
            {
                yield return SceneMgr.PresentationHandler.ShowBattleMsg("Retreat!!".Localized());
                SceneMgr.DataContext.BattleState = BattleState.FLEE;
            }
            else
            {
                yield return SceneMgr.PresentationHandler.ShowBattleMsg("The retreat failed!!".Localized());
            }
        }

        private bool TryCalculateEscape()
        {
            // For example, player SPE 40, enemy SPE 80 and count 1 give 40×32/(80/4) = 64, plus
            // 30, for 94. The integer roll of 0–254 then succeeds on 94 of 255 values, and any
            // total of 255 or more always succeeds.
            float tryEscapeValue = SceneMgr.DataContext.CurBattlePlayerPet.SPE * 32.0f /
                                    (SceneMgr.DataContext.CurBattleEnemyPet.SPE / 4f) + 30 * SceneMgr.DataContext.TryEscapeCount;
            return tryEscapeValue >= 255 || UnityEngine.Random.Range(0, 255) < tryEscapeValue;
        }
    }
}
