/*
 * Fills a floating info pop and places it beside a target UI element, for an inventory slot, a
 * craftable item, a construction, a floor or a pet. Each Update method reads config tables through
 * Game.Interface and writes name, weight, count, description and price into the serialized fields.
 * It loads the icon from the icon atlas through the ResLoader created in OnInit. It then moves the
 * panel to the right of the target, with a fallback when its bg child reaches world y of zero or
 * below. OnClose releases that loader.
 */
using cfg.item;
using DG.Tweening;
using QFramework;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;
using static UnityEngine.EventSystems.EventTrigger;

namespace Torvibex
{
    public class UIFloatingPop : UIPanel
    {
        /// <summary>
        /// Allocated in OnInit and recycled in OnClose; every icon sprite load in the Update
        /// methods goes through it.
        /// </summary>
        private ResLoader mResLoader;

        public const string Name = "UIFloatingPop";

        [SerializeField]
        public UnityEngine.UI.Image img_ItemIcon;
        [SerializeField]
        public UnityEngine.RectTransform ItemIconBg;
        [SerializeField]
        public UnityEngine.UI.Text text_ItemName;
        [SerializeField]
        public UnityEngine.UI.Text text_ItemWeight;
        [SerializeField]
        public UnityEngine.UI.Text text_ItemCount;
        [SerializeField]
        public UnityEngine.UI.Text text_itemDesc;
        [SerializeField]
        public UnityEngine.UI.Image img_Coin;
        [SerializeField]
        public UnityEngine.UI.Text text_Sell;

        private UIFloatingPopData mPrivateData = null;
        protected override void OnInit(IUIData uiData = null)
        {
            // A missing or differently typed argument is replaced by an empty UIFloatingPopData;
            // the setter also hands it to the base panel as mUIData.
            mData = uiData as UIFloatingPopData ?? new UIFloatingPopData();
            mResLoader = ResLoader.Allocate();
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
            // After this, mResLoader is null, so the Update methods' icon loads cannot run until
            // OnInit runs again.
            mResLoader.Recycle2Cache();
            mResLoader = null;
        }

        /// <summary>
        /// Shows the stack in slot slotNumber of container containerID and places the pop next to
        /// TargetUI.
        /// </summary>
        public void UpdateInfoUI(string containerID, int slotNumber,UnityEngine.RectTransform TargetUI)
        {
            Game.Interface.GetSystem<InventorySystem>().GetInventory(containerID, slotNumber, out var inventoryData);
            // An empty slot hides the panel and returns before any field or position changes, so
            // the old content stays on the hidden panel.
            if (inventoryData == null)
            {
                Hide();
                return;
            }
            Show();

            var InfoData = inventoryData.GetInfoData();

            //设置物品名称
            ItemIconBg.Show();
            text_ItemName.text = InfoData.Name.Localized();
            // Shows the total stack weight, unit weight times stack count, with one decimal and
            // group separators: 1.5 × 1000 gives 1,500.0 under an English culture.
            text_ItemWeight.text = (InfoData.Weight * inventoryData.Count).ToString("n1");
            text_ItemCount.text = $"x{inventoryData.Count}";
            //物品Icon
            img_ItemIcon.Show();
            // The atlas is requested through mResLoader on each call, and the sprite is picked by
            // the config's Icon name.
            img_ItemIcon.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon)
                .GetSprite(InfoData.Icon);
            // Fixed icon size and offset for items; UpdatePetInfoUI uses 76×64 at (21.5, -40)
            // instead.
            img_ItemIcon.rectTransform.sizeDelta = new Vector2(64, 64);
            img_ItemIcon.rectTransform.anchoredPosition = new Vector2(21, -46);
            //物品描述
            text_itemDesc.text = InfoData.Desc.Localized();
            // Two line breaks separate the base description from the type-specific lines added
            // below. Item types with no branch keep the trailing blank lines.
            text_itemDesc.text += "\n";
            text_itemDesc.text += "\n";
            if (InfoData.ItemType == ItemType.TOOL)
            {
                // Tool stats come from TbTool, keyed by the same item ID, so every TOOL item needs
                // a row there.
                var ToolInfo = Game.Interface.GetModel<ConfigModel>().GetTable().TbTool.DataMap[InfoData.Id];

                // The color tags need rich text on the Text component. Work speed and stamina cost
                // each show as a plus value per second.
                text_itemDesc.text += $"{"WorkSpeed".Localized()}: <color=#6BBAFF>+{ToolInfo.WorkSpeed}{"/s".Localized()}</color>";
                text_itemDesc.text += $"\n{"ExpendSTM".Localized()}: <color=#6BBAFF>+{ToolInfo.ExpendStaminaPerSecond}{"/s".Localized()}</color>";
            }
            else if (InfoData.ItemType == ItemType.FOOD || InfoData.ItemType == ItemType.CONSUMABLES)
            {
                var ItemEffectInfo = Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[InfoData.Id];

                List<string> functionValue = new List<string>();
                // FunctionValue is a comma-separated list whose parts, each localized, fill the
                // placeholders of the localized effect description. With FunctionValue "10,5" and
                // a description "Heals {0} over {1}s", the result reads "Heals 10 over 5s" when
                // the parts localize to themselves.
                foreach (var value in ItemEffectInfo.FunctionValue.Split(','))
                {
                    functionValue.Add(value.Localized());
                }
                text_itemDesc.text += string.Format(ItemEffectInfo.Desc.Localized(), functionValue.ToArray());
            }
            else if (InfoData.ItemType == ItemType.SKILLBOOK)
            {
                // The skill comes from the stack's own SkillID parameter, with -1 as the default
                // when that parameter is absent.
                var skillID = inventoryData.GetParam("SkillID", -1);
                // A missing parameter logs an error and shows Unknown as the effect instead of
                // looking up a skill.
                if (skillID == -1)
                {
                    Debug.LogError("记忆罐头缺少技能ID参数");
                    text_itemDesc.text += "\n" + "Effect".Localized() + ": <color=#6BBAFF>" + "Unknown".Localized() + "</color>";
                }
                else
                {
                    var skillInfo = Game.Interface.GetModel<ConfigModel>().GetTable().TBBattleSkill.DataMap[skillID];
                    text_itemDesc.text += "\n" + "Effect".Localized() + ": <color=#6BBAFF>" + skillInfo.Name.Localized() + "</color>";
                }
            }
            //物品价格
            text_Sell.text = InfoData.Price.ToString();
            // The coin icon is shown again because the construction, floor and pet variants hide
            // it.
            img_Coin.Show();
            //布局重写
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.Find("bg").GetComponent<RectTransform>());
            //设置位置为按钮的位置
            Vector3 BeforePosition = TargetUI.position;
            // The layout rebuild just above makes bg's rect match the new text before its size is
            // read. The pop is first moved onto TargetUI's world position. It is then shifted
            // right by half of each width plus 1: a 100-wide target and a 300-wide bg give 50 +
            // 150 + 1 = 201.
            GetComponent<UnityEngine.RectTransform>().position = BeforePosition;
            float OffsetWidth = TargetUI.rect.width / 2;
            float SelfOffsetWidth = transform.Find("bg").GetComponent<RectTransform>().rect.width / 2;
            GetComponent<UnityEngine.RectTransform>().anchoredPosition += new Vector2(OffsetWidth + SelfOffsetWidth + 1, 0);

            float OffsetHeight = TargetUI.rect.height / 2;
            float SelfOffsetHeight = transform.Find("bg").GetComponent<RectTransform>().rect.height / 2;
            // The vertical shift is half the target height minus half the bg height minus 5. A
            // 100-high target and a 400-high bg give 50 - 200 - 5 = -155, which moves the pop
            // down.
            GetComponent<UnityEngine.RectTransform>().anchoredPosition += new Vector2(0, OffsetHeight - SelfOffsetHeight - 5);

            Vector3[] fourCorners = new Vector3[4];
            // The corners are read once, after both shifts. Any bg corner at world y of zero or
            // below triggers the fallback placement.
            transform.Find("bg").GetComponent<RectTransform>().GetWorldCorners(fourCorners);
            foreach (Vector3 corner in fourCorners)
            {
                // The corners are not re-read inside the loop, so each low corner repeats the same
                // reset from BeforePosition and ends where a single pass would.
                if (corner.y <= 0)
                {
                    GetComponent<UnityEngine.RectTransform>().position = BeforePosition;
                    GetComponent<UnityEngine.RectTransform>().anchoredPosition += new Vector2(OffsetWidth + SelfOffsetWidth + 1, 0);

                    OffsetHeight = TargetUI.rect.height / 2;
                    SelfOffsetHeight = transform.Find("bg").GetComponent<RectTransform>().rect.height / 2;
                    // The fallback keeps the horizontal shift but raises the pop by half the bg
                    // height instead: a 400-high bg moves up 200 from the target's position.
                    GetComponent<UnityEngine.RectTransform>().anchoredPosition += new Vector2(0, SelfOffsetHeight);
                }
            }
        }

        /// <summary>
        /// Shows config data from TbItem instead of an inventory slot, so the weight is the unit
        /// weight and the count is always x1. Unlike UpdateInfoUI, it places the pop before
        /// changing any text and with no layout rebuild. The bg size it measures is therefore the
        /// one left by the previous content.
        /// </summary>
        public void UpdateCraftItemInfoUI(int itemID, UnityEngine.RectTransform TargetUI)
        {
            Vector3 BeforePosition = TargetUI.position;
            // Same placement steps as UpdateInfoUI: shift right by half widths plus 1, shift down
            // by half bg height minus half target height plus 5, and raise by half bg height when
            // a corner reaches world y of zero or below.
            GetComponent<UnityEngine.RectTransform>().position = BeforePosition;
            float OffsetWidth = TargetUI.rect.width / 2;
            float SelfOffsetWidth = transform.Find("bg").GetComponent<RectTransform>().rect.width / 2;
            GetComponent<UnityEngine.RectTransform>().anchoredPosition += new Vector2(OffsetWidth + SelfOffsetWidth + 1, 0);

            float OffsetHeight = TargetUI.rect.height / 2;
            float SelfOffsetHeight = transform.Find("bg").GetComponent<RectTransform>().rect.height / 2;
            GetComponent<UnityEngine.RectTransform>().anchoredPosition += new Vector2(0, OffsetHeight - SelfOffsetHeight - 5);

            Vector3[] fourCorners = new Vector3[4];
            transform.Find("bg").GetComponent<RectTransform>().GetWorldCorners(fourCorners);
            foreach (Vector3 corner in fourCorners)
            {
                if (corner.y <= 0)
                {
                    GetComponent<UnityEngine.RectTransform>().position = BeforePosition;
                    GetComponent<UnityEngine.RectTransform>().anchoredPosition += new Vector2(OffsetWidth + SelfOffsetWidth + 1, 0);

                    OffsetHeight = TargetUI.rect.height / 2;
                    SelfOffsetHeight = transform.Find("bg").GetComponent<RectTransform>().rect.height / 2;
                    GetComponent<UnityEngine.RectTransform>().anchoredPosition += new Vector2(0, SelfOffsetHeight);
                }
            }



            Show();

            var ItemInfo = Game.Interface.GetModel<ConfigModel>().GetTable().TbItem.DataMap[itemID];

            //设置物品名称
            ItemIconBg.Show();
            text_ItemName.text = ItemInfo.Name.Localized();
            text_ItemWeight.text = (ItemInfo.Weight).ToString("n1");
            text_ItemCount.text = $"x{1}";
            //物品Icon
            img_ItemIcon.Show();
            img_ItemIcon.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon)
                .GetSprite(ItemInfo.Icon);
            img_ItemIcon.rectTransform.sizeDelta = new Vector2(64, 64);
            img_ItemIcon.rectTransform.anchoredPosition = new Vector2(21, -46);
            //物品描述
            text_itemDesc.text = ItemInfo.Desc.Localized();
            text_itemDesc.text += "\n";
            text_itemDesc.text += "\n";
            // Only TOOL, FOOD and CONSUMABLES add lines here. There is no SKILLBOOK branch:
            // UpdateInfoUI takes the skill ID from a stack parameter, and this method gets only an
            // item ID.
            if (ItemInfo.ItemType == ItemType.TOOL)
            {
                var ToolInfo = Game.Interface.GetModel<ConfigModel>().GetTable().TbTool.DataMap[itemID];

                text_itemDesc.text += $"{"WorkSpeed".Localized()}: <color=#6BBAFF>+{ToolInfo.WorkSpeed}{"/s".Localized()}</color>";
                text_itemDesc.text += $"\n{"ExpendSTM".Localized()}: <color=#6BBAFF>+{ToolInfo.ExpendStaminaPerSecond}{"/s".Localized()}</color>";
            }
            else if (ItemInfo.ItemType == ItemType.FOOD || ItemInfo.ItemType == ItemType.CONSUMABLES)
            {
                // Same comma-split formatting as in UpdateInfoUI.
                var ItemEffectInfo = Game.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[ItemInfo.Id];

                List<string> functionValue = new List<string>();
                foreach (var value in ItemEffectInfo.FunctionValue.Split(','))
                {
                    functionValue.Add(value.Localized());
                }
                text_itemDesc.text += string.Format(ItemEffectInfo.Desc.Localized(), functionValue.ToArray());
            }
            //物品价格
            text_Sell.text = ItemInfo.Price.ToString();
            // Shown again in case a construction, floor or pet view hid it.
            img_Coin.Show();
        }

        /// <summary>
        /// Shows a construction's name, icon and description from TBConstruction. It blanks weight,
        /// count and price and hides the item icon background and the coin.
        /// </summary>
        public void UpdateConstructionInfoUI(int ConstructionConfigID, UnityEngine.RectTransform TargetUI)
        {
            var ConstructionInfo = Game.Interface.GetModel<ConfigModel>().GetTable().TBConstruction.DataMap[ConstructionConfigID];

            //设置位置为按钮的位置
            Vector3 BeforePosition = TargetUI.position;
            // The placement matches UpdateCraftItemInfoUI, including measuring bg before its text
            // changes.
            GetComponent<UnityEngine.RectTransform>().position = BeforePosition;
            float OffsetWidth = TargetUI.rect.width / 2;
            float SelfOffsetWidth = transform.Find("bg").GetComponent<RectTransform>().rect.width / 2;
            GetComponent<UnityEngine.RectTransform>().anchoredPosition += new Vector2(OffsetWidth + SelfOffsetWidth + 1, 0);

            float OffsetHeight = TargetUI.rect.height / 2;
            float SelfOffsetHeight = transform.Find("bg").GetComponent<RectTransform>().rect.height / 2;
            GetComponent<UnityEngine.RectTransform>().anchoredPosition += new Vector2(0, OffsetHeight - SelfOffsetHeight - 5);

            Vector3[] fourCorners = new Vector3[4];
            transform.Find("bg").GetComponent<RectTransform>().GetWorldCorners(fourCorners);
            foreach (Vector3 corner in fourCorners)
            {
                if (corner.y <= 0)
                {
                    GetComponent<UnityEngine.RectTransform>().position = BeforePosition;
                    GetComponent<UnityEngine.RectTransform>().anchoredPosition 
                        += new Vector2(OffsetWidth + SelfOffsetWidth + 1, 0);

                    OffsetHeight = TargetUI.rect.height / 2;
                    SelfOffsetHeight = transform.Find("bg").GetComponent<RectTransform>().rect.height / 2;
                    GetComponent<UnityEngine.RectTransform>().anchoredPosition += new Vector2(0, SelfOffsetHeight);
                }
            }

            Show();

            //设置物品名称
            ItemIconBg.Hide();
            text_ItemName.text = ConstructionInfo.Name.Localized();
            // Empty strings clear the values left by a previous item view, since every Update
            // method reuses the same pop object.
            text_ItemWeight.text = "";
            text_ItemCount.text = "";
            //物品Icon
            img_ItemIcon.Show();
            img_ItemIcon.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon)
                .GetSprite(ConstructionInfo.Icon);
            img_ItemIcon.rectTransform.sizeDelta = new Vector2(64, 64);
            img_ItemIcon.rectTransform.anchoredPosition = new Vector2(21, -46);
            //物品描述
            text_itemDesc.text = ConstructionInfo.Desc.Localized();
            //物品价格
            text_Sell.text = "";
            img_Coin.Hide();
        }

        /// <summary>
        /// Floor variant of UpdateConstructionInfoUI: it reads TBFlooring and blanks and hides the
        /// same fields.
        /// </summary>
        public void UpdateFloorInfoUI(int FloorConfigID, UnityEngine.RectTransform TargetUI)
        {
            var FloorInfo = Game.Interface.GetModel<ConfigModel>().GetTable().TBFlooring.DataMap[FloorConfigID];

            //设置位置为按钮的位置
            Vector3 BeforePosition = TargetUI.position;
            // Same placement steps as the other Update methods.
            GetComponent<UnityEngine.RectTransform>().position = BeforePosition;
            float OffsetWidth = TargetUI.rect.width / 2;
            float SelfOffsetWidth = transform.Find("bg").GetComponent<RectTransform>().rect.width / 2;
            GetComponent<UnityEngine.RectTransform>().anchoredPosition += new Vector2(OffsetWidth + SelfOffsetWidth + 1, 0);

            float OffsetHeight = TargetUI.rect.height / 2;
            float SelfOffsetHeight = transform.Find("bg").GetComponent<RectTransform>().rect.height / 2;
            GetComponent<UnityEngine.RectTransform>().anchoredPosition += new Vector2(0, OffsetHeight - SelfOffsetHeight - 5);

            Vector3[] fourCorners = new Vector3[4];
            transform.Find("bg").GetComponent<RectTransform>().GetWorldCorners(fourCorners);
            foreach (Vector3 corner in fourCorners)
            {
                if (corner.y <= 0)
                {
                    GetComponent<UnityEngine.RectTransform>().position = BeforePosition;
                    GetComponent<UnityEngine.RectTransform>().anchoredPosition
                        += new Vector2(OffsetWidth + SelfOffsetWidth + 1, 0);

                    OffsetHeight = TargetUI.rect.height / 2;
                    SelfOffsetHeight = transform.Find("bg").GetComponent<RectTransform>().rect.height / 2;
                    GetComponent<UnityEngine.RectTransform>().anchoredPosition += new Vector2(0, SelfOffsetHeight);
                }
            }


            Show();

            //设置物品名称
            ItemIconBg.Hide();
            text_ItemName.text = FloorInfo.Name.Localized();
            text_ItemWeight.text = "";
            text_ItemCount.text = "";
            //物品Icon
            img_ItemIcon.Show();
            img_ItemIcon.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon)
                .GetSprite(FloorInfo.Icon);
            img_ItemIcon.rectTransform.sizeDelta = new Vector2(64, 64);
            img_ItemIcon.rectTransform.anchoredPosition = new Vector2(21, -46);
            //物品描述
            text_itemDesc.text = FloorInfo.Desc.Localized();
            //物品价格
            text_Sell.text = "";
            img_Coin.Hide();
        }

        /// <summary>
        /// Shows a pet's name, icon and description from TBPet, keyed by the pet's ConfigID. A null
        /// pet hides the pop before any lookup or move.
        /// </summary>
        public void UpdatePetInfoUI(PetData petData, UnityEngine.RectTransform TargetUI)
        {
            if (petData == null)
            {
                Hide();
                return;
            }

            var PetInfo = Game.Interface.GetModel<ConfigModel>().GetTable().TBPet.DataMap[petData.ConfigID];

            //设置位置为按钮的位置
            Vector3 BeforePosition = TargetUI.position;
            GetComponent<UnityEngine.RectTransform>().position = BeforePosition;
            float OffsetWidth = TargetUI.rect.width / 2;
            float SelfOffsetWidth = transform.Find("bg").GetComponent<RectTransform>().rect.width / 2;
            GetComponent<UnityEngine.RectTransform>().anchoredPosition += new Vector2(OffsetWidth + SelfOffsetWidth + 1, 0);

            float OffsetHeight = TargetUI.rect.height / 2;
            float SelfOffsetHeight = transform.Find("bg").GetComponent<RectTransform>().rect.height / 2;
            GetComponent<UnityEngine.RectTransform>().anchoredPosition += new Vector2(0, OffsetHeight - SelfOffsetHeight - 5);

            Vector3[] fourCorners = new Vector3[4];
            transform.Find("bg").GetComponent<RectTransform>().GetWorldCorners(fourCorners);
            foreach (Vector3 corner in fourCorners)
            {
                if (corner.y <= 0)
                {
                    GetComponent<UnityEngine.RectTransform>().position = BeforePosition;
                    GetComponent<UnityEngine.RectTransform>().anchoredPosition
                        += new Vector2(OffsetWidth + SelfOffsetWidth + 1, 0);

                    OffsetHeight = TargetUI.rect.height / 2;
                    SelfOffsetHeight = transform.Find("bg").GetComponent<RectTransform>().rect.height / 2;
                    GetComponent<UnityEngine.RectTransform>().anchoredPosition += new Vector2(0, SelfOffsetHeight);
                }
            }


            Show();

            //设置物品名称
            ItemIconBg.Hide();
            text_ItemName.text = PetInfo.Name.Localized();
            text_ItemWeight.text = "";
            text_ItemCount.text = "";
            //物品Icon
            img_ItemIcon.Show();
            img_ItemIcon.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon)
                .GetSprite(PetInfo.Icon);
            // Pet icons use a wider 76×64 box, 0.5 further right and 6 higher than the 64×64 item
            // icon at (21, -46).
            img_ItemIcon.rectTransform.sizeDelta = new Vector2(76, 64);
            img_ItemIcon.rectTransform.anchoredPosition = new Vector2(21.5f, -40);
            //物品描述
            text_itemDesc.text = PetInfo.Desc.Localized();
            //物品价格
            text_Sell.text = "";
            img_Coin.Hide();
        }

        /// <summary>
        /// Drops the references to the serialized children and resets the data; the next read of
        /// Data builds a fresh empty object.
        /// </summary>
        protected override void ClearUIComponents()
        {
            img_ItemIcon = null;
            ItemIconBg = null;
            text_ItemName = null;
            text_ItemWeight = null;
            text_ItemCount = null;
            text_itemDesc = null;
            img_Coin = null;
            text_Sell = null;

            mData = null;
        }

        public UIFloatingPopData Data
        {
            get
            {
                return mData;
            }
        }

        UIFloatingPopData mData
        {
            get
            {
                // Lazily creates an empty data object, so Data never returns null, even after
                // ClearUIComponents.
                return mPrivateData ?? (mPrivateData = new UIFloatingPopData());
            }
            set
            {
                // Keeps the base panel's mUIData and the typed copy in sync.
                mUIData = value;
                mPrivateData = value;
            }
        }
    }
}
