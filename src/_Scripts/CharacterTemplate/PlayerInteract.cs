/*
 * Tracks interactable triggers that overlap the player's focus collider and picks the one with the
 * highest Sort as the current focus. It then routes input and animation events to that focus's
 * interaction handler. Trigger enter and exit callbacks and the plot selector change the candidate
 * list, and every such change calls UpDateInteractTrigger to refresh the focus, its tip options
 * and the highlights. Press events and Spine keyframes run one-shot actions only when the focus's
 * tips carry the matching option flag, while Update polls held keys for Work, Collect and Cancel
 * and turns the focus collider toward the mouse or the move direction.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using QFramework;
using Spine;
using UnityEngine;
using UnityEngine.InputSystem;
using Event = Spine.Event;

namespace Torvibex
{
    /// <summary>
    /// 本脚本挂载在FocusEntity,控制玩家互动
    /// </summary>
    public class PlayerInteract : MonoBehaviour
    {
        [SerializeField] private float InteractFocusRadius = 0.75f;
        [SerializeField] private Vector2 mOffSet = new(0, 0.5f);
        /// <summary>
        /// The trigger that actions are sent to; null when nothing is focused, and set or cleared
        /// by UpDateInteractTrigger and ClearAllInteractTrigger.
        /// </summary>
        private InteractTrigger mCurFocus;
        private readonly List<InteractTrigger> mInteractTriggers = new();
        /// <summary>
        /// Option list taken from the focus's GetInteractType; flag tests on it gate every action,
        /// and the hold-time counters of its entries are reset on key release.
        /// </summary>
        private List<InteractTips> mInteractTips = new();
        private PlayerInputHandler mPlayerInputHandler;
        private PlayerAnimation mPlayerAnimation;
        private PlayerState mPlayerState;
        private Transform mInteractFocus;
        private PlotSelector mPlotSelector;
        public InteractTrigger CurrentFocus => mCurFocus;
        public List<InteractTrigger> InteractTriggers => mInteractTriggers;
        public List<InteractTips> InteractTips => mInteractTips;
        public Transform InteractFocus => mInteractFocus;
        public PlotSelector PlotSelector => mPlotSelector;

        #region Init

        /// <summary>
        /// Allocated in Start and recycled in OnDestroy.
        /// </summary>
        private ResLoader mResLoader;
        private GameObject mPlotSelectorPrefab;

        void Start()
        {
            mPlayerInputHandler = Player.Instance.PlayerInputHandler;
            mPlayerAnimation = Player.Instance.PlayerAnimation;
            mPlayerState = Player.Instance.PlayerState;
            // Requires a child named "InteractFocus" with a BoxCollider2D; without it the event
            // registrations below throw.
            mInteractFocus = transform.Find("InteractFocus");
            mResLoader = ResLoader.Allocate();
            // Loaded once here so CreatePlotSelector can instantiate it later, which means
            // CreatePlotSelector only works after Start has run.
            mPlotSelectorPrefab = mResLoader.LoadSync<GameObject>("PlotSelector");

            #region 事件注册

            //范围内判断可交互物体，添加到可交互物体集合
            mInteractFocus.GetComponent<BoxCollider2D>()
                .OnTriggerEnter2DEvent(
                    collision =>
                    {
                        // Colliders without an InteractTrigger, or whose trigger returns no
                        // handler, are ignored.
                        InteractTrigger trigger = collision.gameObject.GetComponent<InteractTrigger>();
                        if (trigger == null || trigger.GetCanInteract() == null) return;
                        // Add does not look for an existing entry, while the exit handler removes
                        // a single occurrence.
                        mInteractTriggers.Add(trigger);
                        UpDateInteractTrigger();
                    }
                )
                .UnRegisterWhenGameObjectDestroyed(gameObject);

            //判断可交互物体是否离开范围，并从列表移除
            mInteractFocus.GetComponent<BoxCollider2D>()
                .OnTriggerExit2DEvent(
                    collision =>
                    {
                        InteractTrigger trigger = collision.gameObject.GetComponent<InteractTrigger>();
                        if (trigger == null || trigger.GetCanInteract() == null) return;
                        // Exits of triggers that were never added are ignored, so their highlight
                        // is left untouched.
                        if (!mInteractTriggers.Contains(trigger)) return;

                        //并禁止高亮显示
                        trigger.GetCanInteract().SwitchInteractEffect(false, trigger);
                        //离开后移除列表
                        mInteractTriggers.Remove(trigger);
                        UpDateInteractTrigger();
                    })
                .UnRegisterWhenGameObjectDestroyed(gameObject);

            //事件绑定交互按键
            //点击交互按键时触发交互
            mPlayerInputHandler.OnInteractPerformed +=
                () =>
                {
                    // Each input handler acts only when there is a focus and it exposes at least
                    // one tip.
                    if (mCurFocus == null || mInteractTips.Count <= 0) return;
                    // InteractionOptions is tested as bit flags, so one tip can carry several
                    // options at once.
                    if (mInteractTips.FindIndex(t => (t.InteractionOptions & InteractionOptions.Interact) != 0) == -1)
                        return;

                    // The global event goes out before Interact runs, so listeners see the focus
                    // key before the interaction takes effect.
                    TypeEventSystem.Global.Send<InteractTriggerEvent>(new InteractTriggerEvent { Key = mCurFocus.Key });
                    mCurFocus.GetCanInteract().Interact(Player.Instance.gameObject);
                };

            //长按取消交互按键时关闭互动进度条
            mPlayerInputHandler.OnInteractCanceled +=
                () =>
                {
                    if (mCurFocus == null || mInteractTips.Count <= 0) return;
                    int interactOptionsIndex =
                        mInteractTips.FindIndex(t => (t.InteractionOptions & InteractionOptions.Work) != 0);
                    if (interactOptionsIndex == -1) return;
                    // Releasing the key resets the Work tip's timer, so the next hold starts again
                    // from zero.
                    mInteractTips[interactOptionsIndex].CurHoldTime = 0;
                };
            //点击细节按键时触发详情
            mPlayerInputHandler.OnDetailPerformed +=
                () =>
                {
                    if (mCurFocus == null || mInteractTips.Count <= 0) return;
                    if (mInteractTips.FindIndex(t => (t.InteractionOptions & InteractionOptions.Details) != 0) == -1)
                        return;

                    mCurFocus.GetCanInteract()
                        .Details(Player.Instance.gameObject);
                };
            //松开取消按键时关闭交互进度条
            mPlayerInputHandler.OnCancelCanceled +=
                () =>
                {
                    if (mCurFocus == null || mInteractTips.Count <= 0) return;
                    int interactOptionsIndex =
                        mInteractTips.FindIndex(t => (t.InteractionOptions & InteractionOptions.Cancel) != 0);
                    if (interactOptionsIndex == -1) return;
                    mInteractTips[interactOptionsIndex].CurHoldTime = 0;
                };
            //事件绑定动画关键帧
            mPlayerAnimation.OnCharacterSpineEvent +=
                (track, e) =>
                {
                    // Only the "Hit" and "Work_Fish" keyframes call Collect; holding the key only
                    // switches the state to Collect, and the animation beat performs the
                    // collection.
                    if (e.Data.Name != "Hit" && e.Data.Name != "Work_Fish") return;
                    if (mCurFocus == null || mInteractTips.Count <= 0) return;
                    if (mInteractTips.FindIndex(t => (t.InteractionOptions & InteractionOptions.Collect) != 0) == -1)
                        return;

                    mCurFocus.GetCanInteract().Collect(Player.Instance.gameObject);
                };
            #endregion
        }

        #endregion

        #region Update

        /// <summary>
        /// Held keys are handled before the focus turns, so this frame's action uses last frame's
        /// focus.
        /// </summary>
        void Update()
        {
            HoldKeyHandle();
            UpdateFocus();
        }

        #endregion

        #region OnDestroy

        private void OnDestroy()
        {
            // Guards against OnDestroy running when Start never allocated the loader.
            if (mResLoader == null) return;
            mPlotSelectorPrefab = null;
            mResLoader.Recycle2Cache();
            mResLoader = null;
        }

        #endregion

        #region Public

        /// <summary>
        /// 根据排序不断更新焦点以及交互提示
        /// </summary>
        public void UpDateInteractTrigger()
        {
            var curStatus = mPlayerState.PlayerStatusFsm.CurrentStateId;
            // During Work, Collect or Cancel the focus is locked: no re-sorting happens, so a
            // higher-priority trigger entering mid-action cannot take over. The focus is dropped
            // only if it has left the list.
            if (curStatus == PlayerStatus.Work || curStatus == PlayerStatus.Collect || curStatus == PlayerStatus.Cancel)
            {
                if (mCurFocus != null && !mInteractTriggers.Contains(mCurFocus))
                {
                    UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
                    mCurFocus = null;
                    mInteractTips.Clear();
                }

                return;
            }

            // Sorts in descending order, e.g. Sort values 2 and 5 put the 5 first; List.Sort is
            // not stable, so ties can come out in any order.
            mInteractTriggers.Sort((a, b) => b.Sort.CompareTo(a.Sort));
            if (mInteractTriggers.Count <= 0)
            {
                UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
                mCurFocus = null;
                mInteractTips.Clear();
                return;
            }

            InteractTrigger curFocus = mInteractTriggers.First();
            // An unchanged focus keeps its tips and highlights as they are.
            if (curFocus == mCurFocus) return;
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            mCurFocus = curFocus;
            mInteractTips = mCurFocus.GetCanInteract().GetInteractType();
            // Highlights the focus and switches the effect off for every other candidate.
            foreach (InteractTrigger trigger in mInteractTriggers)
                trigger.GetCanInteract().SwitchInteractEffect(trigger == mCurFocus, trigger);
        }

        /// <summary>
        /// 清空当前附近可交互物品
        /// </summary>
        public void ClearAllInteractTrigger()
        {
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            foreach (var trigger in mInteractTriggers) trigger.GetCanInteract().SwitchInteractEffect(false, trigger);
            // Forcing Idle stops an ongoing hold action; the candidate list is kept, so the next
            // update can choose a focus again.
            if (mPlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Idle)
                mPlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Idle);
            mCurFocus = null;
            mInteractTips.Clear();
        }

        #endregion

        #region Private
        /// <summary>
        /// 长按触发关键帧
        /// </summary>
        private void HoldKeyHandle()
        {
            // Runs every frame while the interact key is held.
            if (mPlayerInputHandler.InteractIsPressed && mCurFocus != null && mInteractTips.Count > 0)
            {
                ///玩家活力耗尽时禁止长按触发交互部分
                if (Architecture<Game>.Interface.GetModel<PlayerModel>().PlayerCurSTM <= 0)
                {
                    // With no stamina left, the state returns to Idle, the menu closes, the player
                    // is locked and speaks, and after 3 seconds the player is teleported to a safe
                    // scene.
                    if (mPlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Idle)
                        mPlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Idle);
                    UIKit.ClosePanel<UIEscMenuPanel>();
                    Player.Instance.LockPlayer(true);
                    mPlayerAnimation.Talk("我感觉有点不舒服..".Localized(), false);
                    var sequence = DOTween.Sequence();
                    sequence.AppendInterval(3f);
                    sequence.AppendCallback(() => { Architecture<Game>.Interface.GetSystem<SceneSystem>().TeleportToSafeScene(); });
                    return;
                }

                // Work is checked before Collect, so a tip list holding both flags never reaches
                // the Collect branch.
                int workIndex =
                    mInteractTips.FindIndex(t => (t.InteractionOptions & InteractionOptions.Work) != 0);

                // With NeedHoldTime 0, Work is called on every frame the key is held; otherwise it
                // is called only on frames where HasHoldComplete returns true.
                if (workIndex != -1)
                {
                    if (mPlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Work)
                        mPlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Work);
                    /// 需要长按
                    if (mInteractTips[workIndex].NeedHoldTime > 0)
                    {
                        //未达成长按
                        if (!mInteractTips[workIndex].HasHoldComplete()) return;
                    }

                    mCurFocus.GetCanInteract().Work(Player.Instance.gameObject);
                    return;
                }

                int collectIndex =
                    mInteractTips.FindIndex(t => (t.InteractionOptions & InteractionOptions.Collect) != 0);
                // Collect only switches the state here; the Spine keyframe handler in Start makes
                // the actual Collect call.
                if (collectIndex != -1)
                {
                    if (mPlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Collect)
                        mPlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Collect);
                    return;
                }
            }

            // Reached only when the interact branch did not return, e.g. the key is not held or
            // the tips have neither a Work nor a Collect flag.
            if (mPlayerInputHandler.CancelIsPressed && mCurFocus != null && mInteractTips.Count > 0)
            {
                if (mInteractTips is not { Count: > 0 }) return;
                // The state switches to Cancel even when no tip carries the Cancel flag.
                if (mPlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Cancel)
                    mPlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Cancel);
                int cancelIndex =
                    mInteractTips.FindIndex(t => (t.InteractionOptions & InteractionOptions.Cancel) != 0);
                if (cancelIndex == -1) return;

                //未达成长按
                if (!mInteractTips[cancelIndex].HasHoldComplete()) return;
                mCurFocus.GetCanInteract().Cancel(Player.Instance.gameObject);
            }
        }

        /// <summary>
        /// 不断更新交互焦点
        /// </summary>
        public void UpdateFocus()
        {
            //玩家禁止操控时返回
            if (!mPlayerInputHandler.Enabled) return;
            // The focus direction is frozen during Collect and Work so the target cannot change
            // mid-action. Move input is applied after the mouse, so when both change in one frame
            // the movement direction wins.
            if (mPlayerState.PlayerStatusFsm.CurrentStateId is PlayerStatus.Collect or PlayerStatus.Work) return;

            //鼠标移动时=》转向鼠标互动
            if (mPlayerInputHandler.MouseDelta != Vector2.zero)
                SetInteractFocusRotation(Camera.main.ScreenToWorldPoint(Mouse.current.position.ReadValue()).ToVector2() -
                                         mInteractFocus.transform.position.ToVector2());

            //有移动输入时=》朝着移动方向互动
            if (mPlayerInputHandler.MoveInput != Vector2.zero)
                SetInteractFocusRotation(mPlayerInputHandler.MoveInput);
        }

        public void SetInteractFocusRotation(Vector2 dir)
        {
            if (dir == Vector2.zero) return;

            // Atan2 yields -180..180 degrees, e.g. (0,1) gives 90 and (-1,-1) gives -135.
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            angle = NormalizeAndSnapAngle(angle);
            mInteractFocus.transform.rotation = Quaternion.Euler(0, 0, angle);
            
            // The z angle is read back from the transform and passed to Flip, so the animation
            // faces the same way as the focus.
            mPlayerAnimation.Flip(mInteractFocus.transform.localEulerAngles.z);
        }

        /// <summary>
        /// Maps the Atan2 range into 0..360, e.g. -135 becomes 225; one add or subtract is enough
        /// for that range.
        /// </summary>
        private float NormalizeAndSnapAngle(float angle)
        {
            if (angle < 0)
                angle += 360f;
            else if (angle >= 360f)
                angle -= 360f;
            
            return angle;
        }

        /// <summary>
        /// Adds the selector's own InteractFocus as a candidate, so it competes for focus by Sort
        /// like any other trigger.
        /// </summary>
        public void CreatePlotSelector(Vector2 size, Vector2 gridSzie,
            List<InteractionOptionBuildConfig> configs)
        {
            mPlotSelector = Instantiate(mPlotSelectorPrefab).GetComponent<PlotSelector>()
                .InitializeIndicator(size, gridSzie, configs);
            mInteractTriggers.Add(mPlotSelector.InteractFocus);
            UpDateInteractTrigger();
        }

        /// <summary>
        /// Expects a selector created by CreatePlotSelector. It is removed from the list before
        /// being destroyed, and the refresh then drops it from focus.
        /// </summary>
        public void RemovePlotSelector()
        {
            mInteractTriggers.Remove(mPlotSelector.InteractFocus);
            mPlotSelector.gameObject.DestroySelfGracefully();
            mPlotSelector = null;
            UpDateInteractTrigger();
        }

        #endregion
    }
}
