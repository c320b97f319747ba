/*
 * Shows queued notification tips and interaction prompts on a popup layer. OnInit loads the tip
 * prefabs and subscribes to global game events; each handler builds a tip under MsgWaitList and
 * adds it to TakeItemTipsQueue. Update calls PopTakeItemTips every frame, which moves at most one
 * queued tip into MsgList every 0.15 seconds and pushes the tips already shown up or hides them.
 * Interaction prompts are made on demand by CreateInteractTips under InteractTipsList and removed
 * together by ClearAllInteractTips, while Flash pulses img_Flash.
 */
using System.Collections.Generic;
using DG.Tweening;
using QFramework;
using cfg.quest;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

namespace Torvibex
{
	public class UITipsPop : UIPanel
	{  
        // 定义全局变量
        ResLoader mResLoader;
        GameObject mTakeItemTipsPrefab;
        GameObject mQuestCompleteTipsPrefab;
        GameObject mInteractTipsPrefab;
        GameObject mUnLockCraftTipsPrefab;
        GameObject mUnLockConstructionTipsPrefab;
        private GameObject mCommonTipsPrefab;
        /// <summary>
        /// Tips that are already instantiated under MsgWaitList but not yet shown, in arrival
        /// order; every event handler enqueues here and only PopTakeItemTips dequeues.
        /// </summary>
        Queue<GameObject> TakeItemTipsQueue;
        /// <summary>
        /// Seconds left before the next tip may leave the queue; 0.15 is both the idle value and
        /// the gap restored after each pop.
        /// </summary>
        float POPTakeItemResetTime;
        public const string Name = nameof(UITipsPop); //gen code
        [SerializeField]
        public RectTransform MsgList;
        [SerializeField]
        public RectTransform MsgWaitList;
        [SerializeField]
        public RectTransform InteractTipsList;
        [SerializeField]
        public Image img_Flash;
        private UITipsPopData mPrivateData = null;
      
        protected override void OnInit(IUIData uiData = null)
		{
            mData = uiData as UITipsPopData ?? new UITipsPopData();
            // Kept in a field because the event handlers and CreateInteractTips load sprite
            // atlases through it long after OnInit returns.
            mResLoader = ResLoader.Allocate();
            mTakeItemTipsPrefab = mResLoader.LoadSync<GameObject>(
                "TakeItemTips");
            mQuestCompleteTipsPrefab = mResLoader.LoadSync<GameObject>(
                "QuestCompleteTips");
            mUnLockCraftTipsPrefab = mResLoader.LoadSync<GameObject>(
                "UnLockCraftTips");
            mUnLockConstructionTipsPrefab = mResLoader.LoadSync<GameObject>(
                "UnLockConstructionTips");
            mInteractTipsPrefab = ResLoader.Allocate().LoadSync<GameObject>(
                "InteractTips");
            mCommonTipsPrefab = ResLoader.Allocate().LoadSync<GameObject>(
                "CommonTips");
            
            TakeItemTipsQueue = new Queue<GameObject>();
            POPTakeItemResetTime = 0.15f;
            // Quest updates arrive for any change, so the quest is queried again and a tip is
            // queued only when it exists and its status is Completed.
            TypeEventSystem.Global.Register<QuestUpdateEvent>(eventData => {
                QuestData questData = Game.Interface.SendQuery(new Query_QuestData { QuestID = eventData.Data.ID });
                if (questData != null && questData.Status == (int)QuestStatus.Completed)
                {
                    {
                        // Parking the new tip under MsgWaitList keeps it out of the visible list
                        // until PopTakeItemTips reparents it.
                        GameObject TakeItemTips = 
                            mQuestCompleteTipsPrefab.InstantiateWithParent(MsgWaitList).Self(
                                (self) =>
                                {
                                    self.GetComponent<QuickTips>().text_Tips.text = questData.GetInfoData().Title.Localized();
                                }
                                );
                        TakeItemTipsQueue.Enqueue(TakeItemTips);
                    }
                }
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
            TypeEventSystem.Global.Register<TakeItemEvent>(eventData => {
                GameObject TakeItemTips = 
                    mTakeItemTipsPrefab.InstantiateWithParent(MsgWaitList).Self(
                        (self) =>
                        {
                            var tips = self.GetComponent<QuickTips>();
                            // The item row is found by the event's ItemID; with a count of 3 the
                            // text reads as the localized name followed by " X 3".
                            var itemData = Game.Interface.GetModel<ConfigModel>().GetTable().TbItem.DataMap[eventData.ItemID];
                            tips.img_Icon.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(itemData.Icon);
                            tips.text_Tips.text = $"{itemData.Name.Localized()} X {eventData.Count}";
                        }
                        );
                TakeItemTipsQueue.Enqueue(TakeItemTips);
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
            
            TypeEventSystem.Global.Register<UnLockCraftEvent>(eventData => {
                GameObject UnLockCraftTips = 
                    mUnLockCraftTipsPrefab.InstantiateWithParent(MsgWaitList).Self(
                        (self) =>
                        {
                            var tips = self.GetComponent<QuickTips>();
                            // Craft unlocks are looked up in the item table by CraftID, so the tip
                            // shows that item's icon and name after the localized unlock label.
                            var itemData = Game.Interface.GetModel<ConfigModel>().GetTable().TbItem.DataMap[eventData.CraftID];
                            tips.img_Icon.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(itemData.Icon);
                            tips.text_Tips.text = $"{"工艺解锁".Localized()}：{itemData.Name.Localized()}";

                        }
                        );
                TakeItemTipsQueue.Enqueue(UnLockCraftTips);
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
            
            TypeEventSystem.Global.Register<UnLockConstructionEvent>(eventData => {
                GameObject UnLockConstructionTips = 
                    mUnLockConstructionTipsPrefab.InstantiateWithParent(MsgWaitList).Self(
                        (self) =>
                        {
                            var tips = self.GetComponent<QuickTips>();
                            // Construction unlocks use the construction table keyed by
                            // ConstructionID, with the icon still taken from the icon atlas.
                            var itemData = Game.Interface.GetModel<ConfigModel>().GetTable().TBConstruction.DataMap[eventData.ConstructionID];
                            tips.img_Icon.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(itemData.Icon);
                            tips.text_Tips.text = $"{"建筑解锁".Localized()}：{itemData.Name.Localized()}";

                        }
                        );
                TakeItemTipsQueue.Enqueue(UnLockConstructionTips);
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
            
            // Pet tips reuse the take-item prefab, so the icon's anchored position and size are
            // overridden to (13, -8) and 38 by 32 after the sprite is set.
            TypeEventSystem.Global.Register<GetPetEvent>(eventData => {
                GameObject TakeItemTips = 
                    mTakeItemTipsPrefab.InstantiateWithParent(MsgWaitList).Self(
                        (self) =>
                        {
                            var tips = self.GetComponent<QuickTips>();
                            var itemData = Game.Interface.GetModel<ConfigModel>().GetTable().TBPet.DataMap[eventData.PetID];
                            tips.img_Icon.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(itemData.Icon);
                            tips.text_Tips.text = $"{"获得Bloomon".Localized()}：{itemData.Name.Localized()}";
                            (tips.img_Icon.GetComponent<RectTransform>()).anchoredPosition = new Vector2(13f, -8f);
                            (tips.img_Icon.GetComponent<RectTransform>()).sizeDelta = new Vector2(38f, 32f);

                        }
                        );
                TakeItemTipsQueue.Enqueue(TakeItemTips);
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
            
            TypeEventSystem.Global.Register<CommonTipsEvent>(eventData => {
                GameObject CommonTips = 
                    mCommonTipsPrefab.InstantiateWithParent(MsgWaitList).Self(
                        (self) =>
                        {
                            // Common tips set only the text, with no icon lookup.
                            self.GetComponent<QuickTips>().text_Tips.text = eventData.TipsText;
                        }
                    );
                TakeItemTipsQueue.Enqueue(CommonTips);
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
		}

        private void Update()
        {
            // Driving the queue every frame is what paces the tips, since the countdown uses
            // Time.deltaTime.
            PopTakeItemTips();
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
            // 清理全局变量
            mResLoader = null;
            mTakeItemTipsPrefab = null;
            mInteractTipsPrefab = null;
            TakeItemTipsQueue = null;
        }


        /// <summary>
        /// Either holds the timer while idle, counts it down while tips wait, or, once it reaches
        /// zero, shifts the shown tips and reveals the oldest queued one.
        /// </summary>
        public void PopTakeItemTips()
        {
            if (TakeItemTipsQueue.Count <= 0)
            {
                // While the queue is empty the timer is held at 0.15, so the first tip after an
                // idle spell still waits one full interval, about nine frames at 60 fps.
                if (POPTakeItemResetTime <= 0.15f)
                    POPTakeItemResetTime = 0.15f;
                return;
            }
            if (TakeItemTipsQueue.Count > 0 && POPTakeItemResetTime <= 0)
            {
                if (MsgList.childCount > 0)
                {
                    int index = 0;
                    // Walks from the last child, the newest, back to the first; with six children,
                    // children 5 to 2 (index 0 to 3) play the up animation and children 1 and 0
                    // play the hide animation.
                    for (int i = MsgList.childCount - 1; i >= 0; i--)
                    {
                        if (index > 3)
                        {
                            MsgList.GetChild(i).GetComponent<QuickTips>().PlayHideAni();
                        }
                        else
                        {
                            MsgList.GetChild(i).GetComponent<QuickTips>().PlayUpAni();
                        }
                        index++;
                    }
                }
                
                POPTakeItemResetTime = 0.15f;
                var tipsObj = TakeItemTipsQueue.Dequeue();
                // SetParent appends the tip as the last child, so it counts as the newest on the
                // next pass.
                tipsObj.transform.SetParent(MsgList);
                tipsObj.GetComponent<QuickTips>().PlayShowAni();
            }
            else
            {
                POPTakeItemResetTime -= Time.deltaTime;
            }
        }

        /// <summary>
        /// Returns the new prompt's InteractTips component; it stays under InteractTipsList until
        /// the caller destroys it or ClearAllInteractTips runs, and needTime defaults to 0.
        /// </summary>
        public InteractTips CreateInteractTips(InteractionOptions options, string icon, string tipsStr, float needTime = 0)
        {
            return mInteractTipsPrefab.InstantiateWithParent(InteractTipsList).Self(
                (self) =>
                {
                    var tips = self.GetComponent<InteractTips>();
                    tips.InteractionOptions = options;
                    tips.img_Icon.sprite =
                        mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_Common).GetSprite(icon);
                    tips.img_Icon.SetNativeSize();
                    tips.text_Tips.text = tipsStr;
                    tips.NeedHoldTime = needTime;
                    // The background is rebuilt before the root so the root's layout uses the
                    // background's new size in the same frame as the text and icon change.
                    LayoutRebuilder.ForceRebuildLayoutImmediate(tips.img_Bg.GetComponent<RectTransform>());
                    LayoutRebuilder.ForceRebuildLayoutImmediate(self.GetComponent<RectTransform>());
                }).GetComponent<InteractTips>();
        }

        public void ClearAllInteractTips()
        {
            // Destroys every prompt under InteractTipsList, including those whose components were
            // returned earlier by CreateInteractTips.
            InteractTipsList.DestroyChildren();
        }

        public void Flash()
        {
            // Fades to 0.5 alpha over 0.2 seconds and back, twice: four yoyo loops take 0.8
            // seconds and end at the starting alpha.
            img_Flash.DOFade(0.5f, 0.2f).SetLoops(4, LoopType.Yoyo);
        }

        protected override void ClearUIComponents()
        {	
            MsgList = null;
            MsgWaitList = null;
            InteractTipsList = null;
            img_Flash = null;
            
            // Assigning through the property clears both mUIData and mPrivateData; the next read
            // of Data then makes a fresh empty UITipsPopData.
            mData = null;
        }

        public UITipsPopData Data => mData;
        
        UITipsPopData mData
        {
            // Lazily creates empty data, so Data is never null even before OnInit or after
            // ClearUIComponents.
            get => mPrivateData ?? (mPrivateData = new UITipsPopData());
            set
            {
                // Keeps the base class's mUIData and the typed copy pointing at the same object.
                mUIData = value;
                mPrivateData = value;
            }
        }
	}
}
