/*
 * Wraps the generated MainControls input actions: it exposes per-frame polling properties and
 * rebroadcasts action callbacks as parameterless C# events. Controls is created and enabled in
 * Start and disabled, disposed and nulled in OnDestroy, so other components must wait until after
 * Start to use it. SetControlsEnabled switches the whole action set on or off.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Torvibex
{
    public class PlayerInputHandler : MonoBehaviour
    {
        public MainControls Controls { get; private set; } // 输入控制器
        public bool Enabled => Controls.asset.enabled; // 检查是否允许输入
        public Vector2 MoveInput => Controls.GamePlay.Direction.ReadValue<Vector2>();
        /// <summary>
        /// Reads the current mouse directly rather than through Controls, so
        /// SetControlsEnabled(false) does not stop it.
        /// </summary>
        public Vector2 MouseDelta => Mouse.current.delta.ReadValue();

        public bool InteractPressed => Controls.GamePlay.Interact.WasPressedThisFrame();
        public bool InteractReleased => Controls.GamePlay.Interact.WasReleasedThisFrame();
        public bool InteractIsPressed => Controls.GamePlay.Interact.IsPressed();
        public bool CancelPressed => Controls.GamePlay.Cancel.WasPressedThisFrame();
        public bool CancelReleased => Controls.GamePlay.Cancel.WasReleasedThisFrame();
        public bool CancelIsPressed => Controls.GamePlay.Cancel.IsPressed();
        public bool DirectionIsPressed => Controls.GamePlay.Direction.IsPressed();
        /// <summary>
        /// Also bypasses Controls; the null check returns false when no keyboard is connected.
        /// </summary>
        public bool SprintIsPressed => Keyboard.current != null && Keyboard.current.shiftKey.isPressed; // 检查是否按下Shift键

        // 事件
        public event Action OnInteractPerformed;
        public event Action OnInteractCanceled;
        public event Action OnDetailPerformed;

        public event Action OnCancelPerformed;
        public event Action OnCancelCanceled;

        public event Action OnUseItemPerformed;

        void Start()
        {
            // 初始化控制器
            Controls = new MainControls();
            Controls.Enable(); // 启用输入控制

            // 订阅输入事件
            Controls.GamePlay.Interact.performed += _ => OnInteractPerformed?.Invoke();
            Controls.GamePlay.Interact.canceled += _ => OnInteractCanceled?.Invoke();
            Controls.GamePlay.Detail.performed += _ => OnDetailPerformed?.Invoke();
            Controls.GamePlay.Cancel.performed += _ => OnCancelPerformed?.Invoke();
            Controls.GamePlay.Cancel.canceled += _ => OnCancelCanceled?.Invoke();
            Controls.GamePlay.UseItem.performed += _ => OnUseItemPerformed?.Invoke();
        }

        public void OnDestroy()
        {
            if (Controls != null)
            {
                Controls.Disable();
                Controls.Dispose();
                // Nulling after disposal makes a second OnDestroy call, or a later
                // SetControlsEnabled call, do nothing.
                Controls = null;
            }
        }

        public void SetControlsEnabled(bool On)
        {
            if (Controls == null)
            {
                return;
            }

            if (On)
            {
                Controls.Enable();
            }
            else
            {
                Controls.Disable();
            }


        }
    }
}
