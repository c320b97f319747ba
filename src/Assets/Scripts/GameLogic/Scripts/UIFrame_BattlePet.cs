/*
 * Shows one battle pet in the battle UI and plays that pet's share of battle actions. Init must
 * run first: it loads a shadow and the pet's Spine under PetSpine, can play a summon animation,
 * and subscribes the three handlers to global events until the GameObject is destroyed. Each
 * handler ignores events whose PetId is not this pet's ID. It then plays a tween or effect and
 * sends a ContinueEvent keyed by its event type's name, so whatever waits on that keyword can go
 * on. CloseSelf recycles the loader and destroys the frame.
 */
using DG.Tweening;
using QFramework;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Torvibex
{
    public class UIFrame_BattlePet : ViewController
    {
        /// <summary>
        /// Allocated in Init and used there and by the effect handler; CloseSelf recycles it and
        /// sets it to null.
        /// </summary>
        ResLoader mResLoader;

        [SerializeField]
        BattlePetData mBattlePetData;

        /// <summary>
        /// Loaded once in Init and instantiated again for each damage text.
        /// </summary>
        GameObject mDamageTextEffectPrefab;

        /// <summary>
        /// Parent of the shadow and Spine; its x scale sets the direction of the attack punch and
        /// the dodge.
        /// </summary>
        public RectTransform PetSpine;
        /// <summary>
        /// Parent of action effects and damage texts.
        /// </summary>
        public RectTransform Effect;

        public void Init(BattlePetData data, bool PlaySummonAni)
        {
            mResLoader = ResLoader.Allocate();
            mBattlePetData = data;

            //游戏主界面创建阴影和Spine
            var shadow = mResLoader.LoadSync<GameObject>("Img_BattleScenePetShadow").InstantiateWithParent(PetSpine);
            // The Spine prefab name comes from the pet's info data (UiSpine).
            var spine = mResLoader.LoadSync<GameObject>(mBattlePetData.GetInfoData().UiSpine).InstantiateWithParent(PetSpine);

            spine.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "Idle", true);

            mDamageTextEffectPrefab = mResLoader.LoadSync<GameObject>("Effect_DamageText");

            //播放召唤动画
            if (PlaySummonAni)
            {
                shadow.Hide();
                // Summon: the Spine starts at zero scale with the shadow hidden, waits 0.75s, then
                // grows to 0.4 over 0.25s, and only then shows the shadow, so the whole summon
                // takes 1s.
                spine.transform.localScale = Vector3.zero;
                spine.transform.DOScale(0.4f, 0.25f).SetDelay(0.75f).OnComplete(() =>
                {
                    shadow.Show();
                });
            }

            TypeEventSystem.Global.Register<PetActionAnimationEvent>(PetActionAnimationEventHandle).UnRegisterWhenGameObjectDestroyed(gameObject);
            TypeEventSystem.Global.Register<PetActionEffectEvent>(PetActionEffectEventHandle).UnRegisterWhenGameObjectDestroyed(gameObject);
            TypeEventSystem.Global.Register<DamageTextEffectEvent>(DamageTextEffectEventHandle).UnRegisterWhenGameObjectDestroyed(gameObject);
        }

        public void PetActionAnimationEventHandle(PetActionAnimationEvent eventData)
        {
            // PetId is checked for null before the comparison; events for other pets return
            // without sending ContinueEvent.
            if (eventData.PetId == null || eventData.PetId != mBattlePetData.ID)
            {
                return;
            }
            // The callback starts the tween at once, and the fixed 0.25s interval decides when
            // ContinueEvent goes out. Any other animation name plays nothing but still continues
            // after 0.25s.
            var seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                if (eventData.AnimationName == "atk")
                {
                    // With localScale.x = -1 the punch offset is Vector3.left * 5 * -1, so it
                    // punches 5 units to the right.
                    PetSpine.transform.DOPunchPosition(Vector3.left * 5 * PetSpine.localScale.x, 0.25f, 10, 1f, false);
                }

                if (eventData.AnimationName == "under_atk")
                {
                    PetSpine.transform.DOShakePosition(0.25f, 10f, 20, 90f);
                }

                if (eventData.AnimationName == "under_atk_big_damage")
                {
                    //大伤害抖动
                    PetSpine.transform.DOShakePosition(0.25f, 10f, 100, 90f);
                    //大伤害时颜色变换
                    PetSpine.GetComponentInChildren<SkeletonGraphic>().DOColor(Color.red, 0.03f).SetLoops(8, LoopType.Yoyo);
                }

                if (eventData.AnimationName == "dodge")
                {
                    // It moves to the absolute local x 10 * scale.x and back over two 0.1s loops,
                    // 0.2s in all.
                    PetSpine.transform.DOLocalMoveX(10 * PetSpine.localScale.x, 0.1f).SetLoops(2, LoopType.Yoyo);
                }

                if (eventData.AnimationName == "gradual_disappearance")
                {
                    // The fade and the 0.25s interval end together, so PetSpine's first child is
                    // destroyed around the time ContinueEvent is sent.
                    PetSpine.GetComponentInChildren<SkeletonGraphic>().DOFade(0, 0.25f).OnComplete(() =>
                    {
                        //销毁父物体下的子对象
                        PetSpine.transform.GetChild(0).DestroyGameObjGracefully();
                    });
                }
            });
            seq.AppendInterval(0.25f);
            seq.OnComplete(() =>
            {
                TypeEventSystem.Global.Send(new ContinueEvent()
                {
                    Keyword = nameof(PetActionAnimationEvent)
                });
            });
        }

        /// <summary>
        /// The effect prefab is loaded by name on each event. ContinueEvent waits for the effect's
        /// EffectPlayAC OnComplete, so the timing depends on the effect.
        /// </summary>
        public void PetActionEffectEventHandle(PetActionEffectEvent eventData)
        {
            if (eventData.PetId == null || eventData.PetId != mBattlePetData.ID)
            {
                return;
            }
            var obj = mResLoader.LoadSync<GameObject>(eventData.EffectName).InstantiateWithParent(Effect);
            obj.GetComponent<EffectPlayAC>().OnComplete = () =>
            {
                TypeEventSystem.Global.Send(new ContinueEvent()
                {
                    Keyword = nameof(PetActionEffectEvent)
                });
            };
        }

        public void DamageTextEffectEventHandle(DamageTextEffectEvent eventData)
        {
            if (eventData.PetId == null || eventData.PetId != mBattlePetData.ID)
            {
                return;
            }
            // The text fades over 2s while it scales to Size with an elastic ease. After the 2s
            // interval it is destroyed and ContinueEvent is sent.
            mDamageTextEffectPrefab.InstantiateWithParent(Effect).Self(s =>
            {
                s.GetComponentInChildren<Text>().text = eventData.Text;
                s.GetComponentInChildren<Text>().color = eventData.Color;
                var seq = DOTween.Sequence();
                seq.AppendCallback(() =>
                {
                    s.GetComponent<CanvasGroup>().DOFade(0f, 2f);
                    s.transform.DOScale(eventData.Size, 2f).SetEase(Ease.OutElastic);
                });
                seq.AppendInterval(2);
                seq.OnComplete(() =>
                {
                    s.DestroySelfGracefully();
                    TypeEventSystem.Global.Send(new ContinueEvent()
                    {
                        Keyword = nameof(DamageTextEffectEvent)
                    });
                });
            });
        }

        public void CloseSelf()
        {
            //游戏主界面卸载Spine和阴影
            mDamageTextEffectPrefab = null;

            // The loader is recycled before the GameObject is destroyed.
            mResLoader.Recycle2Cache();
            mResLoader = null;

            gameObject.DestroySelfGracefully();
        }
    }
}
