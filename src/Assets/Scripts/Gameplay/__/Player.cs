/*
 * Hub component for the player character. It holds references to the sibling input, event,
 * movement, animation, interaction and state components, plus the physics and navigation
 * components. It also publishes itself through a static Instance, which other player scripts read
 * in their own Start. A counted lock pauses game time through a command and turns off input and
 * the current interaction targets while any lock is held. AutoMove runs as a coroutine that drives
 * the NavMeshAgent toward a point, then calls StopAutoMove on arrival, which disables the agent
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QFramework;
using UnityEngine.UI;
using DG.Tweening;

namespace Torvibex
{
    /// <summary>
    /// 玩家控制
    /// </summary>
    public class Player : ViewController, IController
    {
        /// <summary>
        /// 锁计数
        /// </summary>
        private int mLockCount = 0;

        public PlayerInputHandler PlayerInputHandler;
        public PlayerEventHandler PlayerEventHandler;
        public PlayerMovement PlayerMovement;
        public PlayerAnimation PlayerAnimation;
        public PlayerInteract PlayerInteract;
        public PlayerState PlayerState;

        public Rigidbody2D SelfRigidbody2D;
        public UnityEngine.AI.NavMeshAgent SelfNavMeshAgent;
        public CapsuleCollider2D SelfCapsuleCollider2D;


        /// <summary>
        /// 玩家实例
        /// </summary>
        public static Player Instance { get; private set; }

        /// <summary>
        /// 是否被锁
        /// </summary>
        public bool HasLock { get { return mLockCount > 0; } }

        private void Start()
        {
            // Instance is set in Start, so PlayerAnimation and PlayerAuidoHandler, which read it
            // in their own Start, depend on this Start running first.
            Instance = this;
            SelfNavMeshAgent.updateUpAxis = false;
            SelfNavMeshAgent.updateRotation = false;
            // The agent stays disabled until AutoMove needs it, and a speed of 1 is what AutoMove
            // keeps when it gets no positive speed.
            SelfNavMeshAgent.enabled = false;
            SelfNavMeshAgent.speed = 1;
            SelfCapsuleCollider2D.enabled = false;

            // The collider is off for the first frame and is switched back on by a one-frame
            // delayed action.
            ActionKit.DelayFrame(1, () =>
            {
                SelfCapsuleCollider2D.enabled = true;
            }).StartGlobal();
        }

        public void OnDestroy()
        {
            Instance = null;
        }

        /// <summary>
        /// 锁住角色
        /// </summary>
        /// <param name="on"></param>
        public void LockPlayer(bool on)
        {
            // Locks nest: two LockPlayer(true) calls followed by one LockPlayer(false) leave the
            // count at 1, so the player stays locked until every lock is released.
            mLockCount += on ? 1 : -1;
            // Extra unlock calls clamp at 0 instead of going negative, so a stray false cannot
            // cancel out a later true.
            mLockCount = Mathf.Max(mLockCount, 0);
            Debug.Log(mLockCount > 0 ? $"人物状态：锁定{mLockCount}" : $"人物状态：非锁定{mLockCount}");
            // Every call resends the time switch and the input state from the current count, so an
            // unlock while already at 0 still re-enables both.
            this.SendCommand(new Command_SetTimeSwitch() { On = mLockCount <= 0 }); // false时间停止
            PlayerInputHandler.SetControlsEnabled(mLockCount <= 0); // false锁定玩家
            // Both interaction targets are enabled only when no lock remains, and a null target is
            // skipped.
            if (PlayerInteract.InteractFocus != null)
            {
                PlayerInteract.InteractFocus.GetComponent<BoxCollider2D>().enabled = mLockCount <= 0;
            }
            if (PlayerInteract.CurrentFocus != null)
            {
                PlayerInteract.CurrentFocus.enabled = mLockCount <= 0;
            }
            // Interaction tips are cleared on both lock and unlock; the null-conditional skips
            // this when the panel is not found.
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
        }

        /// <summary>
        /// 人物自动移动
        /// </summary>
        /// <param name="vector3"></param>
        /// <param name="speed"></param>
        /// <returns></returns>
        public IEnumerator AutoMove(Vector3 vector3, float speed = -1)
        {
            // A speed of 0 or the default -1 leaves the agent's current speed unchanged.
            if (speed > 0)
            {
                SelfNavMeshAgent.speed = speed;
            }

            if (!SelfNavMeshAgent.enabled)
            {
                SelfNavMeshAgent.enabled = true;
            }
            SelfNavMeshAgent.isStopped = false;
            // The animation and facing are set only when SetDestination accepts the target, but
            // the wait below runs either way.
            if (SelfNavMeshAgent.SetDestination(vector3))
            {
                // Run is chosen only for an explicit speed above 1: AutoMove(p, 2) plays Run,
                // while AutoMove(p) and AutoMove(p, 1) play Walk.
                PlayerAnimation.SetAnimation(speed > 1 ? "Run" : "Walk");
                PlayerInteract.SetInteractFocusRotation(vector3 - transform.position);
            }

            // Arrival means the path is computed and the remaining distance is within the stopping
            // distance. The agent must also either have no path left or have zero velocity.
            yield return new WaitUntil(() => (
                SelfNavMeshAgent.pathPending == false &&
                SelfNavMeshAgent.remainingDistance <= SelfNavMeshAgent.stoppingDistance &&
                (!SelfNavMeshAgent.hasPath || SelfNavMeshAgent.velocity.sqrMagnitude == 0)));

            // 到达后
            StopAutoMove();
        }

        /// <summary>
        /// 停止自动移动
        /// </summary>
        public void StopAutoMove()
        {
            // This can be called whether or not a move is running, because isStopped is only
            // touched while the agent is enabled.
            SelfCapsuleCollider2D.isTrigger = false;
            if (SelfNavMeshAgent.enabled)
            {
                SelfNavMeshAgent.isStopped = true;
            }
            SelfNavMeshAgent.enabled = false;
            PlayerAnimation.SetAnimation("Idle");
        }

        /// <summary>
        /// Binds this controller to the Game architecture, which is where SendCommand in LockPlayer
        /// delivers its command.
        /// </summary>
        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
