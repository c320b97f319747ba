/*
 * Highlights a sprite by switching the first renderer in SpriteRenderers between its own material
 * and a loaded outline material. Start caches the original material and color, which
 * ShowEffect(false) restores. Only element 0 of the list is ever touched.
 */
using System.Collections.Generic;
using QFramework;
using UnityEngine;

namespace Torvibex
{
    public class HighlightEffect : MonoBehaviour
    {
        public List<SpriteRenderer> SpriteRenderers;
        
        private Material mMaterial;
        private Color mOriginColor;
        private Material mSpriteOutlineMaterial;

        void Start()
        {
            if (SpriteRenderers.Count <= 0)
            {
                return;
            }

            mMaterial = SpriteRenderers[0].material;
            mOriginColor = SpriteRenderers[0].color;
            // Alpha is forced to 1, so turning the highlight off leaves an opaque tint even if the
            // sprite was translucent.
            mOriginColor.a = 1f;
            
            mSpriteOutlineMaterial = ResLoader.Allocate().LoadSync<Material>("Shader Graphs_Sprite Shader_1");
        }

        public void ShowEffect(bool on)
        {
            if (SpriteRenderers.Count <= 0)
            {
                return;
            }

            if (on)
            {
                // If the outline material failed to load, turning the effect on does nothing.
                if (mSpriteOutlineMaterial != null)
                {
                    // The renderer tint goes to white, and the original color is passed to the
                    // outline material's _BaseColor instead.
                    SpriteRenderers[0].color = Color.white;
                    mSpriteOutlineMaterial.SetColor("_BaseColor", mOriginColor);
                    SpriteRenderers[0].material = mSpriteOutlineMaterial;
                }
            }
            else
            {
                SpriteRenderers[0].material = mMaterial;
                SpriteRenderers[0].color = mOriginColor;
            }
        }
    }
}
