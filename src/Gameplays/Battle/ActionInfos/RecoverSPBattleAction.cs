/*
 * Spends the user's turn restoring stamina by a configured fraction of max STM, capped at the
 * missing amount. It then shows the rest message, the stamina bar update and the amount restored.
 */
using System.Collections;

namespace Torvibex
{
    /// <summary>
    /// 恢复SP行为
    /// </summary>
    public class RecoverSPBattleAction : IBattleAction
    {
        public int Priority => 200000;

        public BattlePetData User { get; set; }
        public BattlePetData Target { get; set; }

        public TeamType Team { get; set; }

        private BattleSceneMgr SceneMgr => BattleSceneMgr.Instance;

        public IEnumerator Execute()
        {
            cfg.common.Common common = Game.Interface.GetModel<ConfigModel>().GetTable().TBCommon.DataMap["BattleSystem_RecoverSP_PercentageValue"];

            // The config value is parsed as a fraction of STM. For example, STM 50 and 0.2 give
            // 10, but at CurrentSTM 45 the clamp lowers it to 5, and a full pet recovers 0.
            int recoverSPValue = UnityEngine.Mathf.Clamp(UnityEngine.Mathf.RoundToInt(User.STM * float.Parse(common.Value)), 0, User.STM - User.CurrentSTM);

            User.CurrentSTM += recoverSPValue;

            // An empty nickname falls back to the localized species name.
            string nickName = User.NickName == "" ? User.GetInfoData().Name.Localized() : User.NickName;

            yield return SceneMgr.PresentationHandler.ShowBattleMsg(string.Format("{0} Rest in place for a while。".Localized(), nickName));
            yield return SceneMgr.PresentationHandler.PetStaminaUpdate(User, recoverSPValue);
            yield return SceneMgr.PresentationHandler.ShowBattleMsg(string.Format("{0} Backup {1} point STM。".Localized(), nickName, recoverSPValue));
        }
    }
}
