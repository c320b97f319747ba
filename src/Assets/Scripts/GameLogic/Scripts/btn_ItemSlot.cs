/*
 * Shows and handles one inventory slot, given by ContainerID and SlotNumber, with icon, count,
 * weight and durability. Refresh re-reads the slot from InventorySystem whenever a
 * ContainerChangeEvent arrives for this container. Clicks and drags move items between this slot
 * and the pointer's held item, which lives in the ContainerDataID_Pointer container, slot 0,
 * through Pointer and InventorySystem. mData caches the slot's item: Refresh sets it, and Select
 * and Drag also set it directly.
 */
using cfg.item;
using QFramework;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
    public class btn_ItemSlot : ViewController
    {
        public string ContainerID;
        public int SlotNumber;
        public System.Action<InventoryItemData> OnClick;
        public bool mIsShowWeight;
        /// <summary>
        /// When true, Refresh shows the shortcut number label.
        /// </summary>
        public bool mIsShowNumber;
        /// <summary>
        /// When true, dragging is ignored and Shift is treated as not held.
        /// </summary>
        public bool mUnDrag;

        /// <summary>
        /// The item cached for this slot, or null when empty.
        /// </summary>
        InventoryItemData mData;

        public Text text_Number;
        public Image img_Selected;
        public Image img_Icon;
        public Image img_Weight;
        public Text text_Count;
        public Text text_CountDown;

        void Start()
        {
            // Any change to this container refreshes every slot in it, not only the slot that
            // changed.
            TypeEventSystem.Global.Register<ContainerChangeEvent>(e =>
            {
                if (e.ContainerID == ContainerID)
                {
                    Refresh();
                }
            }).UnRegisterWhenGameObjectDestroyed(gameObject);

            //启动拖拽开启拖拽
            var entry0 = new EventTrigger.Entry();
            entry0.eventID = EventTriggerType.Drag;
            entry0.callback.AddListener((data) =>
            {
                Drag();
            });
            GetComponent<EventTrigger>().triggers.Add(entry0);

            //对应的信息悬浮框
            var entry1 = new EventTrigger.Entry();
            entry1.eventID = EventTriggerType.PointerEnter;
            entry1.callback.AddListener((data) =>
            {
                Pointer.Instance.FloatingPop.UpdateInfoUI(ContainerID, SlotNumber, gameObject.GetComponent<RectTransform>());
            });
            GetComponent<EventTrigger>().triggers.Add(entry1);

            //鼠标离开控件删除信息弹出框
            var entry2 = new EventTrigger.Entry();
            entry2.eventID = EventTriggerType.PointerExit;
            entry2.callback.AddListener((data) =>
            {
                Pointer.Instance.HideAllPop();
            });
            GetComponent<EventTrigger>().triggers.Add(entry2);

            GetComponent<Button>().onClick.AddListener(() => Select());
        }

        void Update()
        {
            // Every 30th frame the durability percentage is redrawn; for example 45 of 60 shows
            // "75%".
            if (mData != null && mData.CurDurability > 0 && Time.frameCount % 30 == 0)
            {
                text_CountDown.text = $"{Mathf.RoundToInt(mData.CurDurability / mData.MaxDurability * 100)}%";
            }
        }

        public void Select()
        {
            bool isControl = Keyboard.current.shiftKey.ReadValue() == 1;
            if (mUnDrag)
            {
                isControl = false;
            }

            //如果移动物不为空，如果当前格子有物品，和格子里的物品数据进行Model层交换 或者堆叠
            //如果移动物不为空，如果当前格子没有物品，和格子里的物品数据进行Model层交换
            //如果移动物为空，如果当前格子没有物品，啥也不发生

            this.GetSystem<InventorySystem>().GetInventory(ConfigModel.ContainerDataID_Pointer, 0, out var pointData);

            // With an item held and this slot empty, it places the item; if the slot has a
            // matching stackable item, it stacks; otherwise it swaps. With nothing held, Shift on
            // a filled slot opens the split popup.
            if (pointData != null)
            {
                if (mData == null)
                {
                    if (isControl) //如果按住了shift，只放入一个
                    {
                        // Shift on an empty slot splits one item off the held stack into mData,
                        // transfers it here, and returns without invoking OnClick.
                        this.GetSystem<InventorySystem>().SplitItemCount(pointData, 1, out mData);
                        this.GetSystem<InventorySystem>().TransferInventory(ContainerID, SlotNumber, 0, 0, mData);
                        return;
                    }
                    // Without Shift the whole held item goes into the slot and mData points at it;
                    // OnClick is skipped here as well.
                    Pointer.Instance.ReleaseItem(ContainerID, SlotNumber);
                    mData = pointData;
                    return;
                }

                // Stacking moves the smaller of the free space and the moved amount. With a max of
                // 20, 15 in the slot and 10 held, 5 move and 5 stay held; with Shift only 1 moves.
                if (mData.ItemID == pointData.ItemID && mData.GetInfoData().StackAllowed) //移动物不为空，该格子有物品，并且这个物品可以堆叠
                {
                    //计算容器1数量
                    int restStackCount = mData.GetInfoData().MaxStackCount - mData.Count;

                    //计算移动物数量
                    int stackItemCount = isControl ? 1 : pointData.Count;

                    //计算交换数量
                    int finalStackCount = Mathf.Min(restStackCount, stackItemCount);

                    //执行交换
                    this.GetSystem<InventorySystem>().ChangeItemCount(pointData, -finalStackCount);
                    this.GetSystem<InventorySystem>().ChangeItemCount(mData, finalStackCount);
                }
                else
                {
                    //正常交换容器位置
                    InventoryItemData slotData = mData;
                    // Swap: the old slot item is kept, the held item is released into the slot,
                    // mData is re-read, and then the old item is held.
                    Pointer.Instance.ReleaseItem(ContainerID, SlotNumber);
                    this.GetSystem<InventorySystem>().GetInventory(ContainerID, SlotNumber, out mData);
                    Pointer.Instance.HoldItem(slotData);
                }
            }
            else
            {
                //移动物为空
                if (mData != null && isControl) //如果按住了shift
                {
                    //非空物品的格子弹出数量选择框
                    UIKit.OpenPanel<UIItemSplitPop>(UILevel.PopUI, new UIItemSplitPopData()
                    {
                        ContainerID = mData.ContainerID,
                        Counterfoil = mData.Counterfoil,
                        TargetUI = GetComponent<RectTransform>()
                    });
                }
            }
            // Reached after a stack or swap, or with nothing held; mData may be null.
            OnClick?.Invoke(mData);
        }

        /// <summary>
        /// An item is picked up only when dragging is enabled, nothing is held and the slot has an
        /// item.
        /// </summary>
        public void Drag()
        {
            if (mUnDrag)
            {
                return;
            }
            //有持拿物时不让拿
            this.GetSystem<InventorySystem>().GetInventory(ConfigModel.ContainerDataID_Pointer, 0, out var pointData);
            if (pointData != null)
            {
                return;
            }

            if (mData == null)
            {
                return;
            }
            Pointer.Instance.HoldItem(mData);
            mData = null;
        }

        public void Refresh()
        {
            // The display is cleared first, so an empty slot ends up blank. The number label is
            // shown here but never hidden.
            img_Icon.enabled = false;
            text_Count.text = "";
            text_CountDown.text = "";
            img_Weight.Hide();
            if (mIsShowNumber)
            {
                text_Number.Show();
            }

            this.GetSystem<InventorySystem>().GetInventory(ContainerID, SlotNumber, out mData);

            if (mData == null)
            {
                return;
            }

            img_Icon.enabled = true;
            if (mIsShowWeight)
            {
                img_Weight.Show();
            }
            // Durability text appears only for items with durability above zero.
            if (mData.CurDurability > 0)
            {
                text_CountDown.Show();
                text_CountDown.text = $"{Mathf.RoundToInt(mData.CurDurability / mData.MaxDurability * 100)}%";
            }

            var data = mData.GetInfoData();
            string icon = data.Icon;

            //将Model中的数据信息设置到UI中显示
            float weight = data.Weight * mData.Count;
            // Weight is per-item weight times count: 0.5 × 3 shows "1.5" through the "n1" format.
            img_Icon.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(icon);
            text_Count.text = mData.Count.ToString();
            SetWeight(weight.ToString("n1"));
        }

        /// <summary>
        /// Sets the shortcut key label shown when mIsShowNumber is set.
        /// </summary>
        public void SetShortcutKetText(string str)
        {
            text_Number.text = str;
        }

        public void SwitchSelect(bool on)
        {
            img_Selected.enabled = on;
        }

        public void SetIconSprite(string spriteName)
        {
            img_Icon.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(spriteName);
        }

        public void SetItemCount(int count)
        {
            text_Count.text = count.ToString();
        }

        public void SetWeight(string str)
        {
            img_Weight.GetComponentInChildren<Text>().text = str;
        }
    }
}
