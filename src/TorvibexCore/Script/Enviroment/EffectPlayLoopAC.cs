/*
 * Plays the Animator state named exactly like the object while enabled, hiding each listed object
 * for as long as the effect is active and showing them again on disable.
 */
using System.Collections.Generic;
using QFramework;
using UnityEngine;
namespace Torvibex
{
    public class EffectPlayLoopAC : ViewController
    {
        public Animator SelfAnimator;
        public List<GameObject> HideFacadeOnEffectPlays;
        private void OnEnable()
        {
            SelfAnimator.Play(gameObject.name);
            foreach (var v in HideFacadeOnEffectPlays)
            {
                v.Hide();
            }
        }
        private void OnDisable()
        {
            foreach (var v in HideFacadeOnEffectPlays)
            {
                v.Show();
            }
        }
    }
}
