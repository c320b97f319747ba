/*
 * Switches a team's active pet to the one at Index. It updates the battle flow state first and
 * then waits on the presentation for the new pet.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Torvibex
{
    /// <summary>
    /// 替换精灵行为
    /// </summary>
    public class ExchangePetBattleAction : IBattleAction
    {
        public TeamType Team;
        public int Index;

        public int Priority => 500000;
        public BattlePetData User { get; set; }
        public BattlePetData Target { get; set; }

        public BattleSceneMgr SceneMgr => BattleSceneMgr.Instance;

        /// <summary>
        /// Execute reads the public Team field, not this explicit interface property, so the team
        /// must be set through the field.
        /// </summary>
        TeamType IBattleAction.Team { get; set; }

        public IEnumerator Execute()
        {
            SceneMgr.FlowController.SwitchToPet(Team, Index);
            
            yield return SceneMgr.PresentationHandler.SetCurBattlePet(Team, Index);
        }
    }
}
