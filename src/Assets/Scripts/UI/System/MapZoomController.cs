/*
 * Zooms the map content with the mouse wheel around the point under the cursor, keeping the scale
 * between minZoom and maxZoom.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using QFramework;

namespace Torvibex
{
    public class MapZoomController : MonoBehaviour
    {
        public ScrollRect scrollRect;
        public RectTransform content;
        public float zoomSpeed = 0.0005f;
        public float minZoom = 1f;
        public float maxZoom = 5f;

        void Start()
        {
            if (scrollRect != null)
            {
                // Zero sensitivity stops the ScrollRect from also scrolling when the wheel turns.
                scrollRect.scrollSensitivity = 0f; // 关闭默认滚动
            }
        }

        void Update()
        {
            float scroll = Mouse.current.scroll.ReadValue().y;

            if (scroll != 0)
            {
                Zoom(scroll);
            }
        }

        void Zoom(float delta)
        {
            // 记录原始缩放值
            Vector3 oldScale = content.localScale;
            Vector2 oldAnchoredPos = content.anchoredPosition;
            
            // 计算新的缩放值
            float zoom = 1 + delta * zoomSpeed;
            // Example: a scroll of 120 at zoomSpeed 0.0005 gives a factor of 1.06, so scale 2
            // becomes 2.12. The result is clamped to 1 through 5 by default.
            float newScaleValue = Mathf.Clamp(content.localScale.x * zoom, minZoom, maxZoom);
            
            // 获取鼠标在content内的本地坐标（base点）
            RectTransformUtility.ScreenPointToLocalPointInRectangle(content,
                (Vector2)Input.mousePosition, null, out Vector2 basePoint);

            // 应用新缩放
            content.localScale = new Vector3(newScaleValue, newScaleValue, 1);
            
            // 计算位移补偿，让basePoint保持不动
            Vector2 postZoomPoint = basePoint * (newScaleValue / oldScale.x);
            // Example: cursor at local (100, 0), scale going from 2 to 2.12. The point scales by
            // 1.06 to (106, 0), so the content shifts 6 units left.
            Vector2 offset = postZoomPoint - basePoint;
            content.anchoredPosition = oldAnchoredPos - offset;
        }
    }
}
