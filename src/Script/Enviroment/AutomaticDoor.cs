/*
 * Slides two door halves along local x with DOTween: any collider entering the trigger opens them
 * to their end positions and any leaving closes them to their start positions, each move taking
 * Duration seconds.
 */
using DG.Tweening;
using QFramework;
using UnityEngine;
namespace Torvibex
{
    public class AutomaticDoor : ViewController
    {
        public float LeftDoorStartPositionX;
        public float LeftDoorEndPositionX;

        public float RightDoorStartPositionX;
        public float RightDoorEndPositionX;

        public float Duration;


        public SpriteRenderer LeftDoor;
        public SpriteRenderer RightDoor;
        public BoxCollider2D SelfBoxCollider2D;



        void OnTriggerEnter2D(Collider2D collision)
        {
            SwitchDoor(true);
        }

        /// <summary>
        /// 这里用于关门
        /// </summary>
        /// <param name="collision"></param>
        void OnTriggerExit2D(Collider2D collision)
        {
            SwitchDoor(false);
        }

        public void SwitchDoor(bool On)
        {
            // Killing running tweens first lets a reversal start from wherever the doors are now,
            // instead of two tweens moving the same transform.
            LeftDoor.transform.DOKill(false);
            RightDoor.transform.DOKill(false);
            if (On == true)
            {
                LeftDoor.transform.DOLocalMoveX(LeftDoorEndPositionX, Duration);
                RightDoor.transform.DOLocalMoveX(RightDoorEndPositionX, Duration);
            }
            else
            {
                LeftDoor.transform.DOLocalMoveX(LeftDoorStartPositionX, Duration);
                RightDoor.transform.DOLocalMoveX(RightDoorStartPositionX, Duration);
            }
        }
    }
}
