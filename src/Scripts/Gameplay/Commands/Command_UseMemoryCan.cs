/*
 * Teaches a pet the skill stored on a memory-can item found by ContainerID and Counterfoil. The
 * item is rejected with a logged error if it is missing, is not of type SKILLBOOK with subtype
 * REWARD, or has no SkillID param. PetSystem.AddSkillToPet then decides. Only when it succeeds is
 * one unit consumed and a tip event sent.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
    public class Command_UseMemoryCan : AbstractCommand
    {
        public string ContainerID;
        public string Counterfoil;
        public string PetID;

        protected override void OnExecute()
        {
            var inventorySystem = this.GetSystem<InventorySystem>();
            var petSystem = this.GetSystem<PetSystem>();

            inventorySystem.GetInventory(ContainerID, Counterfoil, out var inventoryItemData);

            if (inventoryItemData == null)
            {
                Debug.LogError("道具不存在");
                return;
            }

            var item = inventoryItemData.GetInfoData();
            if (item.ItemType != cfg.item.ItemType.SKILLBOOK || item.ItemSubType != cfg.item.ItemSubType.REWARD)
            {
                Debug.LogError("道具不是记忆罐头");
                return;
            }

            // -1 is the default when SkillID is absent, so it serves as the missing marker.
            int knowledgeId = inventoryItemData.GetParam<int>("SkillID", -1);
            if (knowledgeId == -1)
            {
                Debug.LogError("记忆罐头缺少技能ID参数");
                return;
            }

            if (petSystem.AddSkillToPet(PetID, knowledgeId))
            {
                // The unit is taken only after the skill was added, so a failed add keeps the
                // item.
                inventorySystem.ChangeItemCount(inventoryItemData, -1);

                TypeEventSystem.Global.Send(new CommonTipsEvent { TipsText = "你的Torvibex学习到了新技能！" });

                Debug.Log($"成功为宠物添加技能: {knowledgeId}");
            }
            else
            {
                Debug.LogError("为宠物添加技能失败");
            }
        }
    }
}
