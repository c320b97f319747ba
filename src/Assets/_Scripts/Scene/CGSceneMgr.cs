/*
 * Shows a cutscene. EnterScene reads the CG name from a temporary game-state flag, loads the
 * prefab of that name and instantiates it. ExitScene returns the loader's resources to the cache.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
    public class CGSceneMgr : ViewController,ISceneMgr,IController
    {
        public static CGSceneMgr Instance { get; private set; }
        
        private ResLoader mResLoader;
        
        public void EnterScene()
        {
            Instance = this;

            var cgName = this.SendQuery(new Query_GetGameStateFlag<string>(){Key = ConfigModel.Flag_Temp_CGName});
            
            mResLoader = ResLoader.Allocate();
            
            // The flag value must name a loadable GameObject asset.
            mResLoader.LoadSync<GameObject>(cgName).Instantiate();
        }

        public void ExitScene()
        {
            mResLoader.Recycle2Cache();
            mResLoader = null;
            Instance = null;
        }

        public void UpdateScene()
        {
           
        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
