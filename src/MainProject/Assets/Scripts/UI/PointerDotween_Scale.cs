/*
 * Scales the object up to Scale over Duration when the pointer enters and back to 1 when it
 * leaves; no scaling starts while the component is disabled. Killing the running tween first stops
 * a quick exit from fighting an unfinished enter.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Torvibex
{
	// 鼠标悬停时缩放
	public class PointerDotween_Scale : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public float Scale = 1.1f;
		public float Duration = 0.1f;

		public void OnPointerEnter(PointerEventData eventData)
		{
			if (enabled)
				DOScale(Scale, Duration);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			if (enabled)
				DOScale(1, Duration);
		}

		public void DOScale(float scale, float duration)
		{
			transform.DOKill();
			transform.DOScale(scale, duration);
		}
	}
}
