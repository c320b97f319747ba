/*
 * Shows one battle message with a typewriter effect, then closes itself. Init fades and scales the
 * panel in over 0.25 s, enables input controls and starts UpdateText. It then waits for a time
 * that depends on the message length, fades out, destroys the panel and invokes onComplete. The
 * first Skip press stops the typing and shows the full text. The second press completes the
 * sequence early and jumps to its close-out.
 */
using System.Collections;
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Torvibex
{
    public class  BattleMsg : ViewController
    {
        /// <summary>
        /// Per-character budget: the sequence hold uses the full value and the typing loop waits
        /// half of it.
        /// </summary>
        private float mWaitTime = 0.05f;
        public Text text_msg;
        public Button btn_Skip;
        private Sequence mSeq;
        private string mFullText;
        private MainControls mControls;
        private Coroutine mCoroutine;
        private bool mDone;

        public void Init(string str,System.Action onComplete=null)
        {
            transform.GetComponent<CanvasGroup>().alpha = 0;
            transform.localScale = Vector3.one*0.9f;
            text_msg.text = "";
            mFullText = str;
            // A 20-character message holds the sequence for 1.0 s while typing takes 20 × 0.025 =
            // 0.5 s, so the text is finished halfway through the hold.
            var time = mFullText.ToCharArray().Length*(mWaitTime);
            mSeq = DOTween.Sequence()
                .AppendCallback(() =>
                {
                    transform.GetComponent<CanvasGroup>().DOFade(1, 0.25f);
                    transform.DOScale(1, 0.25f);
                })
                .AppendInterval(0.25f)
                .AppendCallback(() =>
                {
                    // Controls are created only once the panel is visible. CloseSelf disables and
                    // disposes mControls, so it relies on this callback having run.
                    mControls = new MainControls();
                    mControls.Enable();
                    mControls.UI.Skip.performed+=OnSkipPerformed;
                    mCoroutine = StartCoroutine(UpdateText());
                    
                })
                .AppendInterval(time)
                .OnComplete(() =>
                {
                    DOTween.Sequence()
                        .AppendInterval(0.25f)
                        .AppendCallback(() =>
                        {
                            transform.GetComponent<CanvasGroup>().DOFade(0, 0.25f);
                            transform.DOScale(0.9f, 0.25f);
                        })
                        .AppendInterval(0.25f)
                        .AppendCallback(() =>
                        {
                            CloseSelf();
                            onComplete?.Invoke();
                        });
                });
        }

        public void CloseSelf()
        {
            // Killing the sequence and both tweens before destroying the object stops later
            // callbacks from touching it.
            mSeq.Kill();
            transform.GetComponent<CanvasGroup>().DOKill();
            transform.DOKill();
            mControls.Disable();
            mControls.Dispose();
            mSeq = null;
            gameObject.DestroySelfGracefully();
        }

        public IEnumerator UpdateText()
        {
            
            foreach (var i in mFullText.ToCharArray())
            {
                // Plays audio entry 10009 from TBAudio for every character typed.
                AudioKit.PlaySound(Game.Interface.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[10009].AudioName);
                text_msg.text += i.ToString();
                yield return new WaitForSeconds(mWaitTime/2);
            }
        }

        private void OnSkipPerformed(InputAction.CallbackContext context)
        {
            // mDone is set only here, which splits the Skip key into a first press and a second
            // press.
            if (!mDone)
            {
                mDone = true;
                StopCoroutine(mCoroutine);
                text_msg.text = mFullText;
            }
            else
            {
                mControls.UI.Skip.performed-=OnSkipPerformed;
                // The handler is unsubscribed first so further presses do nothing. Complete jumps
                // to the end and runs OnComplete, which starts the fade-out and calls onComplete.
                mSeq.Complete();
            }
        }
    }
}
