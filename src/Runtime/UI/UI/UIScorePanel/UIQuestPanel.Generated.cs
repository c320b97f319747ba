/*
 * Shows the player's quest journal, with a tag-filtered list of quest cards beside the details of
 * one quest. OnInit locks the player, loads the card, objective and reward prefabs through a
 * ResLoader, and builds the list. Building the list fills the detail view from the first card, and
 * a ClickQuestCardEvent on the global TypeEventSystem refills it for the clicked quest. The
 * previous and next buttons cycle mTagIndex and rebuild the list. The Exit action or the quest
 * shortcut closes the panel and opens the Esc menu, and OnClose releases the loader, unlocks the
 * player and disposes the controls.
 */
using QFramework;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.EventSystems;
using System;
using System.Linq;
using UnityEngine.InputSystem;
using Luban;
using cfg.quest;
using cfg.item;
using cfg.reward;
using cfg.pet;
namespace Torvibex
{
	public class UIQuestPanel : UIPanel
	{
		public const string Name = "UIQuestPanel";
		
		[SerializeField]
		public Image img_Coin;
		[SerializeField]
		public Text text_Tile;
		[SerializeField]
		public Image img_QuestTypeTag;
		[SerializeField]
		public Text text_Tag;
		[SerializeField]
		public RectTransform Empty;
		[SerializeField]
		public Image img_Empty;
		[SerializeField]
		public Text text_Empty;
		[SerializeField]
		public Button btn_PrevTag;
		[SerializeField]
		public Button btn_NextTag;
		[SerializeField]
		public RectTransform Slot;
		[SerializeField]
		public Image img_QuestType;
		[SerializeField]
		public Text text_QuestTitle;
		[SerializeField]
		public Image img_NPC;
		[SerializeField]
		public Image img_QuestStatus;
		[SerializeField]
		public Image img_ReferencePicture;
		[SerializeField]
		public Text text_QuestDesc;
		[SerializeField]
		public Text text_ObjectivesTitle;
		[SerializeField]
		public RectTransform ObjectivesList;
		[SerializeField]
		public Text text_RewardsTitle;
		[SerializeField]
		public RectTransform RewardsList;
		[SerializeField]
		public Text text_Coin;
		[SerializeField]
		public Image bg_Info;

		private UIQuestPanelData mPrivateData = null;
		
		protected override void OnInit(IUIData uiData = null)
		{
			mData = uiData as UIQuestPanelData ?? new UIQuestPanelData();
            // Locks the player while the journal is up and clears interaction tips and pointer
            // pops; the null-conditional skips the tips call when no UITipsPop is returned.
            // OnClose repeats the clearing and unlocks the player.
            Player.Instance.LockPlayer(true);
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            Pointer.Instance.HideAllPop();

            // Both the UI Exit action and the quest shortcut go to the same handler, so pressing
            // the quest shortcut again also closes the panel.
            mControls = new MainControls();
            mControls.Enable();
            mControls.UI.Exit.performed += OnExitPerformed;
            mControls.GamePlay.Shortcut_Quest.performed += OnExitPerformed;
            // The loader and the prefabs must exist before UpdateQuestCardList below, which
            // instantiates cards and loads atlases through mResLoader.
            mResLoader = ResLoader.Allocate();
            mQuestCardPrefab = mResLoader.LoadSync<GameObject>("QuestCard");
            mObjectiveTextPrefab = mResLoader.LoadSync<GameObject>("ObjectiveText");
            mRewardSlotPrefab = mResLoader.LoadSync<GameObject>("RewardSlot");

            btn_PrevTag.onClick.AddListener(() =>
            {
                // mTagIndex cycles through -1 (all quests) and 0 to 2, which are cast to
                // QuestType. Going back from -1 gives -2, which wraps to 2.
                mTagIndex--;
                if (mTagIndex < -1)
                {
                    mTagIndex = 2;
                }
                UpdateQuestCardList(mTagIndex);
            });
            btn_NextTag.onClick.AddListener(() =>
            {
                // Going forward from 2 gives 3, which wraps to -1, so repeated presses visit -1,
                // 0, 1, 2, -1.
                mTagIndex++;
                if (mTagIndex > 2)
                {
                    mTagIndex = -1;
                }
                UpdateQuestCardList(mTagIndex);
            });

            UpdateQuestCardList();
            // Each card click raises ClickQuestCardEvent. The registration is removed when this
            // panel's GameObject is destroyed.
            TypeEventSystem.Global.Register<ClickQuestCardEvent>(eventData =>
            {
                UpdateQuestInfo(eventData.QuestData);
            }).UnRegisterWhenGameObjectDestroyed(this);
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
			// Nulling mResLoader after recycling makes a repeated OnClose skip this block;
			// mControls is handled the same way below.
			if(mResLoader != null)
			{
				mQuestCardPrefab = null;
				mObjectiveTextPrefab = null;
				mRewardSlotPrefab = null;
				mResLoader.Recycle2Cache();
				mResLoader = null;
			}
            Player.Instance.LockPlayer(false);
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            Pointer.Instance.HideAllPop();

            if (mControls != null)
            {
                mControls.Disable();
                mControls.Dispose();
                mControls = null;
            }
        }

        private void OnExitPerformed(InputAction.CallbackContext context)
        {
            // Unsubscribes both actions first so the handler runs only once, then closes the panel
            // and opens the Esc menu.
            mControls.UI.Exit.performed -= OnExitPerformed;
            mControls.GamePlay.Shortcut_Quest.performed -= OnExitPerformed;
            CloseSelf();
            UIKit.OpenPanel<UIEscMenuPanel>();
        }

        /// <summary>
        /// Current tag filter: -1 for all quests, otherwise the int value of a QuestType.
        /// </summary>
        private int mTagIndex = -1;
        private ResLoader mResLoader;
        private GameObject mQuestCardPrefab;
        private GameObject mObjectiveTextPrefab;
        private GameObject mRewardSlotPrefab;
        private MainControls mControls;

        /// <summary>
        /// Rebuilds the card list for a type filter, where -1 means all, and resets the detail view
        /// to its empty state. If no quest passes the filter, the empty state stays visible because
        /// UpdateQuestInfo is never called.
        /// </summary>
        private void UpdateQuestCardList(int type = -1)
        {
            Empty.Show();
            bg_Info.Show();
            img_NPC.Hide();
            img_QuestStatus.Hide();

            Slot.DestroyChildren();

            // Only quests whose Status is 2 or 3 are listed.
            var questDatas = Game.Interface.GetModel<PlayerModel>().QuestDatas.FindAll(d => d.Status == 2 || d.Status == 3);
            // The label is the localized QuestType name when a filter is set, or a fixed localized
            // label for -1.
            text_Tag.text = type != -1 ? ((QuestType)type).ToString().Localized() : "全部任务".Localized();
            img_QuestTypeTag.Hide();
            // The tag icon is shown for any filter other than -1, but its sprite is replaced only
            // for Main, Side and Daily.
            if (type != -1)
            {
                img_QuestTypeTag.Show();
                switch ((QuestType)type)
                {
                    case QuestType.Main:
                        img_QuestTypeTag.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_RenWu).GetSprite("UI_RenWu_RenWuBiaoJi_ZhuXian");
                        break;
                    case QuestType.Side:
                        img_QuestTypeTag.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_RenWu).GetSprite("UI_RenWu_RenWuBiaoJi_ZhiXian");
                        break;
                    case QuestType.Daily:
                        img_QuestTypeTag.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_RenWu).GetSprite("UI_RenWu_RenWuBiaoJi_RiChang");
                        break;
                }
            }
            if(type != -1)
            {
                // Compares the quest's config Type, cast to int, with the filter; for example,
                // filter 1 keeps only quests whose QuestType has the value 1.
                questDatas = questDatas.FindAll(d => (int)d.GetInfoData().Type == type).ToList();
            }
            // Sorts by QuestType value. OrderBy is stable, so quests of one type keep their order
            // from QuestDatas.
            questDatas = questDatas.OrderBy(d => d.GetInfoData().Type).ToList();
            for (int i = 0; i < questDatas.Count; i++)
            {
                if (questDatas[i].Status != 4)//目前未开放已完成任务的筛选与查看
                {
                    // Copied to a local because the for loop's i is a single variable shared by
                    // every lambda created in the loop.
                    int index = i;
                    mQuestCardPrefab.InstantiateWithParent(Slot).Self(s =>
                    {
                        // The second argument is true only for the first card, which is also the
                        // quest whose details are shown below.
                        s.GetComponent<QuestCard>().Init(questDatas[index],index == 0);
                    });

                    if (i == 0)
                    {
                        UpdateQuestInfo(questDatas[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the detail view for one quest: type icon, title, NPC icon, status icon,
        /// description, objectives and rewards. It is called for the first card on each rebuild and
        /// for every clicked card. The objective and reward lists are destroyed and rebuilt on each
        /// call.
        /// </summary>
        private void UpdateQuestInfo(QuestData questData)
        {
            // Hides the empty-state placeholders that UpdateQuestCardList shows.
            Empty.Hide();
            bg_Info.Hide();

            var configModel = Game.Interface.GetModel<ConfigModel>();

            img_QuestType.Show();
            switch (questData.GetInfoData().Type)
            {
                case QuestType.Main:
                    img_QuestType.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_RenWu).GetSprite("UI_RenWu_RenWuBiaoJi_ZhuXian");
                    break;
                case QuestType.Side:
                    img_QuestType.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_RenWu).GetSprite("UI_RenWu_RenWuBiaoJi_ZhiXian");
                    break;
                case QuestType.Daily:
                    img_QuestType.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_RenWu).GetSprite("UI_RenWu_RenWuBiaoJi_RiChang");
                    break;
            }
            text_QuestTitle.Show();
            text_QuestTitle.text = questData.GetInfoData().Title.Localized();
            img_NPC.Hide();
            // NpcID -1 means the quest has no NPC. An NPC entry whose Icon is the empty string
            // also leaves img_NPC hidden.
            if (questData.NpcID != -1)
            {
                var icon = configModel.GetTable().TBNpc.DataMap[questData.NpcID].Icon;
                if (icon != "")
                {
                    img_NPC.Show();
                    img_NPC.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(icon);
                }
            }
            img_QuestStatus.Show();
            // Statuses 1, 2 and 4 share one sprite, and status 3 picks a sprite by quest type. Any
            // other status keeps the sprite already on img_QuestStatus.
            switch (questData.Status)
            {
                case 1:
                case 2:
                case 4:
                    img_QuestStatus.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_Common).GetSprite("UI_Common_RenWu_HuiWenHao");
                    break;
                case 3:
                    var spriteName = "";
                    if (questData.GetInfoData().Type == QuestType.Main)
                    {
                        spriteName = "UI_Common_RenWu_WenHao_ZhuXian";
                    }
                    else if(questData.GetInfoData().Type == QuestType.Side)
                    {
                        spriteName = "UI_Common_RenWu_WenHao_ZhiXian";
                    }
                    else if (questData.GetInfoData().Type == QuestType.Daily)
                    {
                        spriteName = "UI_Common_RenWu_WenHao_RiChang";
                    }
                    img_QuestStatus.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_Common).GetSprite(spriteName);
                    break;
            }
            text_QuestDesc.Show();
            text_QuestDesc.text = questData.GetInfoData().Desc.Localized();

            ObjectivesList.DestroyChildren();

            if (questData.Objectives.Count > 0)
            {
                text_ObjectivesTitle.Show();
                foreach (var objective in questData.Objectives)
                {
                    mObjectiveTextPrefab.InstantiateWithParent(ObjectivesList).Self(s =>
                    {
                        // The complete mark is shown only on exact equality; for example, 5/5
                        // shows it and 3/5 does not.
                        s.transform.Find("img_Complete").GetComponent<Image>().enabled = (objective.CurrentAmount == objective.RequiredAmount);

                        string objectiveDesc = "";
                        // Resolves the objective's target to a display name. For the table-backed
                        // types, TargetID must be a numeric string because int.Parse throws
                        // otherwise. Interact and PetJoinWork show TargetID itself, while
                        // SpecifiedBehavior and any unhandled type show nothing.
                        switch ((ObjectiveType)objective.Type)
                        {
                            case ObjectiveType.Collect:
                            case ObjectiveType.GiveGift:
                            case ObjectiveType.Craft:
                            case ObjectiveType.UseItem:
                                objectiveDesc = configModel.GetTable().TbItem.DataMap[int.Parse(objective.TargetID)].Name;
                                break;
                            case ObjectiveType.Build:
                                objectiveDesc = configModel.GetTable().TBConstruction.DataMap[int.Parse(objective.TargetID)].Name;
                                break;
                            case ObjectiveType.Plant:
                            case ObjectiveType.Capture:
                                objectiveDesc = configModel.GetTable().TBPet.DataMap[int.Parse(objective.TargetID)].Name;
                                break;
                            case ObjectiveType.Interact:
                                objectiveDesc = objective.TargetID;
                                break;
                            case ObjectiveType.BattleWin:
                                objectiveDesc = configModel.GetTable().TBEnemyEncounter.DataMap[int.Parse(objective.TargetID)].EnemyTeamName;
                                break;
                            case ObjectiveType.PetJoinWork:
                                objectiveDesc = objective.TargetID;
                                break;
                            case ObjectiveType.Clear:
                                objectiveDesc = configModel.GetTable().TbCollection.DataMap[int.Parse(objective.TargetID)].Name;
                                break;
                            case ObjectiveType.SpecifiedBehavior:
                                objectiveDesc = "";
                                break;
                        }

                        // The first line is the objective text followed by the target name. The
                        // second line is the progress, such as (2/5), in small italic coloured
                        // text.
                        s.transform.Find("text_Content").GetComponent<Text>().text =
                             $"{objective.Desc.Localized()} {objectiveDesc.Localized()}\r\n<i><color=#6379BF><size=10>({objective.CurrentAmount}/{objective.RequiredAmount})</size></color></i>";
                    });
                }
            }
            else
            {
                text_ObjectivesTitle.Hide();
            }

            RewardsList.DestroyChildren();

            // Each reward ID adds one slot per entry in RewardList, one coin slot if RewardCoin is
            // above 0, and one slot per pet. For example, a reward with two items, 50 coins and
            // one pet adds four slots.
            if (questData.GetInfoData().Rewards.Count > 0)
            {
                text_RewardsTitle.Show();
                foreach (var rewardID in questData.GetInfoData().Rewards)
                {
                    var info = configModel.GetTable().TbReward.DataMap[rewardID];
                    if (info.RewardList.Count > 0)
                    {
                        foreach (var item in info.RewardList)
                        {
                            mRewardSlotPrefab.InstantiateWithParent(RewardsList).Self(s =>
                            {
                                var icon = configModel.GetTable().TbItem.DataMap[item.Id].Icon;
                                s.transform.Find("img_Icon").GetComponent<Image>().sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(icon);
                                s.transform.Find("text_Count").GetComponent<Text>().text = item.Num.ToString();

                                // Hovering over a slot shows the item's floating info anchored to
                                // that slot, and leaving it hides all pops. This requires the
                                // RewardSlot prefab to carry an EventTrigger.
                                var enterEntry = new EventTrigger.Entry();
                                enterEntry.eventID = EventTriggerType.PointerEnter;
                                enterEntry.callback.AddListener((data) =>
                                {
                                    Pointer.Instance.FloatingPop.UpdateCraftItemInfoUI(item.Id, s.GetComponent<RectTransform>());
                                });
                                s.GetComponent<EventTrigger>().triggers.Add(enterEntry);

                                var exitEntry = new EventTrigger.Entry();
                                exitEntry.eventID = EventTriggerType.PointerExit;
                                exitEntry.callback.AddListener((data) =>
                                {
                                    Pointer.Instance.HideAllPop();
                                });
                                s.GetComponent<EventTrigger>().triggers.Add(exitEntry);
                            });
                        }
                    }

                    if (info.RewardCoin > 0)
                    {
                        mRewardSlotPrefab.InstantiateWithParent(RewardsList).Self(s =>
                        {
                            // The coin slot takes its icon and hover info from item entry 10055
                            // and its count from RewardCoin.
                            var icon = configModel.GetTable().TbItem.DataMap[10055].Icon;
                            s.transform.Find("img_Icon").GetComponent<Image>().sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(icon);
                            s.transform.Find("text_Count").GetComponent<Text>().text = info.RewardCoin.ToString();

                            var enterEntry = new EventTrigger.Entry();
                            enterEntry.eventID = EventTriggerType.PointerEnter;
                            enterEntry.callback.AddListener((data) =>
                            {
                                Pointer.Instance.FloatingPop.UpdateCraftItemInfoUI(10055, s.GetComponent<RectTransform>());
                            });
                            s.GetComponent<EventTrigger>().triggers.Add(enterEntry);

                            var exitEntry = new EventTrigger.Entry();
                            exitEntry.eventID = EventTriggerType.PointerExit;
                            exitEntry.callback.AddListener((data) =>
                            {
                                Pointer.Instance.HideAllPop();
                            });
                            s.GetComponent<EventTrigger>().triggers.Add(exitEntry);
                        });
                    }

                    if (info.RewardPetList.Count > 0)
                    {
                        foreach (var pet in info.RewardPetList)
                        {
                            // Pet slots show the pet's icon with an empty count and get no hover
                            // triggers.
                            mRewardSlotPrefab.InstantiateWithParent(RewardsList).Self(s =>
                            {
                                var icon = configModel.GetTable().TBPet.DataMap[pet.PetConfigId].Icon;
                                s.transform.Find("img_Icon").GetComponent<Image>().sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(icon);
                                s.transform.Find("text_Count").GetComponent<Text>().text = "";
                            });
                        }
                    }
                }
            }
            else
            {
                text_RewardsTitle.Hide();
            }
        }
		protected override void ClearUIComponents()
		{
			img_Coin = null;
			text_Tile = null;
			img_QuestTypeTag = null;
			text_Tag = null;
			Empty = null;
			img_Empty = null;
			text_Empty = null;
			btn_PrevTag = null;
			btn_NextTag = null;
			Slot = null;
			img_QuestType = null;
			text_QuestTitle = null;
			img_NPC = null;
			img_QuestStatus = null;
			img_ReferencePicture = null;
			text_QuestDesc = null;
			text_ObjectivesTitle = null;
			ObjectivesList = null;
			text_RewardsTitle = null;
			RewardsList = null;
			text_Coin = null;
			bg_Info = null;
			
			// Resetting mData means a later read of Data returns a new empty instance rather than
			// null.
			mData = null;
		}
		
		public UIQuestPanelData Data
		{
			get
			{
				return mData;
			}
		}

		UIQuestPanelData mData
		{
			get
			{
				// Lazily creates an empty data object, so Data never returns null. The setter also
				// writes the base class's mUIData.
				return mPrivateData ?? (mPrivateData = new UIQuestPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
