/*
 * Covers an area with a black sprite that fades away when the player enters. With a MaskKey the
 * reveal is saved as a game state flag and read back in Start, so a revealed mask stays clear;
 * without one it fades back when the player leaves. FadeOut, FadeIn and ResetMask let other code
 * drive it directly.
 */
using DG.Tweening;
using QFramework;
using UnityEngine;
namespace Torvibex
{
    public class DarkMask : ViewController
    {
        public string MaskKey;
        public SpriteRenderer SelfSpriteRenderer;
        public PolygonCollider2D SelfBoxCollider2D;

        [SerializeField] private float fadeDuration = 1f; // 渐变持续时间
        [SerializeField] private Ease fadeEase = Ease.Linear; // 渐变缓动类型

        void Start()
        {
            // The flag key joins the interaction-record prefix, an underscore and MaskKey; an
            // empty MaskKey skips the query and counts as not opened.
            var openFlag = MaskKey != "" ? this.SendQuery<bool>(new Query_GetGameStateFlag<bool>()
            {
                Key = ConfigModel.Flag_PlayerModel_InteractDeviceRecord + "_" + MaskKey,
            }) : false;

            // Not opened means fully opaque black, opened means fully transparent.
            SelfSpriteRenderer.color = openFlag == false ? new Color(0, 0, 0, 1) : new Color(0, 0, 0, 0);
        }


        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("Player"))
            {
                if (MaskKey != "")
                {
                    this.SendCommand<bool>(new Command_SetGameStateFlag<bool>()
                    {
                        Flag = ConfigModel.Flag_PlayerModel_InteractDeviceRecord,
                        Key = ConfigModel.Flag_PlayerModel_InteractDeviceRecord + "_" + MaskKey,
                        DefaultValue = true
                    });
                }
                // 使用DOTween淡出
                SelfSpriteRenderer.DOFade(0f, fadeDuration).SetEase(fadeEase);
            }
        }

        /// <summary>
        /// Only unkeyed masks close again; keyed ones stay revealed after the first visit.
        /// </summary>
        void OnTriggerExit2D(Collider2D other)
        {
            if (other.CompareTag("Player") && MaskKey == "")
            {
                // 使用DOTween淡入
                SelfSpriteRenderer.DOFade(1f, fadeDuration).SetEase(fadeEase);
            }
        }

        /// <summary>
        /// 手动触发淡出
        /// </summary>
        public void FadeOut()
        {
            SelfSpriteRenderer.DOFade(0f, fadeDuration).SetEase(fadeEase);
        }

        /// <summary>
        /// 手动触发淡入
        /// </summary>
        public void FadeIn()
        {
            SelfSpriteRenderer.DOFade(1f, fadeDuration).SetEase(fadeEase);
        }

        /// <summary>
        /// 重置遮罩为不透明状态
        /// </summary>
        public void ResetMask()
        {
            SelfSpriteRenderer.color = new Color(0, 0, 0, 1);
        }
    }
}
