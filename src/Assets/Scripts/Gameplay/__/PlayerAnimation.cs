/*
 * Presentation layer for the player. It finds the Spine skeleton, shadow, tool sprite, speech and
 * emoji anchors, and light manager among its children, and applies the saved character
 * customization to the skeleton. It also forwards Spine animation events through
 * OnCharacterSpineEvent, which the audio handler listens to. The remaining methods are thin
 * switches on these children, plus speech bubbles throttled by a countdown and emoji popups that
 * scale in and out with DOTween. Its ResLoader loads the prefabs, atlas and emoji objects, and is
 * recycled in OnDestroy.
 */
using DG.Tweening;
using QFramework;
using Spine;
using System;
using System.Collections.Generic;
using UnityEngine;
using Event = Spine.Event;

namespace Torvibex
{
    /// <summary>
    /// 动画处理
    /// </summary>
    public class PlayerAnimation : MonoBehaviour
    {
        /// <summary>
        /// Seconds left before another throttled Talk may show; Talk sets it to 10 and Update
        /// counts it down to zero or just below.
        /// </summary>
        [SerializeField] private float mTalkCountDown;
        private ResLoader mResLoader;
        private Spine.Unity.SkeletonAnimation mCharacterSpine;
        private SpriteRenderer mCharacterShadow;
        private SpriteRenderer mGrassMask;
        private SpriteRenderer mTool;
        private Transform mPin_Talk;
        private Transform mPin_Emoji;
        private LightMgr mLightMgr;
        private PlayerInputHandler mPlayerInputHandler;

        private GameObject mQuickTalkPrefab;

        /// <summary>
        /// 角色的绑定骨骼事件
        /// </summary>
        public event Action<TrackEntry, Event> OnCharacterSpineEvent;

        private void Start()
        {
            mResLoader = ResLoader.Allocate();
            // Children are looked up by exact name, so renaming CharacterSpine, CharacterShadow,
            // Tool, GrassMask, Pin_Talk, Pin_Emoji or LightMgr breaks Start.
            mCharacterSpine = transform.Find("CharacterSpine").GetComponent<Spine.Unity.SkeletonAnimation>();
            mCharacterShadow = transform.Find("CharacterShadow").GetComponent<SpriteRenderer>();
            mTool = transform.Find("Tool").GetComponent<SpriteRenderer>();
            mGrassMask = transform.Find("GrassMask").GetComponent<SpriteRenderer>();
            mPin_Talk = transform.Find("Pin_Talk");
            mPin_Emoji = transform.Find("Pin_Emoji");
            mLightMgr = transform.Find("LightMgr").GetComponent<LightMgr>();
            // This relies on Player.Start having already set Instance.
            mPlayerInputHandler = Player.Instance.PlayerInputHandler;

            mQuickTalkPrefab = mResLoader.LoadSync<GameObject>("QuickTalk"); // 加载预制表现
            /************皮肤数据**********/
            Game.Interface.GetModel<PlayerModel>(); // 初始化模型
            // Skeleton and AnimationState are handed over before UpdateSkin and UpdateSlotColor,
            // which then apply the queried custom data.
            var customizer = mCharacterSpine.GetComponent<CharacterCustomizer>();
            customizer.Skeleton = mCharacterSpine.skeleton;
            customizer.AnimationState = mCharacterSpine.AnimationState;
            customizer.CustomData = Game.Interface.SendQuery(new Query_GetCharacterCustomData()); // 获取信息
            customizer.UpdateSkin();
            customizer.UpdateSlotColor();

            // Subscribers to OnCharacterSpineEvent receive every Spine event from the character's
            // animation state, unfiltered.
            mCharacterSpine.AnimationState.Event += (TrackEntry TrackEntry, Event Event) =>
            {
                OnCharacterSpineEvent?.Invoke(TrackEntry, Event);
            };
        }

        private void Update()
        {
            if (mTalkCountDown > 0)
            {
                mTalkCountDown -= Time.deltaTime;
            }
        }

        private void OnDestroy()
        {
            if (mResLoader != null)
            {
                // Returns the loader and what it loaded to the cache, and nulls the field so this
                // runs only once.
                mResLoader.Recycle2Cache();
                mResLoader = null;
            }
        }

        /// <summary>
        /// 设置动画
        /// </summary>
        /// <param name="AniName"></param>
        /// <param name="loop"></param>
        public void SetAnimation(string AniName, bool loop = true)
        {
            mCharacterSpine.loop = loop;
            // Clearing the name first makes the next assignment differ from the current one, so
            // requesting the clip already playing, such as Walk twice, sets it again with the new
            // loop flag.
            if (mCharacterSpine.AnimationName == AniName)
            {
                mCharacterSpine.AnimationName = "";
            }
            mCharacterSpine.AnimationName = AniName;
        }

        /// <summary>
        /// 朝向
        /// </summary>
        /// <param name="anglesValue"></param>
        public void Flip(float anglesValue)
        {
            Vector3 CurScale = mCharacterSpine.transform.localScale;
            // Exactly 90 and 270 keep the current facing; otherwise 180 gives x = -1, while 0 or
            // 300 give x = 1. Only the x scale changes.
            if (anglesValue == 90 || anglesValue == 270)
            {
                return;
            }
            CurScale.x = anglesValue > 90 && anglesValue < 270 ? -1 : 1;
            mCharacterSpine.transform.localScale = CurScale;
        }

        /// <summary>
        /// 遮罩显示
        /// </summary>
        /// <param name="On"></param>
        public void ShowGrassMask(bool On)
        {
        }

        /// <summary>
        /// 角色影子
        /// </summary>
        /// <param name="On"></param>
        public void ShowCharacterShadow(bool On)
        {
            mCharacterShadow.enabled = On;
        }

        /// <summary>
        /// 显示角色工具
        /// </summary>
        /// <param name="On"></param>
        public void ShowTool(bool On)
        {
            mTool.enabled = On;
        }

        /// <summary>
        /// 设置角色工具图标
        /// </summary>
        /// <param name="icon"></param>
        public void SetToolSprite(string icon)
        {
            // The icon atlas is loaded through the same loader on each call, and the sprite is
            // picked from it by name.
            mTool.sprite = mResLoader.LoadSync<UnityEngine.U2D.SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(icon);
        }

        /// <summary>
        /// 快捷交谈
        /// </summary>
        /// <param name="str"></param>
        /// <param name="waitCountDown"></param>
        public void Talk(string str, bool waitCountDown = true)
        {
            // Empty text is ignored. With waitCountDown true, a line within 10 seconds of the last
            // shown one is dropped, while false always shows and restarts the 10 seconds.
            if (string.IsNullOrEmpty(str)) return;
            if (waitCountDown && mTalkCountDown > 0) return;
            mTalkCountDown = 10;
            // Only one bubble exists at a time: the previous one is destroyed before a new
            // QuickTalk instance is parented under Pin_Talk.
            mPin_Talk.DestroyChildren();
            mQuickTalkPrefab.InstantiateWithParent(mPin_Talk).Self(s =>
            {
                s.GetComponent<QuickTalkControl>().SetText(str);
            });
        }

        /// <summary>
        /// 交互表情
        /// </summary>
        /// <param name="emojiName"></param>
        public void PlayEmojiAnimation(string emojiName)
        {
            if (string.IsNullOrEmpty(emojiName)) return;
            // The same one-at-a-time rule applies to emoji, and emojiName is used directly as the
            // resource name to load.
            mPin_Emoji.DestroyChildren();
            mResLoader.LoadSync<GameObject>(emojiName).InstantiateWithParent(mPin_Emoji).Self(s =>
            {
                // The emoji pops in over 0.25 s, holds for 1 s and shrinks over 0.25 s, then the
                // anchor is cleared, about 1.5 s in total.
                s.transform.localScale = Vector3.zero;
                var mySequence = DG.Tweening.DOTween.Sequence();
                mySequence.Append(s.transform.DOScale(1, 0.25f));
                mySequence.AppendInterval(1f);
                mySequence.Append(s.transform.DOScale(0, 0.25f));
                mySequence.OnComplete(() =>
                {
                    mPin_Emoji.DestroyChildren();
                });
            });
        }

        /// <summary>
        /// 自身发光源开关
        /// </summary>
        /// <param name="On"></param>
        public void SwitchSelfLuminous(bool On)
        {
            if (On)
            {
                mLightMgr.Show();
            }
            else
            {
                mLightMgr.Hide();
            }
        }

        /// <summary>
        /// 初始化自身发光源
        /// </summary>
        /// <param name="lightSettingDatas"></param>
        public void InitSelfLuminousSetting(List<LightSettingData> lightSettingDatas)
        {
            // The settings must be assigned before AmbientLightInit, which works from
            // SceneLightSettingDatas.
            mLightMgr.SceneLightSettingDatas = lightSettingDatas;
            mLightMgr.AmbientLightInit();
        }
    }
}
