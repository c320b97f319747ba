/*
 * On Start, fades this UI's CanvasGroup from 0 to 1 and scales it from 0.9 to 1, both over 0.25 s.
 */
using UnityEngine;
using DG.Tweening;

namespace Torvibex
{
	[RequireComponent(typeof(CanvasGroup))]
	public class UIDotween_ShowAndClose : MonoBehaviour
	{
		private void Start()
		{
			transform.GetComponent<CanvasGroup>().alpha = 0;
			transform.localScale = Vector3.one * 0.9f;
			transform.GetComponent<CanvasGroup>().DOFade(1,0.25f);
			transform.DOScale(1,0.25f);
		}
		
		
		private void OnDestroy()
		{
			// Kills both tweens so neither keeps animating a destroyed object.
			transform.GetComponent<CanvasGroup>().DOKill();
			transform.DOKill();
		}
	}
}
