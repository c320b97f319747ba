/*
 * Connects global game events and the UseItem input action to the player's animation, state and
 * interaction components, so that holding, unloading or using an item changes what the player can
 * do. Start caches the four components from Player.Instance and registers handlers that are
 * removed when this GameObject is destroyed. HandHoldItemEventHandle first resets the tool-driven
 * stats and the plot selector, disables UseItem and clears the stored use callback. It then
 * records the new item and sends it to one per-type handler by item type. A handler either builds
 * plot-selector work options (tools, decorations) or re-enables UseItem and sets
 * mOnUseItemPerformed, which UseItemEventHandle invokes on each press.
 */
using cfg.item;
using cfg.tool;
using QFramework;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using static cfg.item.ItemType;

namespace Torvibex
{
    public class PlayerEventHandler : MonoBehaviour
    {
        /// <summary>
        /// Cached in Start from the Player singleton; every handler below uses these references, so
        /// Player.Instance and its components must exist before this Start runs.
        /// </summary>
        PlayerAnimation mPlayerAnimation;
        PlayerState mPlayerState;
        PlayerInteract mPlayerInteract;
        PlayerInputHandler mPlayerInputHandler;

        /// <summary>
        /// Action run when UseItem is performed; set by the per-type handlers and set to null
        /// whenever the held item is replaced or unloaded.
        /// </summary>
        Action mOnUseItemPerformed;

        private void Start()
        {
            mPlayerAnimation = Player.Instance.PlayerAnimation;
            mPlayerState = Player.Instance.PlayerState;
            mPlayerInteract = Player.Instance.PlayerInteract;
            mPlayerInputHandler = Player.Instance.PlayerInputHandler;

            TypeEventSystem.Global.Register<HandHoldItemEvent>(e =>
            {
                HandHoldItemEventHandle(e.Data);
            }).UnRegisterWhenGameObjectDestroyed(gameObject);

            TypeEventSystem.Global.Register<UnLoadItemEvent>(e =>
            {
                UnLoadItemEventHandle();
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
            // Unloads only when the unregistered inventory item is the very one in hand; other
            // items leave the hand untouched.
            TypeEventSystem.Global.Register<UnRegisterInventoryEvent>(e =>
            {
                if (mPlayerState.HandheldItem != null && e.Data == mPlayerState.HandheldItem)
                {
                    UnLoadItemEventHandle();
                }
            }).UnRegisterWhenGameObjectDestroyed(gameObject);

            TypeEventSystem.Global.Register<ContainerChangeEvent>(e =>
            {
                // Weight is recomputed only for changes to the bag, shortcut bar and pointer
                // containers; other container IDs are ignored.
                if (e.ContainerID == ConfigModel.ContainerDataID_Bag || e.ContainerID == ConfigModel.ContainerDataID_ShortcutBar || e.ContainerID == ConfigModel.ContainerDataID_Pointer)
                {
                    mPlayerState.UpdatePlayerWeightState();
                }
            }).UnRegisterWhenGameObjectDestroyed(gameObject);

            TypeEventSystem.Global.Register<TimeSwitchChangeEvent>(e =>
            {
                mPlayerState.SetAutoRecoverSTM(e.On);
            }).UnRegisterWhenGameObjectDestroyed(gameObject);

            // Looks up the dialogue ID in the dialogue-end table and does nothing when it is
            // absent.
            TypeEventSystem.Global.Register<UIDialoguePanelEvent_EndDialogue>(eventData =>
            {
                var mConfigModel = Architecture<Game>.Interface.GetModel<ConfigModel>();
                if (mConfigModel.GetTable().TBDialogueEnd.DataMap.ContainsKey(eventData.DialogueID))
                {
                    // Type is a comma-separated string and only its first segment is checked, so a
                    // value such as "Player,X" makes the player speak the localized TalkStr.
                    var sl = mConfigModel.GetTable().TBDialogueEnd.DataMap[eventData.DialogueID].Type.Split(',');
                    if (sl[0] == "Player")
                    {
                        mPlayerAnimation.Talk(mConfigModel.GetTable().TBDialogueEnd.DataMap[eventData.DialogueID].TalkStr.Localized(), true);
                    }
                }
            }).UnRegisterWhenGameObjectDestroyed(gameObject);

            TypeEventSystem.Global.Register<UpdateInteractTypeEvent>(e =>
            {
                mPlayerInteract.UpDateInteractTrigger();
            }).UnRegisterWhenGameObjectDestroyed(gameObject);

            // Requires PlayerInputHandler.Start to have already created Controls; this handler
            // calls the stored callback on every UseItem press.
            mPlayerInputHandler.Controls.GamePlay.UseItem.performed += UseItemEventHandle;
        }

        public void UseItemEventHandle(InputAction.CallbackContext context)
        {
            // With nothing in hand, presses are ignored even if a callback is still set; the
            // null-conditional also covers items that set no callback.
            if (mPlayerState.HandheldItem != null)
            {
                mOnUseItemPerformed?.Invoke();
            }
        }

        /// <summary>
        /// Called with null to empty the hand; with an item, it replaces whatever was held.
        /// </summary>
        public void HandHoldItemEventHandle(InventoryItemData inventoryItemData)
        {
            var tipsView = UIKit.GetPanel<UITipsPop>();
            tipsView?.ClearAllInteractTips();

            //切换手持物品时初始化:;
            if (mPlayerState.HandheldItem != null)
            {
                // Puts work speed, stamina cost and durability cost back to 1 so the previous
                // tool's values do not carry over to the new item.
                mPlayerState.SetWorkSpeedByTool(1f);
                mPlayerState.SetExpendStaminaPerSecond(1);
                mPlayerState.SetExpenddurabilityPerSecond(1);
                mPlayerState.SetHandHoldItem(null);
                mPlayerAnimation.ShowTool(false);

                if (mPlayerInteract.PlotSelector != null)
                {
                    mPlayerInteract.RemovePlotSelector();
                }

                // UseItem stays disabled unless the new item's handler enables it again; tools and
                // unhandled item types leave it off.
                mPlayerInputHandler.Controls.GamePlay.UseItem.Disable();
                mOnUseItemPerformed = null;
            }

            //清空手持工具时进行的操作
            if (inventoryItemData == null)
            {
                // Hand has been emptied above; nothing more to set up for a null item.
                return;
            }

            // The held item is stored before dispatch because the handlers and their callbacks
            // read it back from mPlayerState.
            mPlayerState.SetHandHoldItem(inventoryItemData);
            switch (inventoryItemData.GetInfoData().ItemType)
            {
                case TOOL:
                    {
                        HandHoldTool(inventoryItemData);
                        break;
                    }
                case DECORATION:
                    {
                        HandHoldDecoration(inventoryItemData);
                        break;
                    }
                case CONSUMABLES:
                    {
                        HandHoldConsumables(inventoryItemData);
                        break;
                    }
                case FOOD:
                    {
                        HandHoldFool(inventoryItemData);
                        break;
                    }
                case RECIPE:
                    {
                        HandHoldRecipe(inventoryItemData);
                        break;
                    }
                case SKILLBOOK:
                    {
                        HandHoldSkillBook(inventoryItemData);
                        break;
                    }
                // Any other item type is held with no tips, no work options and UseItem disabled.
                default:
                    break;
            }
        }

        /// <summary>
        /// Performs the same reset as the first half of HandHoldItemEventHandle without equipping
        /// anything new.
        /// </summary>
        public void UnLoadItemEventHandle()
        {
            var tipsView = UIKit.GetPanel<UITipsPop>();
            tipsView?.ClearAllInteractTips();

            mPlayerState.SetWorkSpeedByTool(1f);
            mPlayerState.SetExpendStaminaPerSecond(1);
            mPlayerState.SetExpenddurabilityPerSecond(1);
            mPlayerState.SetHandHoldItem(null);
            mPlayerAnimation.ShowTool(false);

            if (mPlayerInteract.PlotSelector != null)
            {
                mPlayerInteract.RemovePlotSelector();
            }

            mPlayerInputHandler.Controls.GamePlay.UseItem.Disable();
            mOnUseItemPerformed = null;
        }

        /// <summary>
        /// Shows the tool sprite, applies the tool's speed and cost values, and only for hoes
        /// builds a plot selector with a tilling option.
        /// </summary>
        void HandHoldTool(InventoryItemData inventoryItemData)
        {
            //显示工具Sprite
            var tblItem = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable();
            var toolConfig = tblItem.TbTool;
            // Item row is found by a linear search over the item list, while the tool row comes
            // from the keyed DataMap.
            var itemConfig = tblItem.TbItem.DataList.Find(d => d.Id == inventoryItemData.ItemID);
            mPlayerAnimation.ShowTool(true);
            mPlayerAnimation.SetToolSprite(itemConfig.Icon);

            //计算工作速度
            var toolData = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TbTool.DataMap[inventoryItemData.ItemID];
            mPlayerState.SetWorkSpeedByTool(toolData.WorkSpeed);
            mPlayerState.SetExpendStaminaPerSecond(toolData.ExpendStaminaPerSecond);
            mPlayerState.SetExpenddurabilityPerSecond(toolData.ExpendDurabilityPerSecond);

            //读取对应工具的操作
            if (toolConfig.DataMap[inventoryItemData.ItemID].Type == ToolType.Hoe)
            {
                // A single Work option: the "Work_Hoe" animation plays for 4.5 seconds before the
                // callback runs on the selector's GameObject.
                List<InteractionOptionBuildConfig> interactionOptionBuildConfigs = new List<InteractionOptionBuildConfig>();
                interactionOptionBuildConfigs.Add(new InteractionOptionBuildConfig
                {
                    InteractionOptions = InteractionOptions.Work,
                    Icon = ConfigModel.InteractTipsIcon_Interact,
                    AnimationName = "Work_Hoe",
                    TipStr = "锄地".Localized(),
                    NeedTime = 4.5f,
                    CallBack = p =>
                    {
                        var plotSelector = p.GetComponent<PlotSelector>();
                        // Two quest states gate tilling: the first quest must exist with Status at
                        // least 2, or tilling is refused everywhere.
                        var dailyQuestModel_1 = Architecture<Game>.Interface.SendQuery<QuestData>(new Query_QuestData { QuestID = "10038" });
                        var dailyQuestModel_2 = Architecture<Game>.Interface.SendQuery<QuestData>(new Query_QuestData { QuestID = "10046" });
                        if (dailyQuestModel_1 == null || dailyQuestModel_1.Status < 2)
                        {
                            Player.Instance.PlayerAnimation.Talk("我还是暂时不要在其地方开垦吧。。。".Localized());
                            return;
                        }

                        // Until the second quest reaches Status 4, only tiles with x from 11 to 13
                        // and y from -2 to 0 may be tilled; for example (12,-1) passes and (14,0)
                        // is refused.
                        if (dailyQuestModel_2 == null || dailyQuestModel_2.Status != 4)
                        {
                            if (plotSelector.CurIndicatorPosition.x < 11 || plotSelector.CurIndicatorPosition.x > 13
                               || plotSelector.CurIndicatorPosition.y < -2 || plotSelector.CurIndicatorPosition.y > 0)
                            {
                                Player.Instance.PlayerAnimation.Talk("我还是暂时不要在其地方开垦吧。。。".Localized());
                                return;
                            }
                        }


                        // Occupied or otherwise blocked areas are rejected before any stamina or
                        // durability is spent.
                        if (!plotSelector.CheckOccupiedArea())
                        {
                            Player.Instance.PlayerAnimation.Talk("这里不能开垦!".Localized());
                            return;
                        }

                        // Stamina changes by the negated per-second cost, so with a cost of 2 the
                        // command receives -2.
                        Architecture<Game>.Interface.SendCommand(new Command_SetPlayerCurSTM()
                        {
                            Value = -mPlayerState.GetExpendStaminaPerSecond()
                        });
                        // Durability drops by the per-second cost once per completed work action;
                        // at 0 or below, one unit of the held tool is removed from the inventory.
                        mPlayerState.HandheldItem.CurDurability -= mPlayerState.GetExpenddurabilityPerSecond();
                        if (mPlayerState.HandheldItem != null && mPlayerState.HandheldItem.GetInfoData().ItemType == ItemType.TOOL && mPlayerState.HandheldItem.CurDurability <= 0)
                        {
                            mPlayerAnimation.Talk("The tool is no longer usable".Localized(), true);
                            var playerHandheldItem = mPlayerState.HandheldItem;
                            Architecture<Game>.Interface.GetSystem<InventorySystem>().ChangeItemCount(playerHandheldItem, -1);
                        }

                        // Tiling runs even on the action that wears the tool out.
                        Architecture<Game>.Interface.SendCommand(new Command_TilemapSetPavage
                        {
                            ConfigID = 10001,
                            Position = plotSelector.CurIndicatorPosition
                        });


                    }
                });
                // Tools use a 1x1 selector with (1,1) as its second vector; decorations pass
                // (0.5,0.5) instead.
                mPlayerInteract.CreatePlotSelector(new Vector2(1f, 1f), new Vector2(1f, 1f), interactionOptionBuildConfigs);
            }

            //避免触发OnTriggerEnter2D
            mPlayerInteract.InteractFocus.GetComponent<BoxCollider2D>().enabled = false;
            // The collider is switched back on one frame later; StartGlobal runs the delay without
            // tying it to this component.
            ActionKit.DelayFrame(1, () => { mPlayerInteract.InteractFocus.GetComponent<BoxCollider2D>().enabled = true; }).StartGlobal();
        }

        /// <summary>
        /// Handled only when the item has a decoration row; otherwise nothing is built and UseItem
        /// stays disabled.
        /// </summary>
        void HandHoldDecoration(InventoryItemData inventoryItemData)
        {

            var decorationTable = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TbItemDecoration;
            if (decorationTable.DataMap.ContainsKey(inventoryItemData.ItemID))
            {
                List<SizeConfig> decorationConfigs = decorationTable.DataMap[inventoryItemData.ItemID].SizeConfigs;
                List<InteractionOptionBuildConfig> configs = new List<InteractionOptionBuildConfig>();


                // Resets the temporary variant flag to 0 each time a decoration is taken in hand,
                // matching the variant-0 selector built below.
                Architecture<Game>.Interface.SendCommand(new Command_SetGameStateFlag<int>
                {
                    Flag = ConfigModel.Flag_Temp_VariantIndex,
                    Key = ConfigModel.Flag_Temp_VariantIndex,
                    DefaultValue = 0
                });
                //添加建造选项
                configs.Add(new InteractionOptionBuildConfig
                {
                    InteractionOptions = InteractionOptions.Work,
                    Icon = ConfigModel.InteractTipsIcon_Interact,
                    AnimationName = "Work",
                    TipStr = "放置".Localized(),
                    NeedTime = 2f,
                    CallBack = p =>
                    {
                        var plotSelector = p.GetComponent<PlotSelector>();

                        //进行建造
                        if (!plotSelector.CheckOccupiedArea())
                        {
                            return;
                        }

                        // Placement reads the flag at callback time, so it uses whichever variant
                        // the switch option last selected.
                        int variantIndex = Architecture<Game>.Interface.SendQuery(new Query_GetGameStateFlag<int>
                        {
                            Key = ConfigModel.Flag_Temp_VariantIndex
                        });
                        Architecture<Game>.Interface.SendCommand(new Command_SetDecoration
                        {
                            ItemData = inventoryItemData,
                            Position = plotSelector.CurIndicatorPosition,
                            VariantIndex = variantIndex
                        });
                    }
                });

                // The switch option exists only when there are at least two size configs.
                if (decorationConfigs.Count > 1)
                {
                    //添加切换形态选项
                    configs.Add(new InteractionOptionBuildConfig
                    {
                        InteractionOptions = InteractionOptions.Details,
                        Icon = ConfigModel.InteractTipsIcon_Details,
                        AnimationName = "",
                        TipStr = "切换形态".Localized(),
                        NeedTime = 0,
                        CallBack = p =>
                        {
                            int variantIndex = Architecture<Game>.Interface.SendQuery(new Query_GetGameStateFlag<int>
                            {
                                Key = ConfigModel.Flag_Temp_VariantIndex
                            });
                            // Cycles through the variants and wraps: with 3 size configs, index 2
                            // becomes 3 and is reset to 0.
                            variantIndex++;
                            if (variantIndex >= decorationConfigs.Count)
                            {
                                variantIndex = 0;
                            }
                            Architecture<Game>.Interface.SendCommand(new Command_SetGameStateFlag<int>
                            {
                                Flag = ConfigModel.Flag_Temp_VariantIndex,
                                Key = ConfigModel.Flag_Temp_VariantIndex,
                                DefaultValue = variantIndex
                            });

                            //刷新建造配置
                            mPlayerInteract.RemovePlotSelector();
                            // Rebuilds the selector at the new variant's size, reusing the same
                            // option list, so both the place and switch options remain available.
                            mPlayerInteract.CreatePlotSelector(new Vector2(decorationConfigs[variantIndex].Width, decorationConfigs[variantIndex].Height), new Vector2(0.5f, 0.5f), configs);
                            // Loads the variant's prefab as a preview under the selector's scope
                            // renderer, tinted white at half alpha with all child colliders
                            // disabled.
                            ResLoader.Allocate()
                                .LoadSync<GameObject>(decorationConfigs[variantIndex].PerfabName)
                                .InstantiateWithParent(mPlayerInteract.PlotSelector.sr_Scope.transform).Self(s =>
                                {
                                    var c = Color.white;
                                    c.a = 0.5f;

                                    var bs = s.GetComponentsInChildren<SpriteRenderer>();
                                    foreach (var b in bs)
                                    {
                                        b.color = c;
                                    }

                                    var cs = s.GetComponentsInChildren<Collider2D>();
                                    foreach (var col in cs)
                                    {
                                        col.enabled = false;
                                    }

                                });
                        }
                    });
                }

                //刷新建造配置
                mPlayerInteract.CreatePlotSelector(new Vector2(decorationConfigs[0].Width, decorationConfigs[0].Height), new Vector2(0.5f, 0.5f), configs);
                // Initial preview always shows variant 0, consistent with the flag reset above.
                ResLoader.Allocate()
                    .LoadSync<GameObject>(decorationConfigs[0].PerfabName)
                    .InstantiateWithParent(mPlayerInteract.PlotSelector.sr_Scope.transform).Self(s =>
                    {
                        var c = Color.white;
                        c.a = 0.5f;

                        var bs = s.GetComponentsInChildren<SpriteRenderer>();
                        foreach (var b in bs)
                        {
                            b.color = c;
                        }

                        var cs = s.GetComponentsInChildren<Collider2D>();
                        foreach (var col in cs)
                        {
                            col.enabled = false;
                        }

                    });
            }
        }

        /// <summary>
        /// Enables UseItem for food; items whose effect row needs a pet choice get no callback
        /// here, while others get a use tip and a use command.
        /// </summary>
        void HandHoldFool(InventoryItemData inventoryItemData)
        {
            var itemEffectConfig = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap;
            // Reads the item ID back from PlayerState, which was set to this same item just before
            // dispatch.
            var itemID = Player.Instance.PlayerState.HandheldItem.ItemID;
            mPlayerInputHandler.Controls.GamePlay.UseItem.Enable();

            // Items without an effect row take the else branch and can be used directly.
            if (itemEffectConfig.ContainsKey(itemID) && itemEffectConfig[itemID].NeedChoosePet)
            {
                //避免触发OnTriggerEnter2D
                mPlayerInteract.InteractFocus.GetComponent<BoxCollider2D>().enabled = false;
                ActionKit.DelayFrame(1, () => { mPlayerInteract.InteractFocus.GetComponent<BoxCollider2D>().enabled = true; }).StartGlobal();
            }
            else
            {
                UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Details,
                ConfigModel.InteractTipsIcon_Details,
                "UseItem".Localized(),
                0);

                // The command returns whether the use succeeded, and the result selects the
                // success or failure tip text.
                mOnUseItemPerformed = () =>
                {
                    var success = Architecture<Game>.Interface.SendCommand<bool>(new Command_UseItem
                    {
                        Item = mPlayerState.HandheldItem
                    });

                    TypeEventSystem.Global.Send<CommonTipsEvent>(new CommonTipsEvent
                    {
                        TipsText = success ? "UseItemSuccess".Localized() : "UseItemFailed".Localized()
                    });
                };
            }
        }

        /// <summary>
        /// Only fragment and treasure-map consumables become usable; they share the same use
        /// command and differ only in their tip text.
        /// </summary>
        void HandHoldConsumables(InventoryItemData inventoryItemData)
        {
            if (inventoryItemData.GetInfoData().ItemSubType == ItemSubType.FRAGMENT)
            {
                UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Details,
                ConfigModel.InteractTipsIcon_Details,
                "组合碎片".Localized(),
                0);
                mPlayerInputHandler.Controls.GamePlay.UseItem.Enable();
                mOnUseItemPerformed = () =>
                {
                    var success = Architecture<Game>.Interface.SendCommand<bool>(new Command_UseItem
                    {
                        Item = mPlayerState.HandheldItem
                    });

                    TypeEventSystem.Global.Send<CommonTipsEvent>(new CommonTipsEvent
                    {
                        TipsText = success ? "UseItemSuccess".Localized() : "UseItemFailed".Localized()
                    });
                };

            }
            if (inventoryItemData.GetInfoData().ItemSubType == ItemSubType.TreasureMap)
            {
                UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Details,
                ConfigModel.InteractTipsIcon_Details,
                "UseItem".Localized(),
                0);
                mPlayerInputHandler.Controls.GamePlay.UseItem.Enable();
                mOnUseItemPerformed = () =>
                {
                    var success = Architecture<Game>.Interface.SendCommand<bool>(new Command_UseItem
                    {
                        Item = mPlayerState.HandheldItem
                    });

                    TypeEventSystem.Global.Send<CommonTipsEvent>(new CommonTipsEvent
                    {
                        TipsText = success ? "UseItemSuccess".Localized() : "UseItemFailed".Localized()
                    });
                };
            }
        }

        /// <summary>
        /// Pressing UseItem closes the Esc menu and opens pet selection; closing that panel reopens
        /// the Esc menu.
        /// </summary>
        void HandHoldSkillBook(InventoryItemData inventoryItemData)
        {
            if (inventoryItemData.GetInfoData().ItemType == ItemType.SKILLBOOK)
            {
                UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Details,
                ConfigModel.InteractTipsIcon_Details,
                "学习技能".Localized(),
                0);

                mPlayerInputHandler.Controls.GamePlay.UseItem.Enable();
                mOnUseItemPerformed = () =>
                {
                    UIKit.ClosePanel<UIEscMenuPanel>();
                    UIKit.OpenPanel<UISelectTeamPetPanel>(new UISelectTeamPetPanelData
                    {
                        OnClose = () =>
                        {
                            UIKit.OpenPanel<UIEscMenuPanel>();
                        },
                        OnSelect = (petData) =>
                        {
                            // Uses the container ID and counterfoil captured when the book was
                            // taken in hand, not the current mPlayerState.HandheldItem.
                            Architecture<Game>.Interface.SendCommand(new Command_UseMemoryCan
                            {
                                ContainerID = inventoryItemData.ContainerID,
                                Counterfoil = inventoryItemData.Counterfoil,
                                PetID = petData.ID
                            });
                        }
                    });
                };

            }
        }

        /// <summary>
        /// Same use path as directly usable food, with a recipe-specific tip.
        /// </summary>
        void HandHoldRecipe(InventoryItemData inventoryItemData)
        {
            if (inventoryItemData.GetInfoData().ItemType == ItemType.RECIPE)
            {
                UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Details,
                ConfigModel.InteractTipsIcon_Details,
                "学习配方".Localized(),
                0);
                mPlayerInputHandler.Controls.GamePlay.UseItem.Enable();
                mOnUseItemPerformed = () =>
                {
                    var success = Architecture<Game>.Interface.SendCommand<bool>(new Command_UseItem
                    {
                        Item = mPlayerState.HandheldItem
                    });

                    TypeEventSystem.Global.Send<CommonTipsEvent>(new CommonTipsEvent
                    {
                        TipsText = success ? "UseItemSuccess".Localized() : "UseItemFailed".Localized()
                    });
                };

            }
        }


    }

}
