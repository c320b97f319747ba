/*
 * Shows a bobbing arrow over tile cell (PosX, PosY) until something is added to the UpEntity_2
 * layer there. If the cell is already occupied at Start, the hint deactivates at once. Otherwise
 * it listens for tile map updates and, on a matching Add, fires its behavior trigger and destroys
 * itself.
 */
using DG.Tweening;
using QFramework;
using UnityEngine;

namespace Torvibex
{
    public class HoeTips : ViewController, IController
    {
        public int PosX;
        public int PosY;
        public SpriteRenderer Arrow;
        public SpecifiedBehaviorEventTrigger SelfSpecifiedBehaviorEventTrigger;

        void Start()
        {
            Arrow.transform.localPosition = new UnityEngine.Vector3(.5f, 0.75f, 0f);
            
            // Loops forever between y 0.75 and 1, one second each way, which is why OnDestroy
            // kills the tween.
            Arrow.transform.DOLocalMoveY(1f, 1).SetLoops(-1, LoopType.Yoyo);

            this.GetSystem<TilemapSystem>().GetBaseTileData((int)ELayerIndex.UpEntity_2, PosX, PosY,
                out TileData tileData);
            if (tileData != null)
            {
                // Returning here skips registering the listener, so this hint stays inactive.
                gameObject.SetActive(false);
                return;
            }

            //种了生物 隐藏提示
            TypeEventSystem.Global.Register<TileMapDataUpdateEvent>((eventData) =>
            {
                if (eventData.Type == (int)ETileMapDataUpdateType.Add
                    && eventData.PosX == PosX
                    && eventData.PosY == PosY
                    && eventData.LayerIndex == (int)ELayerIndex.UpEntity_2)
                {
                    SelfSpecifiedBehaviorEventTrigger.Send();
                    gameObject.DestroySelfGracefully();
                }
            })
                .UnRegisterWhenGameObjectDestroyed(gameObject);
        }

        private void OnDestroy()
        {
            Arrow.transform.DOKill();
        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
