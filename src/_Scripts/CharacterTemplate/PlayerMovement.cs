/*
 * Sets the player's Rigidbody2D velocity on each physics step from the move input and switches the
 * status FSM between Move and Idle. Speed is the walk or sprint base, scaled by the model's
 * speed-up bonus and halved when overweight or fatigued.
 */
using DG.Tweening;
using QFramework;
using Spine;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 本脚本控制玩家状态并移动
    /// </summary>
    public class PlayerMovement: MonoBehaviour
    {
        [SerializeField] private Vector2 mCurrentVelocity;
        /// <summary>
        /// These defaults are replaced in Start with the values from ConfigModel.
        /// </summary>
        private float mWalkSpeed = 2.5f;
        private float mSprintSpeed = 4.5f;
        private Rigidbody2D mRigidbody2D;
        private PlayerInputHandler mPlayerInputHandler;
        private PlayerInteract mPlayerInteract;
        private PlayerAnimation mPlayerAnimation;
        private PlayerState mPlayerState;
        public Vector2 CurrentVelocity => mCurrentVelocity;
        public bool IsSprinting { get; private set; }
        
        void Start()
        {
            mPlayerInputHandler = Player.Instance.PlayerInputHandler;
            mPlayerInteract = Player.Instance.PlayerInteract;
            mPlayerAnimation = Player.Instance.PlayerAnimation;
            mRigidbody2D = Player.Instance.SelfRigidbody2D;
            mPlayerState = Player.Instance.PlayerState;
            mWalkSpeed = ConfigModel.PlayerAttr_WalkSpeed;
            mSprintSpeed = ConfigModel.PlayerAttr_SprintSpeed;
        }

        void FixedUpdate()
        {
            var moveInput = mPlayerInputHandler.MoveInput;
            if (moveInput != Vector2.zero)
            {
                var speedUpValue = Architecture<Game>.Interface.GetModel<PlayerModel>().PlayerMoveSpeedUpValue;
                
                // Sprinting comes from the held key or from AutoRun set to 1; a sprint block,
                // overweight or fatigue overrides both.
                IsSprinting = mPlayerInputHandler.SprintIsPressed || Architecture<Game>.Interface.GetModel<ConfigModel>().AutoRun == 1;
                if (mPlayerState.IsSprintBlocked ||
                    mPlayerState.IsOverWeight ||
                    mPlayerState.IsFatigue)
                    IsSprinting = false;
                
                var baseSpeed = IsSprinting ? mSprintSpeed : mWalkSpeed;
                var weightModifier = (mPlayerState.IsOverWeight || mPlayerState.IsFatigue)
                    ? 0.5f
                    : 1f;
                // Input is normalized so diagonals are not faster, e.g. walk 2.5 with a speed-up
                // of 0.2 while overweight gives 2.5 × 1.2 × 0.5 = 1.5.
                mCurrentVelocity = moveInput.normalized * baseSpeed * (speedUpValue + 1) * weightModifier;
                mRigidbody2D.velocity = mCurrentVelocity;
                // Any move input switches to Move, even from Work or Collect, which interrupts
                // those actions.
                if (mPlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Move)
                    mPlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Move);
            }
            else
            {
                IsSprinting = false;
                mCurrentVelocity = Vector2.zero;
                mRigidbody2D.velocity = mCurrentVelocity;
                var currentStatus = mPlayerState.PlayerStatusFsm.CurrentStateId;
                // With no input, only states outside this list fall back to Idle, so action states
                // like Work or Eat persist while standing still.
                if (currentStatus != PlayerStatus.Idle && currentStatus != PlayerStatus.Collect && currentStatus != PlayerStatus.Eat && currentStatus != PlayerStatus.Interact && currentStatus != PlayerStatus.Work && currentStatus != PlayerStatus.Cancel)
                    mPlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Idle);
            }
        }
    }
}
