/*
 * Shows one dialogue line with a speaker title, an optional NPC Spine preview and a typewriter
 * reveal. FirstText scales the box up from 0.9 over 0.25 s and then hands off to NextText.
 * NextText sets the title and preview, starts the UpdateText coroutine and subscribes to the Enter
 * action. The first Enter during typing jumps straight to the full text; once typing is done,
 * Enter unsubscribes itself and invokes the enter callback. CloseSelf fades and shrinks the box,
 * then releases the controls and destroys the object.
 */
using System;
using System.Collections;
using cfg.ui;
using DG.Tweening;
using QFramework;
using Spine.Unity;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Torvibex
{
    public class DialogueText : ViewController, IController
    {
        private string mFullText;
        private Action mSkipUpdateTextAction;
        private Action mEnterAction;
        private bool mIsLast;
        private bool mHasOption;
        private MainControls mControls;
        /// <summary>
        /// This is the base delay. UpdateText waits half of it, 0.025 s, per character, so a
        /// 40-character line takes about one second.
        /// </summary>
        private float mWaitTime = 0.05f;
        private Coroutine mCoroutine;
        /// <summary>
        /// False while characters are still being added; it decides whether Enter skips the reveal
        /// or advances to the next step.
        /// </summary>
        private bool mDone;
        /// <summary>
        /// The NPC whose preview was last built; InitNpcSpine skips rebuilding when the id repeats.
        /// It starts at 0, so an npc id of 0 counts as already built on the first call.
        /// </summary>
        private int mNpcID;
        public SkeletonGraphic spine_Preview;
        public Text text_Title;
        public Text text_content;
        public Image img_Icon_Enter;
        public Image img_Icon_ESC;
        public Image img_Icon_Q;
        public Image img_Icon_E;

        private void OnDestroy()
        {
            // CloseSelf sets the field to null after disposing, so this check keeps the controls
            // from being disposed twice.
            if (mControls != null)
            {
                mControls.Disable();
                mControls.Dispose();
                mControls = null;
            }
        }

        public void FirstText(string speaker, int npcID, string content, Action skipUpdateTextAction, Action enterAction, bool isLast = false, bool hasOption = false)
        {
            InitNpcSpine(npcID);

            // The content stays empty while the box scales in; NextText fills it afterwards.
            text_content.text = "";
            transform.localScale = Vector3.one * .9f;
            mFullText = content;
            text_Title.text = speaker;
            var index = this.GetModel<ConfigModel>().GetTable().TBNpcGift.DataList.FindIndex(d => d.Id == npcID);
            // Only NPCs listed in TBNpcGift get "(level value)" added to the title, where the
            // level enum name is localized.
            if(index != -1)
            {
                var (feelLevel, feelValue) = this.SendQuery(new Query_NpcFeel(){NpcID = npcID});
                text_Title.text += $"({((cfg.npc.FeelLevel)feelLevel).ToString().Localized()} {feelValue})";
            }
            var sequence = DOTween.Sequence();
            sequence.Append(transform.DOScale(1, .25f));
            // NextText runs only after the scale-in completes, so typing starts once the box is at
            // full size.
            sequence.OnComplete(() =>
            {
                NextText(speaker, npcID, content, skipUpdateTextAction, enterAction, isLast, hasOption);
            });
        }

        public void NextText(string speaker, int npcID, string content, Action skipUpdateTextAction, Action enterAction, bool isLast = false, bool hasOption = false)
        {
            mFullText = content;
            text_Title.text = speaker;


            var index = this.GetModel<ConfigModel>().GetTable().TBNpcGift.DataList.FindIndex(d => d.Id == npcID);
            if (index != -1)
            {
                var (feelLevel, feelValue) = this.SendQuery(new Query_NpcFeel() { NpcID = npcID });
                text_Title.text += $"({((cfg.npc.FeelLevel)feelLevel).ToString().Localized()} {feelValue})";
            }



            InitNpcSpine(npcID);

            var AniNames = new string[] { "Other/Talk_1", "Other/Think" };
            // Picks one of the two looping animations at random for each line.
            var name = AniNames[UnityEngine.Random.Range(0, AniNames.Length)];
            SetAnimation(name, true);


            text_content.text = "";
            mSkipUpdateTextAction = skipUpdateTextAction;
            mEnterAction = enterAction;
            mIsLast = isLast;
            mHasOption = hasOption;
            // The handle is kept so that the first Enter can stop the coroutine.
            mCoroutine = StartCoroutine(UpdateText());
            mControls = new MainControls();
            mControls.Enable();
            mControls.UI.Enter.performed += OnEnterPerformed;
        }
        /// <summary>
        /// 逐词显示
        /// </summary>
        private IEnumerator UpdateText()
        {
            img_Icon_Enter.Show();
            img_Icon_ESC.Hide();
            img_Icon_Q.Hide();
            img_Icon_E.Hide();

            mDone = false;
            // For each character, the sound from the TBAudio table is played and the character is
            // appended, so the text grows one character at a time.
            foreach (char c in mFullText.ToCharArray())
            {
                AudioKit.PlaySound(this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[10009].AudioName);
                text_content.text += c;
                yield return new WaitForSeconds(mWaitTime / 2);
            }
            // The Q and E icons appear only on the last line when options follow. ESC always
            // appears once the full text is shown.
            if (mIsLast && mHasOption)
            {
                img_Icon_Q.Show();
                img_Icon_E.Show();
            }
            img_Icon_ESC.Show();
            // Reports that the full text is visible. This runs here or in OnEnterPerformed,
            // whichever finishes first, but not in both, because mDone is checked.
            mSkipUpdateTextAction?.Invoke();
            mDone = true;
        }
        /// <summary>
        /// 第一回车 停止逐词并打印全文
        /// </summary>
        private void OnEnterPerformed(InputAction.CallbackContext context)
        {
            if(!mDone)
            {
                mDone = true;
                // Stopping the coroutine keeps it from appending characters after the full text
                // has been written.
                StopCoroutine(mCoroutine);
                text_content.text = mFullText;
                if (mIsLast && mHasOption)
                {
                    img_Icon_Q.Show();
                    img_Icon_E.Show();
                }
                img_Icon_ESC.Show();
                mSkipUpdateTextAction?.Invoke();
            }
            else
            {
                // The handler unsubscribes before it invokes the callback, so a later Enter cannot
                // trigger the enter action again.
                mControls.UI.Enter.performed -= OnEnterPerformed;
                mEnterAction?.Invoke();
            }
        }

        public void CloseSelf()
        {
            // Timeline: wait 0.25 s, start the fade and shrink together, then after another 0.25 s
            // release the controls and destroy the object, 0.5 s in all.
            var sequence = DOTween.Sequence();
            sequence.AppendInterval(0.25f);
            sequence.AppendCallback(() =>
            {
                this.transform.GetComponent<CanvasGroup>().DOFade(0, 0.25f);
                transform.DOScale(.9f, .25f);
            });
            sequence.AppendInterval(0.25f);
            sequence.AppendCallback(() =>
            {
                // This requires NextText to have created mControls first.
                mControls.Disable();
                mControls.Dispose();
                mControls = null;
                gameObject.DestroySelfGracefully();
            });
        }


        private void InitNpcSpine(int npcID)
        {
            if (mNpcID == npcID)
            {
                return;
            }
            mNpcID = npcID;

            var characterCustomMenu = this.GetModel<ConfigModel>().GetTable().TBCharacterCustomMenu;
            // The npc id must exist in TBNpc. An empty Icon hides the preview and skips the
            // customization.
            var npc = this.GetModel<ConfigModel>().GetTable().TBNpc.DataMap[npcID];

            if (npc.Icon == "")
            {
                spine_Preview.Hide();
                return;
            }
            else
            {
                spine_Preview.Show();
            }
        
            var characterCustomizer = spine_Preview.GetComponent<CharacterCustomizer>();
            characterCustomizer.Skeleton = spine_Preview.Skeleton;
            characterCustomizer.AnimationState = spine_Preview.AnimationState;
            // The customization data is rebuilt from scratch for each new NPC.
            characterCustomizer.CustomData = new System.Collections.Generic.Dictionary<string, string>();
            foreach (var facade in npc.Facades)
            {
                // Facades whose menu id is missing, or whose index is past the end of that menu's
                // list, are skipped.
                if (characterCustomMenu.DataMap.ContainsKey(facade.Id) && characterCustomMenu.DataMap[facade.Id].CharacterCustom.Count > facade.Index)
                {
                    CharacterCustomType customType = characterCustomMenu.DataMap[facade.Id].CharacterCustom[facade.Index].Type;
                    string path = characterCustomMenu.DataMap[facade.Id].CharacterCustom[facade.Index].Path;
                    string value = facade.Value;

                    // A Skin entry maps its single path to the value. Other types split the path
                    // on commas, so "a,b" adds two entries with the same value. Dictionary.Add
                    // throws if two entries produce the same path.
                    if (customType == CharacterCustomType.Skin)
                        characterCustomizer.CustomData.Add(path, value);
                    else
                    {
                        string[] paths = path.Split(',');
                        foreach (string p in paths)
                        {
                            characterCustomizer.CustomData.Add(p, value);
                        }
                    }
                }
            }
            // The skin is applied first, then the slot colors.
            characterCustomizer.UpdateSkin();
            characterCustomizer.UpdateSlotColor();
        }

        public void SetAnimation(string AniName, bool loop = true)
        {
            // The call is ignored while the preview or its animation state is missing; otherwise
            // it replaces the animation on track 0.
            if (spine_Preview != null && spine_Preview.AnimationState != null)
            {
                spine_Preview.AnimationState.SetAnimation(0, AniName, loop);
            }
        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
