/*
 * Runs the battle screen's UI. OnInit loads the background for the current enemy encounter and
 * subscribes to global battle events. Each handler builds a DOTween sequence that places prefabs
 * under the pin transforms at timed steps. Most handlers end by sending a ContinueEvent keyed with
 * their own event's name, which lets the battle flow move on. Nearly all loading goes through one
 * ResLoader that OnInit creates and OnClose recycles, so those handlers only work between the two
 * calls. The menu methods open and close child widgets that they find by component lookup under
 * Pin_RightDown and Pin_Center.
 */
using QFramework;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
    public class UIBattlePanel : UIPanel
    {
        /// <summary>
        /// Shared loader for every prefab this panel spawns except the capture animation. It is set
        /// in OnInit and recycled and cleared in OnClose.
        /// </summary>
        private ResLoader mResLoader = null;

        public const string Name = "UIBattlePanel";

        [SerializeField] public Image bg;
        /// <summary>
        /// Pin_Pet holds the player's pet frame and Pin_Enemy the enemy's. Pin_Left and Pin_Right
        /// hold the player and enemy info UIs. Pin_RightDown holds messages, menus and exp tips,
        /// Pin_Center holds the team and item menus, and Pin_Player holds the capture animation.
        /// </summary>
        [SerializeField] public RectTransform Pin_Pet;
        [SerializeField] public RectTransform Pin_Player;
        [SerializeField] public RectTransform Pin_Enemy;
        [SerializeField] public RectTransform Pin_RightDown;
        [SerializeField] public RectTransform Pin_Right;
        [SerializeField] public RectTransform Pin_Left;
        [SerializeField] public RectTransform Pin_Center;

        protected override void OnInit(IUIData uiData = null)
        {
            // Goes through the mData setter, so the base mUIData is updated too. A missing or
            // wrongly typed uiData becomes a default instance.
            mData = uiData as UIBattlePanelData ?? new UIBattlePanelData();
            mResLoader = ResLoader.Allocate();


            // The encounter ID comes from a game-state flag, so that flag must be set before this
            // panel is initialised.
            int encounterID = Game.Interface.SendQuery(
            new Query_GetGameStateFlag<int>()
            {
                Key = ConfigModel.Flag_Temp_EnemyEncounterConfigID
            });

            // The encounter table row supplies the sprite name, and the sprite is then taken from
            // the UI background atlas by that name.
            string backgroundName = Game.Interface.GetModel<ConfigModel>().GetTable().TBEnemyEncounter.DataMap[encounterID].BattleSceneBgName;
            var bgAtlas = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_BeiJing);
            bg.sprite = bgAtlas.GetSprite(backgroundName);

            // Subscriptions start here, not in OnOpen. They last as long as the GameObject, not
            // until OnClose.
            RegisterEvent();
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
            // Gives the loader back to the cache. After this, any handler that loads through
            // mResLoader would dereference null.
            mResLoader.Recycle2Cache();
            mResLoader = null;
        }


        public void RegisterEvent()
        {
            // Each subscription is removed automatically when this panel's GameObject is
            // destroyed.
            TypeEventSystem.Global.Register<BattleStartEvent>(BattleStartEventHandle).UnRegisterWhenGameObjectDestroyed(gameObject);
            TypeEventSystem.Global.Register<ShowBattleMsgEvent>(ShowBattleMsgEventHandle).UnRegisterWhenGameObjectDestroyed(gameObject);
            TypeEventSystem.Global.Register<SummonPetEvent>(SummonPetEventHandle).UnRegisterWhenGameObjectDestroyed(gameObject);
            TypeEventSystem.Global.Register<CallBackPetEvent>(CallBackPetEventHandle).UnRegisterWhenGameObjectDestroyed(gameObject);
            TypeEventSystem.Global.Register<PetGetExpEvent>(PetGetExpEventHandle).UnRegisterWhenGameObjectDestroyed(gameObject);
            TypeEventSystem.Global.Register<PetLevelUpEvent>(PetLevelUpEventHandle).UnRegisterWhenGameObjectDestroyed(gameObject);
            TypeEventSystem.Global.Register<CapturePetEvent>(CapturePetEventHandle).UnRegisterWhenGameObjectDestroyed(gameObject);
            TypeEventSystem.Global.Register<PlayerTurnEvent>(PlayerTurnEventHandle).UnRegisterWhenGameObjectDestroyed(gameObject);
        }


        /// <summary>
        /// Builds the opening timeline. The enemy side starts at 0 s. After 2 s plus the configured
        /// background time, either the player's pet is sent out or a no-pet message is shown. Both
        /// paths end in a ContinueEvent keyed "BattleStartEvent".
        /// </summary>
        public void BattleStartEventHandle(BattleStartEvent eventData)
        {
            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                //Enemy显示
                //Enemy InfoUI 生成
                mResLoader.LoadSync<GameObject>("PetBattleInfoUI").InstantiateWithParent(Pin_Right).Self(s =>
                {
                    var ui = s.GetComponent<PetBattleInfoUI>();
                    ui.Init(TeamType.ENEMY);
                    // Enemy info UIs use offset +175 and player info UIs use -175, here and in
                    // SummonPetEventHandle.
                    ui.SetUIOffset(175);
                    ui.Infos.onClick.AddListener(() =>
                    {
                        ui.ShowAbilityInfo_Down();
                    });
                });

                // This nested sequence is started from inside the outer callback and is never
                // appended to seq. It therefore runs alongside the outer intervals instead of
                // delaying them.
                Sequence enemySummonSeq = DOTween.Sequence();
                if (Game.Interface.GetSystem<BattleSystem>().GetBattleConfigInfo().HasSummon)
                {
                    enemySummonSeq.AppendCallback(() =>
                    {
                        UIKit.OpenPanel<UIBattlePrevPanel>(UILevel.PopUI);
                    });
                    // The 4.8 s wait lets the pre-battle popup play before the summon message
                    // appears.
                    enemySummonSeq.AppendInterval(4.8f);
                    enemySummonSeq.AppendCallback(() =>
                    {
                        Pin_Right.GetComponentInChildren<PetBattleInfoUI>().ShowGourds(true);
                        // Shows the pet's nickname when it is non-empty, otherwise its localized
                        // species name. The same rule is used for every pet name on this panel.
                        string petName = BattleSceneMgr.Instance.DataContext.CurBattleEnemyPet.NickName == ""
                        ? BattleSceneMgr.Instance.DataContext.CurBattleEnemyPet.GetInfoData().Name.Localized()
                        : BattleSceneMgr.Instance.DataContext.CurBattleEnemyPet.NickName;

                        mResLoader.LoadSync<GameObject>("BattleMsg").InstantiateWithParent(Pin_RightDown).GetComponent<BattleMsg>().Init((string.Format("Your opponent sent out {0}!".Localized(), petName)),
                        () =>
                        {
                            // When the message finishes, playback jumps to 6.8 s, the end of the 2
                            // s interval after the message callback at 4.8 s. This cuts the wait
                            // short so the gourd burst at 6.8 s plays at once.
                            enemySummonSeq.Goto(6.8f, true);
                        });
                    });
                    enemySummonSeq.AppendInterval(2);
                    enemySummonSeq.AppendCallback(() =>
                    {
                        // The enemy's burst always uses gourd index 0.
                        Pin_Right.GetComponentInChildren<PetBattleInfoUI>().GourdBoom(0);
                    });
                    enemySummonSeq.AppendInterval(0.5f);
                    enemySummonSeq.AppendCallback(() =>
                    {
                        Pin_Right.GetComponentInChildren<PetBattleInfoUI>().ShowGourds(false);
                    });
                    enemySummonSeq.AppendCallback(() =>
                    {
                        //ui
                        var battle_pet = mResLoader.LoadSync<GameObject>("UIFrame_BattlePet").InstantiateWithParent(Pin_Enemy).GetComponent<UIFrame_BattlePet>();
                        // The summon path initialises the frame with true and adds the summon
                        // effect. The direct-appearance branch below passes false and adds no
                        // effect.
                        battle_pet.Init(BattleSceneMgr.Instance.DataContext.CurBattleEnemyPet, true);


                        //Summon
                        mResLoader.LoadSync<GameObject>("Effect_Pet_Summon").InstantiateWithParent(battle_pet.PetSpine);
                    });
                }
                else
                {
                    enemySummonSeq.AppendCallback(() =>
                    {
                        //ui
                        var battle_pet = mResLoader.LoadSync<GameObject>("UIFrame_BattlePet").InstantiateWithParent(Pin_Enemy).GetComponent<UIFrame_BattlePet>();
                        battle_pet.Init(BattleSceneMgr.Instance.DataContext.CurBattleEnemyPet, false);

                        //ShowMsg
                        string petName = BattleSceneMgr.Instance.DataContext.CurBattleEnemyPet.NickName == ""
                        ? BattleSceneMgr.Instance.DataContext.CurBattleEnemyPet.GetInfoData().Name.Localized()
                        : BattleSceneMgr.Instance.DataContext.CurBattleEnemyPet.NickName;

                        // The callback is null, so nothing waits for this message to close.
                        mResLoader.LoadSync<GameObject>("BattleMsg").InstantiateWithParent(Pin_RightDown).GetComponent<BattleMsg>().Init((string.Format("{0} appear!!".Localized(), petName)), null);
                    });
                }
            });
            float extraTime = Game.Interface.GetSystem<BattleSystem>().GetBattleConfigInfo().BattleSceneBgTime;
            // The player's part starts after a fixed delay; for example, with BattleSceneBgTime
            // 1.5 it starts at 3.5 s. The delay does not wait for the enemy's nested sequence to
            // finish.
            seq.AppendInterval(2 + extraTime);

            // This check runs once, when the handler builds the sequence, not when the callbacks
            // fire.
            if (BattleSceneMgr.Instance.DataContext.PlayerTeam.Count > 0 && BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet.CanBattle())
            {
                seq.AppendCallback(() =>
                {
                    mResLoader.LoadSync<GameObject>("PetBattleInfoUI").InstantiateWithParent(Pin_Left).Self(s =>
                    {
                        var ui = s.GetComponent<PetBattleInfoUI>();
                        ui.Init(TeamType.PLAYER);
                        ui.SetUIOffset(-175);
                        ui.Infos.onClick.AddListener(() =>
                        {
                            ui.ShowAbilityInfo_Up();
                        });
                    });

                    // A separate inner sequence places the player's pet. Its steps take about 1 s,
                    // which the outer 2.5 s interval below covers.
                    Sequence seq = DOTween.Sequence();
                    seq.AppendCallback(() =>
                    {
                        Pin_Left.GetComponentInChildren<PetBattleInfoUI>().ShowGourds(true);

                        string petName = BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet.NickName == ""
                        ? BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet.GetInfoData().Name.Localized()
                        : BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet.NickName;

                        mResLoader.LoadSync<GameObject>("BattleMsg").InstantiateWithParent(Pin_RightDown).GetComponent<BattleMsg>().Init((string.Format("{0}, Go!".Localized(), petName)), null);
                    });
                    seq.AppendInterval(0.5f);
                    seq.AppendCallback(() =>
                    {
                        // The burst index is the current pet's position in PlayerTeam. For
                        // example, the third pet in the team bursts gourd 2.
                        Pin_Left.GetComponentInChildren<PetBattleInfoUI>().GourdBoom(BattleSceneMgr.Instance.DataContext.PlayerTeam.IndexOf(BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet));
                    });
                    seq.AppendInterval(0.5f);
                    seq.AppendCallback(() =>
                    {
                        var battle_pet = mResLoader.LoadSync<GameObject>("UIFrame_BattlePet").InstantiateWithParent(Pin_Pet).GetComponent<UIFrame_BattlePet>();
                        battle_pet.Init(BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet, true);
                        // A negative X scale mirrors the player's pet horizontally. The same flip
                        // is done in SummonPetEventHandle.
                        battle_pet.PetSpine.localScale = new Vector3(-1, 1, 1);

                        //Summon
                        mResLoader.LoadSync<GameObject>("Effect_Pet_Summon").InstantiateWithParent(battle_pet.PetSpine);
                    });
                });
                // Info is revealed on both sides only after the inner sequence has had 2.5 s to
                // place the player's pet.
                seq.AppendInterval(2.5f);
                seq.AppendCallback(() =>
                {
                    //Show Battle Info
                    Pin_Left.GetComponentInChildren<PetBattleInfoUI>().ShowInfo(true);
                    // Relies on the enemy info UI that was created under Pin_Right at the start of
                    // this handler.
                    Pin_Right.GetComponentInChildren<PetBattleInfoUI>().ShowInfo(true);


                    //Open menu
                    TypeEventSystem.Global.Send<ContinueEvent>(new()
                    {
                        Keyword = nameof(BattleStartEvent)
                    });
                });
            }
            else
            {
                // With no usable pet, the ContinueEvent is delayed until the player dismisses the
                // message.
                seq.AppendCallback(() =>
                {
                    mResLoader.LoadSync<GameObject>("BattleMsg").InstantiateWithParent(Pin_RightDown).GetComponent<BattleMsg>().Init(("You don't have a Bloomon to fight with!".Localized()), () =>
                    {
                        TypeEventSystem.Global.Send<ContinueEvent>(new()
                        {
                            Keyword = nameof(BattleStartEvent)
                        });
                    });
                });
            }




        }


        public void ShowBattleMsgEventHandle(ShowBattleMsgEvent eventData)
        {
            // The battle flow is only released when this message completes.
            mResLoader.LoadSync<GameObject>("BattleMsg").InstantiateWithParent(Pin_RightDown).GetComponent<BattleMsg>().Init(eventData.Str,
            () =>
            {
                TypeEventSystem.Global.Send<ContinueEvent>(new()
                {
                    Keyword = nameof(ShowBattleMsgEvent),
                });
            });
        }

        /// <summary>
        /// Timeline: at 0 s the side's info UI is rebuilt; at 0.05 s the gourds and send-out
        /// message appear; at 0.55 s the gourd at eventData.Index bursts; at 1.05 s the pet frame
        /// is created; at 2.55 s the info is shown and ContinueEvent is sent.
        /// </summary>
        public void SummonPetEventHandle(SummonPetEvent eventData)
        {
            // The side is chosen by team. Player maps to Pin_Left and Pin_Pet, enemy maps to
            // Pin_Right and Pin_Enemy.
            RectTransform pin_ui = eventData.Team == TeamType.PLAYER ? Pin_Left : Pin_Right;
            RectTransform pin_pet = eventData.Team == TeamType.PLAYER ? Pin_Pet : Pin_Enemy;
            int count = eventData.Team == TeamType.PLAYER ? BattleSceneMgr.Instance.DataContext.PlayerTeam.Count : BattleSceneMgr.Instance.DataContext.EnemyTeam.Count;
            int offset = eventData.Team == TeamType.PLAYER ? -175 : 175;

            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                //InfoUI 生成
                pin_ui.DestroyChildren();
                mResLoader.LoadSync<GameObject>("PetBattleInfoUI").InstantiateWithParent(pin_ui).Self(s =>
                {
                    var ui = s.GetComponent<PetBattleInfoUI>();
                    ui.Init(eventData.Team);
                    ui.SetUIOffset(offset);
                    ui.Infos.onClick.RemoveAllListeners();
                    ui.Infos.onClick.AddListener(() =>
                    {
                        if (eventData.Team == TeamType.PLAYER)
                        {
                            ui.ShowAbilityInfo_Up();
                        }
                        else
                        {
                            ui.ShowAbilityInfo_Down();
                        }

                    });
                });
            });
            // A short gap separates the rebuild from the first lookup of the new info UI.
            seq.AppendInterval(0.05f);
            seq.AppendCallback(() =>
            {
                //ShowGourd
                pin_ui.GetComponentInChildren<PetBattleInfoUI>().ShowGourds(true);

                if (eventData.Team == TeamType.PLAYER)
                {
                    string petName = BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet.NickName == ""
                    ? BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet.GetInfoData().Name.Localized()
                    : BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet.NickName;

                    mResLoader.LoadSync<GameObject>("BattleMsg").InstantiateWithParent(Pin_RightDown).GetComponent<BattleMsg>().Init((string.Format("{0}, Go!".Localized(), petName)), null);
                }
                else
                {
                    string petName = BattleSceneMgr.Instance.DataContext.CurBattleEnemyPet.NickName == ""
                    ? BattleSceneMgr.Instance.DataContext.CurBattleEnemyPet.GetInfoData().Name.Localized()
                    : BattleSceneMgr.Instance.DataContext.CurBattleEnemyPet.NickName;

                    mResLoader.LoadSync<GameObject>("BattleMsg").InstantiateWithParent(Pin_RightDown).GetComponent<BattleMsg>().Init((string.Format("Your opponent sent out {0}!".Localized(), petName)), null);
                }
            });
            seq.AppendInterval(0.5f);
            seq.AppendCallback(() =>
            {
                //Gourd
                pin_ui.GetComponentInChildren<PetBattleInfoUI>().GourdBoom(eventData.Index);
            });
            seq.AppendInterval(0.5f);
            seq.AppendCallback(() =>
            {
                //ui
                var battle_pet = mResLoader.LoadSync<GameObject>("UIFrame_BattlePet").InstantiateWithParent(pin_pet).GetComponent<UIFrame_BattlePet>();
                battle_pet.Init(eventData.Team == TeamType.PLAYER ? BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet : BattleSceneMgr.Instance.DataContext.CurBattleEnemyPet, true);

                if (eventData.Team == TeamType.PLAYER)
                    battle_pet.PetSpine.localScale = new Vector3(-1, 1, 1);

                //Summon
                mResLoader.LoadSync<GameObject>("Effect_Pet_Summon").InstantiateWithParent(battle_pet.PetSpine);

                // The enemy's gourds are hidden as soon as its pet appears. The player's are
                // hidden in CallBackPetEventHandle.
                if (eventData.Team == TeamType.ENEMY)
                {
                    pin_ui.GetComponentInChildren<PetBattleInfoUI>().ShowGourds(false);
                }
            });
            seq.AppendInterval(1.5f);
            seq.AppendCallback(() =>
            {
                //Show Battle Info
                pin_ui.GetComponentInChildren<PetBattleInfoUI>().ShowInfo(true);

                TypeEventSystem.Global.Send<ContinueEvent>(new()
                {
                    Keyword = nameof(SummonPetEvent)
                });
            });

        }
        /// <summary>
        /// Timeline: at 0 s the pet's spine shrinks and the return effect plays; at 1.5 s the info
        /// UI is hidden and the pet frame destroyed; at 2.0 s ContinueEvent is sent.
        /// </summary>
        public void CallBackPetEventHandle(CallBackPetEvent eventData)
        {
            RectTransform pin_ui = eventData.Team == TeamType.PLAYER ? Pin_Left : Pin_Right;
            RectTransform pin_pet = eventData.Team == TeamType.PLAYER ? Pin_Pet : Pin_Enemy;

            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                var pet_spine = pin_pet.GetComponentInChildren<UIFrame_BattlePet>().PetSpine;
                var spine_graph = pet_spine.GetComponentInChildren<Spine.Unity.SkeletonGraphic>();

                // Resetting the scale to 0.4 gives the 0.25 s shrink to zero the same starting
                // size every time.
                spine_graph.transform.localScale = Vector3.one * 0.4f;
                // When the shrink ends, the first child under PetSpine is destroyed.
                spine_graph.transform.DOScale(0f, 0.25f).OnComplete((() =>
                {
                    pet_spine.transform.GetChild(0).transform.DestroyGameObjGracefully();
                }));
                mResLoader.LoadSync<GameObject>("Effect_Pet_Back").InstantiateWithParent(pet_spine);
            });
            seq.AppendInterval(1.5f);
            seq.AppendCallback(() =>
            {
                pin_ui.GetComponentInChildren<PetBattleInfoUI>().ShowInfo(false);

                if (eventData.Team == TeamType.PLAYER)
                {
                    // Only the player's gourds are hidden here, because the enemy's were already
                    // hidden when it was summoned.
                    pin_ui.GetComponentInChildren<PetBattleInfoUI>().ShowGourds(false);
                }
                // Destroying the pet frame waits 1.5 s, which gives the return effect under it
                // time to play.
                pin_pet.DestroyChildren();

            });
            seq.AppendInterval(0.5f);
            seq.AppendCallback(() =>
            {
                TypeEventSystem.Global.Send<ContinueEvent>(new()
                {
                    Keyword = nameof(CallBackPetEvent)
                });
            });
        }

        public void CapturePetEventHandle(CapturePetEvent eventData)
        {
            // Loads through its own newly allocated ResLoader instead of mResLoader.
            ResLoader.Allocate().LoadSync<GameObject>("CapturePetAnimation").InstantiateWithParent(Pin_Player).Self(s =>
            {
                // The capture animation gets the enemy's pet frame, and the battle continues only
                // from the animation's completion callback.
                s.GetComponent<CapturePetAnimation>().Init(eventData.CaptureResult, Pin_Enemy.GetComponentInChildren<UIFrame_BattlePet>(), () =>
                {
                    TypeEventSystem.Global.Send<ContinueEvent>(new()
                    {
                        Keyword = nameof(CapturePetEvent)
                    });
                });
            });
        }

        /// <summary>
        /// Spawns one exp tip per entry under a list that slides in from x=70 to -70. It runs every
        /// tip's exp coroutine, waits long enough for the largest level gain, slides the list back,
        /// then clears Pin_RightDown.
        /// </summary>
        public void PetGetExpEventHandle(PetGetExpEvent eventData)
        {
            //Tips
            var list = mResLoader.LoadSync<GameObject>("PetGetExpTipsList").InstantiateWithParent(Pin_RightDown);
            // Starts the list off to the right, at x=70, so the later move to -70 slides it into
            // view.
            list.transform.localPosition = new Vector3(70, list.transform.localPosition.y, list.transform.localPosition.z);
            foreach (var info in eventData.Infos)
            {
                mResLoader.LoadSync<GameObject>("PetGetExpTips").InstantiateWithParent(list.transform).GetComponent<PetGetExpTips>().Init(info.Pet, info.oldExp, info.Level);

            }

            //Tips逻辑
            int maxCount = 0;
            foreach (var info in eventData.Infos)
            {
                // maxCount is the largest gap between a pet's current Level and its entry's Level.
                // For example, gaps of 2 and 0 give a wait of 2*1.5+2 = 5 s below.
                maxCount = Mathf.Max(maxCount, info.Pet.Level - info.Level);
            }

            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(0.25f);
            // Looks the list up by component under Pin_RightDown, so it takes the first
            // PetGetExpTipsList found there.
            seq.Append(Pin_RightDown.GetComponentInChildren<PetGetExpTipsList>().transform.DOLocalMoveX(-70, 0.25f));

            seq.AppendCallback(() =>
            {
                var tipsList = list.GetComponentsInChildren<PetGetExpTips>();
                foreach (var item in tipsList)
                {
                    // The coroutines run on this panel. Unity stops them if the panel's GameObject
                    // is deactivated or destroyed.
                    StartCoroutine(item.TakeExp());
                }
            });
            seq.AppendInterval(maxCount * 1.5f + 2);
            seq.Append(Pin_RightDown.GetComponentInChildren<PetGetExpTipsList>().transform.DOLocalMoveX(70, 0.25f));
            seq.AppendCallback(() =>
            {
                // Removes everything under Pin_RightDown, including any message or menu still
                // there.
                Pin_RightDown.DestroyChildren();

                TypeEventSystem.Global.Send<ContinueEvent>(new()
                {
                    Keyword = nameof(PetGetExpEvent)
                });
            });


        }

        public void PetLevelUpEventHandle(PetLevelUpEvent eventData)
        {
            // Shows level-up info only. No ContinueEvent is sent from here.
            mResLoader.LoadSync<GameObject>("PetLevelInfo").InstantiateWithParent(Pin_RightDown).GetComponent<PetLevelInfo>().Init(eventData.Pet, eventData.LevelUpCount);
        }
        public void PlayerTurnEventHandle(PlayerTurnEvent eventData)
        {
            OpenBattleMenu();
        }

        public IEnumerator PlayPlayerRunAnimation(bool succeed)
        {
            // Yields a fixed 1.5 s wait.
            yield return new WaitForSeconds(1.5f);
        }



        // ===============================BattleMenu

        public void OpenBattleMenu()
        {
            // The battle menu is placed under Pin_RightDown. CloseBattleMenu and OpenSkillMenu
            // find it there.
            mResLoader.LoadSync<GameObject>("BattleMenu").InstantiateWithParent(Pin_RightDown).GetComponent<BattleMenu>().Init();
        }
        public void CloseBattleMenu()
        {
            // Requires a BattleMenu under Pin_RightDown; otherwise the lookup returns null and the
            // call fails.
            Pin_RightDown.GetComponentInChildren<BattleMenu>().CloseSelf();
        }
        public void OpenSkillMenu()
        {
            Sequence seq = DOTween.Sequence();
            // If the battle menu is open, it is closed first and the skill menu opens 0.5 s later.
            // Otherwise the skill menu opens at once.
            if (Pin_RightDown.GetComponentInChildren<BattleMenu>() != null)
            {
                seq.AppendCallback(() => { CloseBattleMenu(); });
                seq.AppendInterval(0.5f);
            }
            seq.AppendCallback(() =>
            {
                mResLoader.LoadSync<GameObject>("SkillMenu").InstantiateWithParent(Pin_RightDown).GetComponent<SkillMenu>().Init();
            });
        }
        public void CloseSkillMenu()
        {
            // Requires a SkillMenu under Pin_RightDown; otherwise the lookup returns null.
            Pin_RightDown.GetComponentInChildren<SkillMenu>().CloseSelf();
        }
        public void OpenPetTeam(System.Action<btn_PetView_2> InitAction, System.Action<int> clickAction)
        {
            // Wraps the caller's actions: the first runs for each team button and the second
            // receives the clicked index.
            mResLoader.LoadSync<GameObject>("PetTeam").InstantiateWithParent(Pin_Center).GetComponent<PetTeam>().Init((b) =>
            {
                InitAction(b);
            }, (index) =>
            {
                clickAction(index);
            });
        }
        public void ClosePetTeam()
        {
            // Requires a PetTeam under Pin_Center; otherwise the lookup returns null.
            Pin_Center.GetComponentInChildren<PetTeam>().CloseSelf();
        }
        public void OpenItemMenu()
        {
            mResLoader.LoadSync<GameObject>("ItemMenu").InstantiateWithParent(Pin_Center).GetComponent<ItemMenu>().Init();
        }
        public void CloseItemMenu()
        {
            // Requires an ItemMenu under Pin_Center; otherwise the lookup returns null.
            Pin_Center.GetComponentInChildren<ItemMenu>().CloseSelf();
        }


        public UIBattlePanelData Data
        {
            get { return mData; }
        }

        private UIBattlePanelData mPrivateData = null;
        /// <summary>
        /// Reading creates a default instance on demand, so Data is never null. Writing also
        /// updates the base mUIData.
        /// </summary>
        private UIBattlePanelData mData
        {
            get
            {
                return mPrivateData ?? (mPrivateData = new UIBattlePanelData());
            }

            set
            {
                mUIData = value;
                mPrivateData = value;
            }
        }

        protected override void ClearUIComponents()
        {
            bg = null;
            Pin_Pet = null;
            Pin_Player = null;
            Pin_Enemy = null;
            Pin_RightDown = null;
            Pin_Right = null;
            Pin_Left = null;
            Pin_Center = null;
            // Clears mUIData as well. A later read of Data would return a fresh default instance.
            mData = null;
        }
    }
}
