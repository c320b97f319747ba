/*
 * Plays a one-shot Animator state when enabled and destroys the object once it finishes, invoking
 * OnComplete first.
 */
using System;
using QFramework;
using UnityEngine;
namespace Torvibex
{
    public class EffectPlayAC : ViewController
    {
        public System.Action OnComplete;
        public Animator SelfAnimator;

        private void OnEnable()
        {
            // Drops the last seven characters of the name, so a clone named "Hit(Clone)" plays
            // "Hit"; names under seven characters throw.
            var animName = gameObject.name.Substring(0, gameObject.name.Length - 7);
            SelfAnimator.Play(animName);
        }

        void Update()
        {
            if (SelfAnimator != null)
            {
                // A normalized time of 1 or more means the state has played through once.
                if (SelfAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
                {
                    OnComplete?.Invoke();
                    Destroy(this.gameObject);
                }
            }
        }
    }
}
