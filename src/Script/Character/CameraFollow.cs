/*
 * Moves the camera smoothly after a target's 2D position, keeping the followed point inside ClampX
 * and ClampY, where x of each vector is the minimum and y the maximum. Start falls back to the
 * object tagged Player and jumps to it once; LateUpdate then eases toward the clamped point each
 * frame, after other scripts have moved the target.
 */
using UnityEngine;

namespace Torvibex
{
    public class CameraFollow : MonoBehaviour
    {
        public Transform TargetTransform;    // 相机跟随目标
        public float smoothTime = 0.3f;      // 平滑时间
        /// <summary>
        /// SmoothDamp's carried-over speed; it must persist between frames for the easing to stay
        /// continuous.
        /// </summary>
        private Vector3 velocity = Vector3.zero; // 速度缓冲
        public Vector2 ClampX;
        public Vector2 ClampY;
        void Start()
        {
            if (TargetTransform == null)
            {
                var targetObj = GameObject.FindGameObjectWithTag("Player");
                if (targetObj != null)
                {
                    TargetTransform = targetObj.transform;
                    // 使用2D坐标并Clamp
                    var clampedX = Mathf.Clamp(targetObj.transform.position.x, ClampX.x, ClampX.y);
                    var clampedY = Mathf.Clamp(targetObj.transform.position.y, ClampY.x, ClampY.y);

                    // 正确设置相机位置
                    transform.position = new Vector3(clampedX, clampedY, -10);
                }

            }
        }

        void LateUpdate()
        {
            if (TargetTransform == null) return;
            // Example: with ClampX (0, 10) and the target at x 12, the camera aims at x 10.
            float clampedX = Mathf.Clamp(TargetTransform.position.x, ClampX.x, ClampX.y);
            float clampedY = Mathf.Clamp(TargetTransform.position.y, ClampY.x, ClampY.y);
            Vector3 newPosition = new Vector3(clampedX, clampedY, 0); // Z轴固定
            transform.position = Vector3.SmoothDamp(transform.position, newPosition, ref velocity, smoothTime);

        }

        public void SetTarget(Transform transform)
        {
            TargetTransform = transform;
        }
    }
}
