/*
 * Closes all panels, locks the player if one exists, and opens the loading panel with a callback
 * that starts the scene change. The callback registers a one-shot LoadSceneEndEvent handler before
 * it calls NextScene, so the handler is in place before the load begins. That handler passes 0.25f
 * to the loading panel's EndLoad and then unregisters itself.
 */
using Newtonsoft.Json;
using QFramework;
using UnityEngine;

namespace Torvibex
{
    public class Command_ChangeScene : AbstractCommand
    {
        public string NextSceneName;
        public string LoadingAnimationName;
        public string LoadingAnimationPrefabName;

        IUnRegister mUnRegister;
        protected override void OnExecute()
        {
            UIKit.CloseAllPanel();
            if (Player.Instance != null)
            {
                Player.Instance.LockPlayer(true);//将玩家输入和控制器禁止并设置为静态
            }
            UIKit.OpenPanel<UILoadingPanel>(UILevel.PopUI, new UILoadingPanelData()
            {
                LoadingAnimationPrefabName = LoadingAnimationPrefabName,
                LoadingAnimationName = LoadingAnimationName,
                LoadingAction = () =>
                {
                    mUnRegister = TypeEventSystem.Global.Register<LoadSceneEndEvent>((LoadSceneEndEvent eventData) =>
                    {
                        UIKit.GetPanel<UILoadingPanel>().EndLoad(0.25f);
                        mUnRegister.UnRegister();
                    });
                    this.GetSystem<SceneSystem>().NextScene(NextSceneName);
                }
            });
        }
    }
}
