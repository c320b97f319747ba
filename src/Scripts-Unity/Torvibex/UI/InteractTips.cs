/*
 * Shows an interaction prompt that fades and scales in over 0.25 s when it starts. It also runs a
 * hold-to-interact timer and shows that timer as the fill of the background image.
 */
using QFramework;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
	public class InteractTips : ViewController, IController
	{
        public InteractionOptions InteractionOptions;

        public float NeedHoldTime;
        public float CurHoldTime;

        public Image img_Bg;
        public Image img_Icon;
        public Text text_Tips;

        /// <summary>
        /// Call this once per frame while the input is held, because each call adds that frame's
        /// delta. It returns true on the call that reaches NeedHoldTime and resets the timer to 0.
        /// For example, with NeedHoldTime 1 at 60 fps, the 60th call returns true.
        /// </summary>
        public bool HasHoldComplete()
        {
            CurHoldTime+=Time.deltaTime;
            if (CurHoldTime<NeedHoldTime)
	        {
            return false;
	        }
            CurHoldTime = 0;
            return true;
        }
        void Start()
		{
            //初始化动画
            this.transform.GetComponent<CanvasGroup>().alpha = 0;
            this.transform.GetComponent<CanvasGroup>().DOFade(1,0.25f);
            this.transform.localScale = Vector3.one * 0.9f;
            this.transform.DOScale(1,0.25f);
        }

        private void OnDestroy()
        {
            // Stops the fade and scale tweens so they do not keep running on a destroyed object.
            this.transform.DOKill();
            this.transform.GetComponent<CanvasGroup>().DOKill();
        }

        private void Update()
        {
            // Skips the fill update when NeedHoldTime is 0, which avoids a division by zero.
            if (NeedHoldTime != 0)
            {
                this.img_Bg.fillAmount = CurHoldTime / NeedHoldTime;
            }
        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Architecture<Game>.Interface;
        }
    }
}
