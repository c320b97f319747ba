/*
 * Builds a Spine skin from CustomData and tints slots from the same entries. UpdateSkin merges
 * every skin named key plus value into one "custom" skin, applies it, then calls UpdateSlotColor.
 * UpdateSlotColor reads the value of each entry whose key names a slot as a hex color.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

namespace Torvibex
{
    public class CharacterCustomizer : MonoBehaviour
    {
        public Skeleton Skeleton;
        public Spine.AnimationState AnimationState;
        public Dictionary<string, string> CustomData;

        public void UpdateSkin()
        {
            var skeletonData = Skeleton.Data;
            var customizedSkin = new Skin("custom");
            foreach (var item in CustomData)
            {
                // For example, key "hair" with value "02" looks up the skin "hair02"; names with
                // no matching skin are skipped.
                var skin = skeletonData.FindSkin(item.Key + item.Value);
                if (skin != null)
                {
                    customizedSkin.AddSkin(skin);
                }
            }
            Skeleton.SetSkin(customizedSkin);
            Skeleton.SetSlotsToSetupPose();
            AnimationState.Apply(Skeleton);

            UpdateSlotColor();
        }

        public void UpdateSlotColor()
        {
            foreach (var item in CustomData)
            {
                var slot = Skeleton.FindSlot(item.Key);
                if (slot != null)
                {
                    // The value gets a "#" prefix, so "ff0000" is parsed as "#ff0000", red.
                    ColorUtility.TryParseHtmlString($"#{item.Value}", out var colorResult);
                    slot.SetColor(colorResult);
                }
            }
        }
    }
}
