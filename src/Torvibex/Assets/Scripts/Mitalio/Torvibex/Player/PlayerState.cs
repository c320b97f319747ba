/*
 * Drives the player's per-frame status: a state machine picks the animation and which input is
 * allowed for idling, moving, working, collecting, eating, interacting and cancelling. Alongside
 * it, stamina is spent while sprinting and regained over time or while standing still, and
 * fatigue, sprint blocking and overweight flags are kept up to date. Start must run first: it
 * takes the sibling components from Player.Instance, restores the saved scene position, reads the
 * bare-hand config, subscribes to stamina changes and then builds the state machine before the
 * weight check. Each Update, unless the player is locked, runs the pedometer, stamina upkeep and
 * then the state machine.
 */
using System;
using cfg.dialogue;
using Spine.Unity;
using UnityEngine;
using QFramework;
using Sequence = DG.Tweening.Sequence;

namespace Torvibex
{
    public class PlayerState : MonoBehaviour
    {
        #region 属性

        [SerializeField] private float mWorkSpeedByTool = 1;                 //使用工具工作时工作速度
        [SerializeField] private float mExpendStaminaPerSecond = 1;         //使用工具工作时每秒消耗的体力值
        [SerializeField] private float mExpenddurabilityPerSecond = 1;      //使用工具工作时每秒消耗的工具耐久值
        [SerializeField] private float mWorkSpeedByHand = 1;                 //徒手工作时工作速度
        [SerializeField] private float mExpendStaminaPerSecondByHand = 1;   //徒手工作时每秒消耗的体力值
        [SerializeField] private bool mIsOverWeight;                          //是否超重
        [SerializeField] private bool mIsFatigue;                              //是否疲劳
        [SerializeField] private bool mIsAutoRecoverSTM = true;              //是否自动恢复体力值
        [SerializeField] private float mIdleTime;                              //站立时间
        /// <summary>
        /// Holds the states registered in InitPlayerFsm and is exposed through PlayerStatusFsm.
        /// </summary>
        private FSM<PlayerStatus> mFsm = new FSM<PlayerStatus>();
        private InventoryItemData mItem;                                      //手持物品
        private PlayerInputHandler mPlayerInputHandler;
        private PlayerAnimation mPlayerAnimation;
        private PlayerInteract mPlayerInteract;
        private PlayerMovement mPlayerMovement;
        /// <summary>
        /// Allocated in Start and handed back in OnDestroy.
        /// </summary>
        private ResLoader mResLoader;

        // 计步器相关字段
        public event Action OnValidStep; // 有效脚步事件
        /// <summary>
        /// Never set before the first step, so it starts at the origin: the first unlocked frame
        /// with the player more than MoveThreshold from the origin raises one OnValidStep.
        /// </summary>
        private Vector3 _lastPosition;   // 上次记录脚步时的位置
        
        [SerializeField] private bool mIsSprintBlocked;             // 是否因疲劳禁止疾跑
        private float mSprintCostTimer;                             // 疾跑消耗计时器
        private float mIdleRecoverTimer;                            // 站立恢复计时器
        /// <summary>
        /// Compared against the distance between transform positions, so it is in the same units as
        /// transform.position.
        /// </summary>
        private float MoveThreshold = 1f; // 像素步长阈值

        /// <summary>
        /// 手持物品
        /// </summary>
        public InventoryItemData HandheldItem => mItem;

        /// <summary>
        /// 玩家状态机
        /// </summary>
        public FSM<PlayerStatus> PlayerStatusFsm => mFsm;

        /// <summary>
        /// 是否超重
        /// </summary>
        public bool IsOverWeight => mIsOverWeight;

        /// <summary>
        /// 是否疲劳
        /// </summary>
        public bool IsFatigue => mIsFatigue;

        /// <summary>
        /// 是否禁止疾跑
        /// </summary>
        public bool IsSprintBlocked => mIsSprintBlocked;
        #endregion

        #region 方法

        private void Start()
        {
            // These references are only read later, so Player.Instance must already hold its
            // components when Start runs.
            mPlayerInputHandler = Player.Instance.PlayerInputHandler;
            mPlayerAnimation = Player.Instance.PlayerAnimation;
            mPlayerInteract = Player.Instance.PlayerInteract;
            mPlayerMovement = Player.Instance.PlayerMovement;
            mResLoader = ResLoader.Allocate();

            // The saved X and Y scene position are read from game state flags and applied before
            // anything else reads the player's position.
            float curScenePositionX = Game.Interface.SendQuery(new Query_GetGameStateFlag<float>()
                { Key = ConfigModel.Flag_PlayerModel_CurrutScenePositionX });
            float curScenePositionY = Game.Interface.SendQuery(new Query_GetGameStateFlag<float>()
                { Key = ConfigModel.Flag_PlayerModel_CurrutScenePositionY });
            gameObject.Position(curScenePositionX, curScenePositionY);

            ConfigModel configModel = Game.Interface.GetModel<ConfigModel>();
            // float.Parse throws on text that is not a number, so both config entries must hold
            // plain numeric strings.
            mWorkSpeedByHand = float.Parse(configModel.GetTable().TBCommon
                .DataMap["Base_Player_WorkLord_PerSecond"].Value);
            mExpendStaminaPerSecondByHand = float.Parse(configModel.GetTable().TBCommon
                .DataMap["Base_Player_Expend_STM_PerSecond"].Value);

            PlayerModel playerModel = Game.Interface.GetModel<PlayerModel>();
            // Fatigue uses a strict less-than against the same threshold that sprint blocking
            // checks with less-or-equal: with max 100, threshold 0.2 and current 20, the ratio 0.2
            // leaves the player not fatigued but sprint blocked.
            mIsFatigue = (playerModel.PlayerCurSTM / playerModel.PlayerMaxSTM) <
                         ConfigModel.PlayerAttr_SprintSTMThreshold;
            TypeEventSystem.Global.Register<GameStateChangedEvent>(eventData =>
            {
                // Only changes to the current stamina flag matter here; every other game state
                // change is ignored.
                if (eventData.Flag != ConfigModel.Flag_PlayerModel_PlayerCurSTM)
                    return;

                mIsFatigue = (playerModel.PlayerCurSTM / playerModel.PlayerMaxSTM) <
                             ConfigModel.PlayerAttr_SprintSTMThreshold;

                // The line is spoken on every stamina change while the player stays fatigued, not
                // only when fatigue begins.
                if (mIsFatigue)
                {
                    mPlayerAnimation.Talk("I need to rest...".Localized());
                }

                UpdateSprintBlockState();
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
            InitPlayerFsm();
            // Runs after InitPlayerFsm so the machine is already in Idle when the Move check
            // inside the weight update reads the current state.
            UpdatePlayerWeightState();
        }
        
        private void Update()
        {
            // While the player is locked, no steps are counted, no stamina changes and the state
            // machine does not update.
            if (Player.Instance.HasLock)
            {
                return;
            }

            UpdatePedometer();
            RecoverSTM();
            UpdateSprintSTM();
            // Stamina upkeep runs before the state machine update, so idle recovery sees the state
            // left by the previous frame.
            UpdateIdleSTMRecover();

            mFsm.Update();
        }

        private void OnDestroy()
        {
            if (mResLoader != null)
            {
                // Nulling the loader after recycling stops a second OnDestroy from recycling it
                // again.
                mResLoader.Recycle2Cache();
                mResLoader = null;
            }
        }


        /// <summary>
        /// 初始化玩家状态机
        /// </summary>
        private void InitPlayerFsm()
        {
            //站立状态
            mFsm.State(PlayerStatus.Idle)
                .OnCondition(() => true)
                .OnEnter(() =>
                {
                    // Resetting the recovery timer on entry makes standing-still recovery wait a
                    // full interval after each return to Idle.
                    mIdleTime = 0;
                    mIdleRecoverTimer = 0;
                    mPlayerAnimation.SetAnimation("Idle");
                })
                .OnExit(() => { })
                .OnUpdate(() =>
                {
                    mIdleTime += Time.deltaTime;
                    // After 10 seconds of standing, the one-shot Idle_1 animation plays and the
                    // count restarts, so it repeats every 10 seconds while idle.
                    if (mIdleTime >= 10)
                    {
                        mIdleTime = 0;
                        mPlayerAnimation.SetAnimation("Idle_1", false);
                    }
                });
            //移动状态
            mFsm.State(PlayerStatus.Move)
                .OnCondition(() => true)
                .OnEnter(() =>
                {
                    // The running flag is cached so OnUpdate only calls SetAnimation when running
                    // starts or stops, not on every frame.
                    mLastWasRunning = mPlayerMovement.IsSprinting && !mIsOverWeight && !mIsFatigue;
                    mPlayerAnimation.SetAnimation(mLastWasRunning ? "Run" : "Walk");
                })
                .OnExit(() => { })
                .OnUpdate(() => {
                    // Running needs sprint input and neither overweight nor fatigue; the sprint
                    // block flag is not part of this test.
                    bool isRunning = mPlayerMovement.IsSprinting && !mIsOverWeight && !mIsFatigue;
                    if (isRunning != mLastWasRunning)
                    {
                        mLastWasRunning = isRunning;
                        mPlayerAnimation.SetAnimation(isRunning ? "Run" : "Walk");
                    }
                });
            //工作状态
            mFsm.State(PlayerStatus.Work)
                .OnCondition(() => true)
                .OnEnter(() =>
                {
                    // Only the Direction and Detail actions are disabled, so the interact release
                    // that ends this state can still be read.
                    mPlayerInputHandler.Controls.GamePlay.Direction.Disable();
                    mPlayerInputHandler.Controls.GamePlay.Detail.Disable();
                    // CurrentFocus must be set when this state is entered, because the animation
                    // name comes from the focused object's interaction data.
                    mPlayerAnimation.SetAnimation(mPlayerInteract.CurrentFocus.GetCanInteract()
                        .GetInteractAnimationName(InteractionOptions.Work));
                })
                .OnExit(() =>
                {
                    mPlayerInputHandler.Controls.GamePlay.Direction.Enable();
                    mPlayerInputHandler.Controls.GamePlay.Detail.Enable();
                })
                .OnUpdate(() =>
                {
                    if (mPlayerInputHandler.InteractReleased && mFsm.CurrentStateId != PlayerStatus.Idle)
                    {
                        mFsm.ChangeState(PlayerStatus.Idle);
                    }
                });
            //收集状态
            mFsm.State(PlayerStatus.Collect)
                .OnCondition(() => true)
                .OnEnter(() =>
                {
                    mPlayerInputHandler.Controls.GamePlay.Direction.Disable();
                    mPlayerInputHandler.Controls.GamePlay.Detail.Disable();
                    // The tool sprite is shown only when the held item's ID is in the tool table;
                    // the icon comes from the item table, so a tool ID must also exist there.
                    if (mItem != null && Game.Interface.GetModel<ConfigModel>().GetTable().TbTool.DataMap
                            .ContainsKey(mItem.ItemID))
                    {
                        mPlayerAnimation.ShowTool(true);
                        var iconName = Game.Interface.GetModel<ConfigModel>().GetTable().TbItem
                            .DataMap[mItem.ItemID].Icon;
                        mPlayerAnimation.SetToolSprite(iconName);
                    }
                    else
                    {
                        mPlayerAnimation.ShowTool(false);
                    }

                    mPlayerAnimation.SetAnimation(mPlayerInteract.CurrentFocus.GetCanInteract()
                        .GetInteractAnimationName(InteractionOptions.Collect));
                })
                .OnExit(() =>
                {
                    mPlayerInputHandler.Controls.GamePlay.Direction.Enable();
                    mPlayerInputHandler.Controls.GamePlay.Detail.Enable();
                })
                .OnUpdate(() =>
                {
                    if (mPlayerInputHandler.InteractReleased && mFsm.CurrentStateId != PlayerStatus.Idle)
                    {
                        mFsm.ChangeState(PlayerStatus.Idle);
                    }
                });
            //吃东西状态
            mFsm.State(PlayerStatus.Eat)
                .OnCondition(() => false)
                .OnEnter(() =>
                {
                    // Unlike Work and Collect, every control is turned off, and OnExit turns them
                    // all back on.
                    mPlayerInputHandler.SetControlsEnabled(false);
                    mPlayerAnimation.SetAnimation("Eat", false);
                    // The one-second delay is started on this component and then returns the
                    // machine to Idle, which runs OnExit and restores input.
                    ActionKit.Delay(1, () => { mFsm.ChangeState(PlayerStatus.Idle); })
                        .Start(this);
                })
                .OnExit(() => { mPlayerInputHandler.SetControlsEnabled(true); })
                .OnUpdate(() => { });
            //交互状态 
            mFsm.State(PlayerStatus.Interact)
                .OnCondition(() => true)
                .OnEnter(() =>
                {
                    mPlayerInputHandler.SetControlsEnabled(false);
                    mPlayerAnimation.SetAnimation(mPlayerInteract.CurrentFocus.GetCanInteract()
                        .GetInteractAnimationName(InteractionOptions.Interact), false);
                    ActionKit.Delay(1, () => { mFsm.ChangeState(PlayerStatus.Idle); })
                        .Start(this);
                })
                .OnExit(() => { mPlayerInputHandler.SetControlsEnabled(true); })
                .OnUpdate(() => { });
            //取消交互状态
            mFsm.State(PlayerStatus.Cancel)
                .OnCondition(() => true)
                .OnEnter(() =>
                {
                    mPlayerInputHandler.Controls.GamePlay.Direction.Disable();
                    mPlayerInputHandler.Controls.GamePlay.Detail.Disable();
                    mPlayerAnimation.SetAnimation(mPlayerInteract.CurrentFocus.GetCanInteract()
                        .GetInteractAnimationName(InteractionOptions.Cancel));
                })
                .OnExit(() =>
                {
                    mPlayerInputHandler.Controls.GamePlay.Direction.Enable();
                    mPlayerInputHandler.Controls.GamePlay.Detail.Enable();
                })
                .OnUpdate(() =>
                {
                    // Cancel ends on the cancel button's release, whereas Work and Collect end on
                    // the interact release.
                    if (mPlayerInputHandler.CancelReleased && mFsm.CurrentStateId != PlayerStatus.Idle)
                    {
                        mFsm.ChangeState(PlayerStatus.Idle);
                    }
                });

            // The machine starts in Idle, so CurrentStateId is Idle as soon as InitPlayerFsm
            // returns.
            mFsm.StartState(PlayerStatus.Idle);
        }

        public void UpdatePedometer()
        {
            // This check repeats the one in Update because the method is public and may be called
            // from elsewhere.
            if (Player.Instance.HasLock)
            {
                return;
            }

            // 每帧记录有效脚步
            if (Vector3.Distance(transform.position, _lastPosition) > MoveThreshold)
            {
                OnValidStep?.Invoke();
                _lastPosition = transform.position;
            }
        }

        public void RecoverSTM()
        {
            var playerModel = Game.Interface.GetModel<PlayerModel>();
            // Nothing is sent when auto recovery is off, the recovery rate is zero or stamina is
            // already at its maximum.
            if (mIsAutoRecoverSTM && playerModel.PlayerKeepRecoverSTMValue != 0)
            {
                if (playerModel.PlayerCurSTM < playerModel.PlayerMaxSTM)
                {
                    Game.Interface.SendCommand(new Command_SetPlayerCurSTM()
                    {
                        Value = playerModel.PlayerKeepRecoverSTMValue * Time.deltaTime
                    });
                }
            }
        }

        /// <summary>
        /// 疾跑体力消耗
        /// </summary>
        private void UpdateSprintSTM()
        {
            // Only sprint input is checked here, not the overweight or fatigue flags that decide
            // the Run animation.
            if (!mPlayerMovement.IsSprinting) return;

            mSprintCostTimer += Time.deltaTime;
            if (mSprintCostTimer >= ConfigModel.PlayerAttr_SprintSTMCostInterval)
            {
                // Subtracting the interval keeps the remainder: with a 0.5 s interval, frames of
                // 0.3 s and 0.3 s reach 0.6, charge once and leave 0.1; at most one cost is
                // charged per frame.
                mSprintCostTimer -= ConfigModel.PlayerAttr_SprintSTMCostInterval;
                Game.Interface.SendCommand(new Command_SetPlayerCurSTM()
                {
                    Value = -ConfigModel.PlayerAttr_SprintSTMCost
                });
            }
        }

        /// <summary>
        /// 待机体力恢复（状态机为Idle时有效）
        /// </summary>
        private void UpdateIdleSTMRecover()
        {
            var playerModel = Game.Interface.GetModel<PlayerModel>();
            if (mFsm.CurrentStateId != PlayerStatus.Idle)
            {
                // Leaving Idle clears progress, so recovery only comes from an unbroken stretch of
                // standing.
                mIdleRecoverTimer = 0;
                return;
            }

            if (playerModel.PlayerCurSTM >= playerModel.PlayerMaxSTM) return;

            mIdleRecoverTimer += Time.deltaTime;
            if (mIdleRecoverTimer >= ConfigModel.PlayerAttr_IdleSTMRecoverInterval)
            {
                // This uses the same remainder carry as sprint cost, giving one fixed recovery
                // amount per full interval.
                mIdleRecoverTimer -= ConfigModel.PlayerAttr_IdleSTMRecoverInterval;
                Game.Interface.SendCommand(new Command_SetPlayerCurSTM()
                {
                    Value = ConfigModel.PlayerAttr_IdleSTMRecover
                });
                // 恢复后检查疾跑解禁
                UpdateSprintBlockState();
            }
        }

        /// <summary>
        /// 检查疾跑解禁条件（体力恢复到阈值以上）
        /// </summary>
        private void UpdateSprintBlockState()
        {
            var playerModel = Game.Interface.GetModel<PlayerModel>();
            // The previous flag is kept so the warning is spoken only on the change from unblocked
            // to blocked while the player is sprinting.
            bool wasBlocked = mIsSprintBlocked;

            mIsSprintBlocked = (playerModel.PlayerCurSTM / playerModel.PlayerMaxSTM) <=
                               ConfigModel.PlayerAttr_SprintSTMThreshold;

            if (!wasBlocked && mIsSprintBlocked && mPlayerMovement.IsSprinting)
            {
                mPlayerAnimation.Talk("我跑不动了，需要恢复体力".Localized());
            }
        }

        /// <summary>
        /// 获得玩家当前的工作速度
        /// </summary>
        /// <returns></returns>
        public float GetWorkSpeed(bool byHand = false)
        {
            var playerModel = Game.Interface.GetModel<PlayerModel>();
            // The short-circuit means GetInfoData is only called on a non-null item; having no
            // item, holding a non-tool item or passing byHand all choose the bare-hand value.
            if (mItem == null || mItem.GetInfoData().ItemType != cfg.item.ItemType.TOOL || byHand)
            {
                // The speed-up value adds a fraction on top: a base of 1.5 with a bonus of 0.2
                // gives 1.5 * 1.2 = 1.8.
                return mWorkSpeedByHand * (1 + playerModel.PlayerWorkSpeedUpValue);
            }

            return mWorkSpeedByTool * (1 + playerModel.PlayerWorkSpeedUpValue);
        }

        /// <summary>
        /// 获得玩家工作时每秒消耗的体力值
        /// </summary>
        /// <returns></returns>
        public float GetExpendStaminaPerSecond(bool byHand = false)
        {
            var playerModel = Game.Interface.GetModel<PlayerModel>();
            if (mItem == null || mItem.GetInfoData().ItemType != cfg.item.ItemType.TOOL || byHand)
            {
                // The derate value takes off a fraction: 2 per second with 0.25 derate gives 1.5,
                // and a derate of 1 gives 0.
                return mExpendStaminaPerSecondByHand * (1 - playerModel.PlayerSTMExpendDerateValue);
            }

            return mExpendStaminaPerSecond * (1 - playerModel.PlayerSTMExpendDerateValue);
        }

        /// <summary>
        /// 获得玩家工作时每秒消耗的工具耐久值
        /// </summary>
        /// <returns></returns>
        public float GetExpenddurabilityPerSecond(bool byHand = false)
        {
            if (mItem == null || mItem.GetInfoData().ItemType != cfg.item.ItemType.TOOL || byHand)
            {
                // Bare-hand work wears no tool, so the cost is zero.
                return 0;
            }

            return mExpenddurabilityPerSecond;
        }

        /// <summary>
        /// 更新玩家重量状态
        /// </summary>
        public void UpdatePlayerWeightState()
        {
            InventorySystem inventorySystem = Game.Interface.GetSystem<InventorySystem>();

            // 计算总重量
            float totalWeight = 0f;
            // The bag, shortcut bar and pointer containers all count toward carried weight.
            totalWeight += inventorySystem.GetContainerWeight(ConfigModel.ContainerDataID_Bag);
            totalWeight += inventorySystem.GetContainerWeight(ConfigModel.ContainerDataID_ShortcutBar);
            totalWeight += inventorySystem.GetContainerWeight(ConfigModel.ContainerDataID_Pointer);

            int bagMaxWeight = Game.Interface.SendQuery(new Query_GetGameStateFlag<int>()
                { Key = ConfigModel.Flag_PlayerModel_PlayerBagMaxWeight });

            //是否超重检查
            mIsOverWeight = totalWeight >= bagMaxWeight * ConfigModel.PlayerAttr_OverWeightThreshold;

            if (mFsm.CurrentStateId == PlayerStatus.Move)
            {
                // When moving, the animation is set right away and the cached flag is updated, so
                // Move's OnUpdate does not switch it again on the next frame.
                mLastWasRunning = mPlayerMovement.IsSprinting && !mIsOverWeight && !mIsFatigue;
                mPlayerAnimation.SetAnimation(mLastWasRunning ? "Run" : "Walk");
            }

            if (mIsOverWeight)
            {
                // The line is spoken on every call made while overweight, whether or not the state
                // just changed.
                mPlayerAnimation.Talk("I have too many items on me...".Localized());
            }
        }

        /// <summary>
        /// 设置玩家手持物品
        /// </summary>
        /// <param name="inventoryItemData"></param>
        public void SetHandHoldItem(InventoryItemData inventoryItemData)
        {
            // The held item decides which rates the work getters return and whether Collect shows
            // a tool sprite.
            mItem = inventoryItemData;
        }

        /// <summary>
        /// 设置玩家使用工具的工作速度
        /// </summary>
        ///  <param name="workSpeedByTool"></param>
        public void SetWorkSpeedByTool(float workSpeedByTool)
        {
            // This replaces the serialized default that GetWorkSpeed uses while a tool is held.
            mWorkSpeedByTool = workSpeedByTool;
        }

        /// <summary>
        /// 设置玩家使用工具工作时每秒消耗的体力值
        /// </summary>
        /// <param name="expendStaminaPerSecond"></param>
        public void SetExpendStaminaPerSecond(float expendStaminaPerSecond)
        {
            mExpendStaminaPerSecond = expendStaminaPerSecond;
        }

        /// <summary>
        /// 设置玩家使用工具工作时每秒消耗的工具耐久值
        /// </summary>
        /// <param name="expenddurabilityPerSecond"></param>
        public void SetExpenddurabilityPerSecond(float expenddurabilityPerSecond)
        {
            mExpenddurabilityPerSecond = expenddurabilityPerSecond;
        }

        /// <summary>
        /// 设置是否开启自动恢复体力值
        /// </summary>
        /// <param name="On"></param>
        public void SetAutoRecoverSTM(bool On)
        {
            // RecoverSTM reads this flag every frame, so the change takes effect on the next
            // Update.
            mIsAutoRecoverSTM = On;
        }

        // 当前状态缓存
        private bool mLastWasRunning;
        #endregion
    }
}
