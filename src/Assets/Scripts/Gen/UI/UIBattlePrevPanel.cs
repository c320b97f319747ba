/*
 * Plays a pre-battle intro in OnInit: the enemy side is dressed from the current encounter NPC's
 * facade config, the player side from the player's own customization data, and each side gets a
 * title and one gourd marker per team member. Both sides tween their anchored x to 0 over one
 * second, hold, then slide out, and the panel closes itself when the player's tween ends. The
 * other lifecycle hooks are empty.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using QFramework;
using UnityEngine.UI;
using cfg.npc;
using System.Linq;
using cfg.pet;
using DG.Tweening;
using Random = UnityEngine.Random;

namespace Torvibex
{
    public partial class UIBattlePrevPanelData : UIPanelData
    {
    }
    public partial class UIBattlePrevPanel : UIPanel
    {
        protected override void OnInit(IUIData uiData = null)
        {
            mData = uiData as UIBattlePrevPanelData ?? new UIBattlePrevPanelData();
            // Loaded synchronously once and used as the template for both teams' gourd markers.
            GameObject img_Gourd= ResLoader.Allocate().LoadSync<GameObject>("img_Gourd");
            
            int enemyEncounterConfigID = Game.Interface.SendQuery(new Query_GetGameStateFlag<int>() { Key = ConfigModel.Flag_Temp_EnemyEncounterConfigID });
            var facadeData = Game.Interface.GetModel<ConfigModel>().GetTable().TBCharacterCustomMenu;
            // The encounter and NPC lookups index DataMap with no ContainsKey check, so the
            // encounter flag must hold a valid ID before this panel opens.
            int npcID = Game.Interface.GetModel<ConfigModel>().GetTable().TBEnemyEncounter.DataMap[enemyEncounterConfigID].NpcId;
            var npc = Game.Interface.GetModel<ConfigModel>().GetTable().TBNpc.DataMap[npcID];

            //敌人
            var cc_Enemy = sg_Enemy.GetComponent<CharacterCustomizer>();
            cc_Enemy.Skeleton = sg_Enemy.Skeleton;
            cc_Enemy.AnimationState = sg_Enemy.AnimationState;
            // Starts empty so only this NPC's facades drive the skin.
            cc_Enemy.CustomData = new Dictionary<string, string>();
            //装饰部件
            foreach (var facade in npc.Facades)
            {
                // A facade is skipped when its menu ID is unknown or its Index is past the end of
                // CharacterCustom; for example, Index 2 needs a Count of at least 3.
                if (facadeData.DataMap.ContainsKey(facade.Id) && facadeData.DataMap[facade.Id].CharacterCustom.Count > facade.Index)
                {
                    var customType = facadeData.DataMap[facade.Id].CharacterCustom[facade.Index].Type;
                    var customPath = facadeData.DataMap[facade.Id].CharacterCustom[facade.Index].Path;
                    var facadeValue = facade.Value;
                    switch (customType)
                    {
                        case cfg.ui.CharacterCustomType.插槽:
                            {
                                cc_Enemy.CustomData.Add(customPath, facadeValue);
                                break;
                            }
                        default:
                            {
                                // Other types list several keys separated by commas, and each key
                                // gets the same value: path "a,b" with value "v" adds a→v and b→v.
                                // Dictionary.Add throws if two facades produce the same key.
                                string[] slot = customPath.Split(',');
                                foreach (var item in slot)
                                    cc_Enemy.CustomData.Add(item, facadeValue);
                                break;
                            }
                    }
                }
            }
            // Runs only after CustomData is complete, and the skin is applied before the slot
            // colors.
            cc_Enemy.UpdateSkin();
            cc_Enemy.UpdateSlotColor();

            Enemy.DOAnchorPosX(0,1);
            text_EnemyTitle.text = Game.Interface.GetModel<ConfigModel>().GetTable().TBEnemyEncounter.DataMap[enemyEncounterConfigID].EnemyTeamName.Localized();
            // The gourd count follows the battle data context's team sizes, so the teams must be
            // filled before this panel initializes.
            for (int i = 0; i < BattleSceneMgr.Instance.DataContext.EnemyTeam.Count; i++)
            {
                var preState = img_Gourd.InstantiateWithParent(img_EnemyGourds).Self(s => { });
            }

            //玩家
            var ctrlModel = Game.Interface.GetModel<PlayerModel>();
            var cc_Player = sg_Player.GetComponent<CharacterCustomizer>();
            cc_Player.Skeleton = sg_Player.Skeleton;
            cc_Player.AnimationState = sg_Player.AnimationState;
            cc_Player.CustomData = Game.Interface.SendQuery(new Query_GetCharacterCustomData());
            cc_Player.UpdateSkin();
            cc_Player.UpdateSlotColor();

            Player.DOAnchorPosX(0, 1);
            text_PlayerTitle.text = Game.Interface.SendQuery(new Query_GetGameStateFlag<string>() { Key = ConfigModel.Flag_PlayerModel_Name });
            for (int i = 0; i < BattleSceneMgr.Instance.DataContext.PlayerTeam.Count; i++)
            {
                var preState = img_Gourd.InstantiateWithParent(img_PlayerGourds).Self(s => { });
            }



            //动画关闭UI
            ActionKit.Delay(3f, () =>
            {
                // The 3 second delay covers the 1 second slide-in plus a 2 second hold. Both sides
                // then leave in 0.5 s in opposite directions, and only the player's tween closes
                // the panel.
                Enemy.DOAnchorPosX(178, 0.5f);
                Player.DOAnchorPosX(-178, 0.5f).OnComplete(CloseSelf);

            }).Start(this);
        }

        protected override void OnOpen(IUIData uiData = null)
        {

        }

        protected override void OnShow()
        {

        }

        protected override void OnHide()
        {

        }

        protected override void OnClose()
        {

        }
    }
}
