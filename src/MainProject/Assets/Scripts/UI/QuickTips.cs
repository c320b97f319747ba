/*
 * Animates a tip. PlayShowAni slides it to x = -width in 0.1 s, keeps it there for 5 s, then calls
 * PlayHideAni. PlayHideAni moves it up 5 units, fades it out and destroys it. PlayUpAni shifts it
 * 18 units higher in 0.1 s.
 */
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Torvibex
{
    public class QuickTips : ViewController, IController
    {
        public Image img_Icon;
        public Text text_Tips;

        public void PlayShowAni()
        {
            var sequence = DOTween.Sequence();

            var rt = GetComponent<RectTransform>();

            // For a width of 300, the target anchored x is -300.
            var moveTweener = rt.DOAnchorPosX(-rt.sizeDelta.x, .1f);

            sequence.Append(moveTweener);
            sequence.AppendInterval(5f);
            sequence.AppendCallback(() =>
            {
                PlayHideAni();
            });
        }
        public void PlayUpAni()
        {
            var sequence = DOTween.Sequence();
            var rt = GetComponent<RectTransform>();

            // Each call starts from the current y, so two calls in a row from y 0 end at 36 once
            // both tweens finish.
            sequence.Append(rt.DOAnchorPosY(rt.anchoredPosition.y + 18, .1f).SetEase(Ease.Linear));
        }

        public void PlayHideAni()
        {

            var sequence = DOTween.Sequence();
            var rt = GetComponent<RectTransform>();
            sequence.Append(rt.DOAnchorPosY(rt.anchoredPosition.y + 5, .1f).SetEase(Ease.Linear));
            // The fade runs after the rise; the object is destroyed only after both finish.
            sequence.Append(GetComponent<CanvasGroup>().DOFade(0, .1f));
            sequence.OnComplete(() =>
            {
                gameObject.DestroySelfGracefully();
            });
        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
