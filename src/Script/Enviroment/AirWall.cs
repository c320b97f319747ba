/*
 * When an object tagged Player touches the Tirgger collider, the attached PlotSequence is
 * triggered; the listener is removed when this GameObject is destroyed.
 */
using QFramework;
using UnityEngine;
namespace Torvibex
{
    public class AirWall : ViewController
    {
        public string Key;
        private void Start()
        {
            Tirgger.OnTriggerEnter2DEvent(t =>
            {
                if (t.tag == "Player")
                {
                    SelfPlotSequence.TriggerSequence();
                }
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
        }
        public BoxCollider2D Colloder
;
        public BoxCollider2D Tirgger
;
        public PlotSequence SelfPlotSequence
;
    }
}
