/*
 * Drives a Spine-animated character: builds its look from config tables, reacts to global dialogue
 * and mood events, and walks it with a NavMeshAgent. Start allocates a resource loader, disables
 * the agent and registers event handlers that are removed when the GameObject is destroyed, then
 * calls Init. AutoMove enables the agent only for the length of a move, Update flips the skeleton
 * from horizontal motion while it runs, and StopAutoMove disables it again and returns to Idle.
 * Talk and PlayEmojiAnimation load prefabs through the shared loader and replace whatever sits
 * under their pins.
 */
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using QFramework;
using UnityEngine.AI;
using UnityEngine.Rendering;
using UnityEngine.UI;
using DG.Tweening;
namespace Torvibex
{
    public class NPC : ViewController
    {
        public int NpcID;
        private Vector3 mLastPosition;
        /// <summary>
        /// True means the skeleton faces right; Flip and FlipToPlayer keep it in step with the sign
        /// of the skeleton's x scale.
        /// </summary>
        private bool mIsFacingRight;
        /// <summary>
        /// Owned from Start until OnDestroy recycles it; Talk and PlayEmojiAnimation rely on Start
        /// having run first.
        /// </summary>
        private ResLoader mResLoader;
        private bool mAutoFlip;

        public SkeletonAnimation sg_NPC;
        public SpriteRenderer Shadow;

        public Transform Pin_Quest;

        /// <summary>
        /// Parent for the speech bubble; Talk clears its children before adding one, so one bubble
        /// shows at a time.
        /// </summary>
        public Transform Pin_QuickTalk;
        /// <summary>
        /// Parent for the emoji popup, cleared the same way before each new emoji.
        /// </summary>
        public Transform Pin_Emoji;
        void Start()
        {
            mResLoader = ResLoader.Allocate();

            mLastPosition = transform.position;
            // Any scale other than exactly 1, such as 1.2 or -1, counts as facing left.
            mIsFacingRight = ((Component)sg_NPC).transform.localScale.x == 1f;

            // The agent is set up for an XY plane without rotation and left disabled, so it only
            // moves the transform during AutoMove.
            SelfNavMeshAgent.updateUpAxis = false;
            SelfNavMeshAgent.updateRotation = false;
            SelfNavMeshAgent.enabled = false;
            SelfNavMeshAgent.speed = 1;
            // When a dialogue ends, its end row's Type is split on commas; "Npc,3" with NpcID 3
            // makes this NPC show the localized TalkStr as a bubble.
            this.UnRegisterWhenGameObjectDestroyed(TypeEventSystem.Global.Register<UIDialoguePanelEvent_EndDialogue>(eventData =>
            {
                var table = this.GetModel<ConfigModel>().GetTable();
                if (table.TBDialogueEnd.DataMap.ContainsKey(eventData.DialogueID))
                {
                    var temp = table.TBDialogueEnd.DataMap[eventData.DialogueID].Type.Split(',');
                    if (temp[0] == "Npc" && temp[1] == NpcID.ToString())
                    {
                        Talk(table.TBDialogueEnd.DataMap[eventData.DialogueID].TalkStr.Localized());
                    }
                }
            }), gameObject);
            // When a dialogue starts and this NpcID is among its speakers, the NPC turns toward
            // the player.
            this.UnRegisterWhenGameObjectDestroyed(TypeEventSystem.Global.Register<UIDialoguePanelEvent_StartDialogue>(eventData =>
           {
               var table = this.GetModel<ConfigModel>().GetTable();
               if (table.TBDialogue.DataMap.ContainsKey(eventData.DialogueID) && table.TBDialogue.DataMap[eventData.DialogueID].Speaker.Contains(NpcID))
               {
                   FlipToPlayer();
               }
           }), gameObject);
            // Mood changes for this NPC show Emoji_KaiXing for a positive Value and Emoji_ShengQi
            // for zero or negative.
            this.UnRegisterWhenGameObjectDestroyed(TypeEventSystem.Global.Register<FeelChangeEvent>(e =>
           {
               if (e.NpcID != NpcID) return;
               PlayEmojiAnimation(e.Value > 0 ? "Emoji_KaiXing" : "Emoji_ShengQi");
           }), gameObject);

            Init();
        }

        /// <summary>
        /// Turns the NPC's Facades into customizer key/value pairs: each facade picks a custom-menu
        /// row by Id and an entry by Index; a One entry adds Path as a single key, any other type
        /// adds each comma-separated part with the same value, e.g. "a,b" with "v" yields a=v and
        /// b=v. Unknown Ids and out-of-range Indexes are skipped, and keys must be unique, since
        /// Dictionary.Add throws on a repeat.
        /// </summary>
        public void Init()
        {
            var table = this.GetModel<ConfigModel>().GetTable();
            var tbCustomMenu = table.TBCharacterCustomMenu;
            // NpcID must exist in TBNpc; the indexer throws otherwise.
            var data = table.TBNpc.DataMap[NpcID];
            var customizer = ((Component)sg_NPC).GetComponent<CharacterCustomizer>();

            customizer.Skeleton = sg_NPC.Skeleton;
            customizer.AnimationState = sg_NPC.AnimationState;
            // A fresh dictionary on each call, so a second Init rebuilds the look instead of
            // adding to it.
            customizer.CustomData = new Dictionary<string, string>();

            foreach (var facade in data.Facades)
            {
                if (tbCustomMenu.DataMap.ContainsKey(facade.Id) && tbCustomMenu.DataMap[facade.Id].CharacterCustom.Count > facade.Index)
                {
                    var type = tbCustomMenu.DataMap[facade.Id].CharacterCustom[facade.Index].Type;
                    var path = tbCustomMenu.DataMap[facade.Id].CharacterCustom[facade.Index].Path;
                    var value = facade.Value;
                    if (type == cfg.ui.CharacterCustomType.One)
                    {
                        customizer.CustomData.Add(path, value);
                    }
                    else
                    {
                        foreach (var part in path.Split(','))
                        {
                            customizer.CustomData.Add(part, value);
                        }
                    }
                }
            }

            customizer.UpdateSkin();
            customizer.UpdateSlotColor();
        }

        void Update()
        {
            // Facing follows movement only while a move is running; otherwise the agent is
            // disabled.
            if (SelfNavMeshAgent.enabled && !SelfNavMeshAgent.isStopped)
            {
                Flip();
            }
        }
        void OnDestroy()
        {
            if (mResLoader != null)
            {
                mResLoader.Recycle2Cache();
                mResLoader = null;
            }
        }

        /// <summary>
        /// Resetting to an empty name first makes a repeated request re-apply the animation with
        /// the new loop flag instead of treating it as unchanged.
        /// </summary>
        public void SetAnimation(string AniName, bool loop = true)
        {
            this.sg_NPC.loop = loop;

            if (this.sg_NPC.AnimationName == AniName)
                this.sg_NPC.AnimationName = "";
            this.sg_NPC.AnimationName = AniName;


        }

        /// <summary>
        /// Null or empty text is ignored; otherwise the QuickTalk prefab is loaded synchronously,
        /// parented to Pin_QuickTalk and given the text.
        /// </summary>
        public void Talk(string str)
        {
            if (string.IsNullOrEmpty(str)) return;
            Pin_QuickTalk.DestroyChildren();
            mResLoader.LoadSync<GameObject>("QuickTalk").InstantiateWithParent(Pin_QuickTalk).Self(s =>
            {
                s.GetComponent<QuickTalkControl>().SetText(str);
            });
        }

        /// <summary>
        /// Pops the emoji in over 0.25 s, holds it 1 s, shrinks it over 0.25 s, then clears the
        /// pin, about 1.5 s in all.
        /// </summary>
        public void PlayEmojiAnimation(string emojiName)
        {
            if (string.IsNullOrEmpty(emojiName)) return;
            Pin_Emoji.DestroyChildren();
            mResLoader.LoadSync<GameObject>(emojiName).InstantiateWithParent(Pin_Emoji).Self(s =>
            {
                s.transform.localScale = Vector3.zero;
                var sequence = DOTween.Sequence();
                sequence.Append(s.transform.DOScale(1f, 0.25f));
                sequence.AppendInterval(1f);
                sequence.Append(s.transform.DOScale(0f, 0.25f));
                sequence.OnComplete(() =>
                {
                    Pin_Emoji.DestroyChildren();
                });
            });
        }

        /// <summary>
        /// Non-null while a move runs; AutoMove ignores new requests until StopAutoMove clears it.
        /// </summary>
        private Coroutine mCurrentMoveCoroutine;

        /// <summary>
        /// Callers can yield on this to wait for arrival. If a move is already running the request
        /// is dropped and the enumerator ends at once without waiting.
        /// </summary>
        public IEnumerator AutoMove(Vector3 vector3, float moveSpeed = 1)
        {
            if (mCurrentMoveCoroutine != null) yield break;
            mCurrentMoveCoroutine = StartCoroutine(_AutoMove(vector3, moveSpeed));
            yield return mCurrentMoveCoroutine;
        }

        private IEnumerator _AutoMove(Vector3 vector3, float moveSpeed = 1)
        {
            yield return new WaitUntil(() =>
            {
                if (SelfNavMeshAgent == null || !SelfNavMeshAgent.isActiveAndEnabled)
                {
                    return true;
                }
                if (!SelfNavMeshAgent.isOnNavMesh)
                {
                    return true;
                }
                return false;
            });
            if (!SelfNavMeshAgent.enabled)
            {
                SelfNavMeshAgent.enabled = true;
            }

            SelfNavMeshAgent.isStopped = false;
            SelfNavMeshAgent.speed = moveSpeed;
            if (SelfNavMeshAgent.SetDestination(vector3))
            {
                // While a path is accepted the collider becomes a trigger so the NPC isn't blocked
                // by other colliders; StopAutoMove restores it.
                SelfCapsuleCollider2D.isTrigger = true;
                // Example: moveSpeed 1.5 plays Run, 1 or less plays Walk.
                SetAnimation(moveSpeed > 1 ? "Run" : "Walk");
            }
            // Arrival means no path is still being computed, the remaining distance is within
            // stoppingDistance, and the agent either has no path or has come to rest.
            yield return new WaitUntil(() =>
            {
                return !SelfNavMeshAgent.pathPending &&
                       SelfNavMeshAgent.remainingDistance <= SelfNavMeshAgent.stoppingDistance &&
                       (!SelfNavMeshAgent.hasPath || SelfNavMeshAgent.velocity.sqrMagnitude == 0f);
            });
            StopAutoMove();
        }

        /// <summary>
        /// Ends any move and resets the NPC to a solid, idle state: the collider stops being a
        /// trigger, the agent is halted where possible and then disabled, and Idle plays.
        /// </summary>
        public void StopAutoMove()
        {
            if (mCurrentMoveCoroutine != null)
            {
                StopCoroutine(mCurrentMoveCoroutine);
                mCurrentMoveCoroutine = null;
            }
            SelfCapsuleCollider2D.isTrigger = false;
            // Unity reports an error when isStopped is set on an inactive or disabled agent, so it
            // is guarded.
            if (this.gameObject.activeSelf && SelfNavMeshAgent.enabled)
            {
                SelfNavMeshAgent.isStopped = true;
            }
            SelfNavMeshAgent.enabled = false;
            SetAnimation("Idle");
        }


        /// <summary>
        /// Compares this frame's x with the last one; moves of 0.00001 or less keep the facing.
        /// Only the sign of the x scale changes, so -1.2 becomes 1.2 when moving right.
        /// </summary>
        private void Flip()
        {
            float deltaX = transform.position.x - mLastPosition.x;

            if (Mathf.Abs(deltaX) > 0.00001f)
            {
                bool movingRight = deltaX > 0;
                if (movingRight != mIsFacingRight)
                {
                    mIsFacingRight = movingRight;
                    Vector3 scale = ((Component)sg_NPC).transform.localScale;
                    scale.x = Mathf.Abs(scale.x) * (mIsFacingRight ? 1 : -1);
                    ((Component)sg_NPC).transform.localScale = scale;
                }
            }

            // Updated on every call, even when the motion was too small to count.
            mLastPosition = transform.position;
        }

        /// <summary>
        /// Same flip as Flip, but the side comes from the player's x; equal x counts as left.
        /// Nothing happens without a Player instance.
        /// </summary>
        private void FlipToPlayer()
        {
            if (Player.Instance == null) return;
            var PlayerX = Player.Instance.gameObject.transform.position.x;
            var NpcX = transform.position.x;


            bool movingRight = PlayerX > NpcX;
            if (movingRight != mIsFacingRight)
            {
                mIsFacingRight = movingRight;
                Vector3 scale = ((Component)sg_NPC).transform.localScale;
                scale.x = Mathf.Abs(scale.x) * (mIsFacingRight ? 1 : -1);
                ((Component)sg_NPC).transform.localScale = scale;
            }
            
        }

        /// <summary>
        /// Activates the object and raises the skeleton's alpha from 0 to 1 over 2 seconds frame by
        /// frame while the shadow fades with a 2 s tween; callers yield on it to wait.
        /// </summary>
        public IEnumerator FadeIn()
        {
            gameObject.SetActive(true);
            float elapsedTime = 0;
            var currentColor = sg_NPC.Skeleton.GetColor();
            currentColor.a = 0;
            sg_NPC.Skeleton.SetColor(currentColor);

            Shadow.Alpha(0);
            Shadow.DOFade(1, 2);
            while (elapsedTime < 2)
            {
                elapsedTime += Time.deltaTime;
                // Example: after 0.5 s alpha is 0.25.
                currentColor.a = Mathf.Clamp01(0 + elapsedTime / 2);
                sg_NPC.Skeleton.SetColor(currentColor);
                yield return null;
            }

            // Ensures the end value is exactly 1 whatever the last frame's time step was.
            currentColor.a = 1;
            sg_NPC.Skeleton.SetColor(currentColor);
        }

        /// <summary>
        /// Mirror of FadeIn without the shadow: alpha falls from 1 to 0 over 2 seconds, then the
        /// object is deactivated.
        /// </summary>
        public IEnumerator FadeOut()
        {
            float elapsedTime = 0;
            var currentColor = sg_NPC.Skeleton.GetColor();
            while (elapsedTime < 2)
            {
                elapsedTime += Time.deltaTime;

                currentColor.a = Mathf.Clamp01(1 - elapsedTime / 2);
                sg_NPC.Skeleton.SetColor(currentColor);
                yield return null;
            }

            currentColor.a = 0;
            sg_NPC.Skeleton.SetColor(currentColor);
            gameObject.SetActive(false);

            // Alpha is restored after deactivation so the next time the object is shown it is
            // fully opaque.
            currentColor.a = 1;
            sg_NPC.Skeleton.SetColor(currentColor);
        }
        public NavMeshAgent SelfNavMeshAgent;
        public CapsuleCollider2D SelfCapsuleCollider2D;
    }
}
