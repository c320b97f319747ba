/*
 * Exposes Out, which asks the scene system to load the last scene recorded in the save.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
    //跳出cg场景
    public class OutCGScene : MonoBehaviour
    {
        public void Out()
        {
            Game.Interface.GetSystem<SceneSystem>().LoadLastSceneFromSave();
        }
    }
}
