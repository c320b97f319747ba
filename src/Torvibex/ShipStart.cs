/*
 * On Start, shows the move effect and moves ShipGO to TargetPosition over 20 seconds with an
 * OutBack ease, which overshoots slightly before settling.
 */
using DG.Tweening;
using QFramework;
using UnityEngine;

namespace Torvibex
{
	public class ShipStart : ViewController
    {
		public Vector3 TargetPosition;
        public GameObject ShipGO;
        public GameObject ShipMoveEffect;

        void Start()
		{
            this.ShipMoveEffect.Show();
            this.ShipGO.transform.DOMove(TargetPosition, 20).SetEase(Ease.OutBack);
            // 记录日志，方便调试
            Debug.Log("船移动到目标位置");
        }
	}
}
