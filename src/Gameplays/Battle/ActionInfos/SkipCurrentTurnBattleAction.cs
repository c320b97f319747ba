/*
 * Passes the user's turn without changing any pet, only showing a message that names the user by
 * nickname or by its localized name.
 */
using System.Collections;

namespace Torvibex
{
    /// <summary>
    /// 跳过当前回合行为
    /// </summary>
    public class SkipCurrentTurnBattleAction : IBattleAction
    {
        /// <summary>
        /// The lowest Priority value among the battle actions in these files.
        /// </summary>
        public int Priority => 0;

        public BattlePetData User { get; set; }
        public BattlePetData Target { get; set; }

        public TeamType Team { get; set; }

        private BattleSceneMgr SceneMgr => BattleSceneMgr.Instance;

        public IEnumerator Execute()
        {
            string nickName = User.NickName == "" ? User.GetInfoData().Name.Localized() : User.NickName;
            yield return SceneMgr.PresentationHandler.ShowBattleMsg(string.Format("{0} decided not to do anything this turn..".Localized(), nickName));
        }

    }
}
