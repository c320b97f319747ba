/*
 * Applies the saved character customization to a child Spine skeleton in Start. This is the same
 * skin and slot-colour setup that PlayerAnimation performs, without any movement, animation or
 * event handling.
 */
using UnityEngine;
using QFramework;

namespace Torvibex
{
    /// <summary>
    /// 另一个脚本。
    /// </summary>
    public class PlayerApp : ViewController, IController
    {
        // 获取 Spine.Unity.SkeletonAnimation 组件
        private Spine.Unity.SkeletonAnimation mCharacterSpine;
        private SpriteRenderer mCharacterShadow;

        void Start()
        {
            #region 初始化个人数据
            mCharacterSpine = transform.Find("CharacterSpine").GetComponent<Spine.Unity.SkeletonAnimation>();
            mCharacterShadow = transform.Find("CharacterShadow").GetComponent<SpriteRenderer>();
            /************皮肤数据**********/
            this.GetModel<PlayerModel>(); // 初始化模型
            // Skeleton and AnimationState must be set before UpdateSkin and UpdateSlotColor apply
            // the queried data.
            var customizer = mCharacterSpine.GetComponent<CharacterCustomizer>();
            customizer.Skeleton = mCharacterSpine.skeleton;
            customizer.AnimationState = mCharacterSpine.AnimationState;
            customizer.CustomData = this.SendQuery(new Query_GetCharacterCustomData()); // 获取信息
            customizer.UpdateSkin();
            customizer.UpdateSlotColor();
            #endregion
        }

        /// <summary>
        /// Binds to the Game architecture, so this.GetModel and this.SendQuery in Start resolve
        /// there.
        /// </summary>
        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
