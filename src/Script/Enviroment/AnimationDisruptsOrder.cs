/*
 * Hides the object at start, then shows it after a random delay up to 0.1 s unless it was
 * destroyed first.
 */
using QFramework;
using UnityEngine;
namespace Torvibex
{
    public class AnimationDisruptsOrder : MonoBehaviour
    {
        void Start()
        {
            gameObject.Hide();
            ActionKit.Delay(Random.value * 0.1f, () =>
            {
                if (this == null) return;
                gameObject.Show();
            }).StartGlobal();

        }
    }
}
