// Stand-in for DOTween's shortcut extensions (DG.Tweening): the DO* calls the game makes on engine components, as plain tweens.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // A tween on `target` that reads its start value when it starts and then sets a 0..1 fraction of the way.
        private static Tweener Make(object target, float duration, Func<Action<float>> startup)
            => DOTween.Add(new Tweener { mTarget = target, mDuration = duration, mStartup = startup });

        private static Tweener MakeVector(Component target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
            => Make(target, duration, () => { var s = get(); return f => set(s + (end - s) * f); });

        private static Tweener MakeFloat(Component target, float duration, Func<float> get, Action<float> set, float end)
            => Make(target, duration, () => { float s = get(); return f => set(s + (end - s) * f); });

        // Punch and shake: an offset that dies out and ends where it began.
        private static Tweener MakeWobble(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 amount, int vibrato)
            => Make(target, duration, () =>
            {
                var s = get();
                return f => set(f >= 1f ? s : s + amount * ((1f - f) * MathF.Sin(f * MathF.PI * Math.Max(vibrato, 1))));
            });

        private static Color WithAlpha(Color c, float a) { c.a = a; return c; }

        private static Color LerpColor(Color a, Color b, float f)
            => new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f);

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
            => MakeVector(t, duration, () => t.position, v => t.position = v, endValue);

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
            => MakeVector(t, duration, () => t.localPosition, v => t.localPosition = v, endValue);

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
            => MakeFloat(t, duration, () => t.localPosition.x, x => { var p = t.localPosition; p.x = x; t.localPosition = p; }, endValue);

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
            => MakeFloat(t, duration, () => t.localPosition.y, y => { var p = t.localPosition; p.y = y; t.localPosition = p; }, endValue);

        public static Tweener DOBlendableLocalMoveBy(this Transform t, Vector3 byValue, float duration)
            => Make(t, duration, () => { float last = 0f; return f => { t.localPosition += byValue * (f - last); last = f; }; });

        public static Tweener DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration)
            => Make(t, duration, () =>
            {
                var s = t.localPosition;
                return f => t.localPosition = s + (endValue - s) * f + Vector3.up * (jumpPower * MathF.Abs(MathF.Sin(f * MathF.PI * numJumps)));
            });

        /// <summary>
        /// The mode is ignored here. The Euler angles are blended component by component, so going
        /// from 350 to 10 turns back through 340 degrees, unlike DOTween, where Fast takes the
        /// shortest way.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => MakeVector(t, duration, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue);

        public static Tweener DOScale(this Transform t, float endValue, float duration)
            => t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
            => MakeVector(t, duration, () => t.localScale, v => t.localScale = v, endValue);

        /// <summary>
        /// Elasticity and snapping are ignored here. DOTween uses elasticity to set how far the
        /// punch swings back past the start, while this offset only swings along the punch axis and
        /// fades linearly.
        /// </summary>
        public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
            => MakeWobble(t, duration, () => t.localPosition, v => t.localPosition = v, punch, vibrato);

        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
            => MakeWobble(t, duration, () => t.localScale, v => t.localScale = v, punch, vibrato);

        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
            => MakeWobble(t, duration, () => t.localEulerAngles, v => t.localEulerAngles = v, punch, vibrato);

        /// <summary>
        /// Randomness is ignored here, and the offset follows one fixed sine along x and half as
        /// far along y. DOTween's shake instead picks random directions each vibration.
        /// </summary>
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f)
            => MakeWobble(t, duration, () => t.localPosition, v => t.localPosition = v, new Vector3(strength, strength * 0.5f, 0f), vibrato);

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration)
            => MakeFloat(t, duration, () => t.anchoredPosition.x, x => { var p = t.anchoredPosition; p.x = x; t.anchoredPosition = p; }, endValue);

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration)
            => MakeFloat(t, duration, () => t.anchoredPosition.y, y => { var p = t.anchoredPosition; p.y = y; t.anchoredPosition = p; }, endValue);

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
            => MakeFloat(g, duration, () => g.alpha, a => g.alpha = a, endValue);

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
            => MakeFloat(g, duration, () => g.color.a, a => g.color = WithAlpha(g.color, a), endValue);

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration)
            => MakeFloat(r, duration, () => r.color.a, a => r.color = WithAlpha(r.color, a), endValue);

        public static Tweener DOColor(this Graphic g, Color endValue, float duration)
            => Make(g, duration, () => { var s = g.color; return f => g.color = LerpColor(s, endValue, f); });

        // Kills the tweens made on this component (completing them first if asked); answers how many.
        public static int DOKill(this Component target, bool complete = false) => DOTween.KillTarget(target, complete);
    }
}
