/*
 * Shows a speech bubble. SetText sets the text, grows and fades Root in over 0.25s, holds it for
 * 2s, then shrinks and fades it out over 0.25s. OnDestroy kills tweens targeting Root.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
    public class QuickTalkControl : MonoBehaviour
    {
        public Text Text;
        public Transform Root;

        public void SetText(string str)
        {
            Text.text = str;
            var sequence = DOTween.Sequence();
            sequence.Append(Root.DOScale(Vector3.one, 0.25f))
                .Join(Root.GetComponent<CanvasGroup>().DOFade(1, 0.25f))
                .AppendInterval(2)
                .Append(Root.DOScale(Vector3.zero, 0.25f))
                .Join(Root.GetComponent<CanvasGroup>().DOFade(0, 0.25f));
        }
        private void OnDestroy()
        {
            Root.DOKill();
        }
    }
}
