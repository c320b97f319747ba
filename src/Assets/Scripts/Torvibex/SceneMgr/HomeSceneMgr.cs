/*
 * On entering the scene, plays audio table entry 10000 on a loop and opens the home panel; on exit
 * it closes that panel and leaves the music alone, and it has no per-frame work.
 */
using QFramework;

namespace Torvibex
{
	public class HomeSceneMgr : ViewController, ISceneMgr, IController
	{
		public void EnterScene()
		{
			AudioKit.PlayMusic(this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[10000].AudioName, loop: true);
			UIKit.OpenPanel<UIHomePanel>();
		}

		public void ExitScene()
		{
			UIKit.ClosePanel<UIHomePanel>();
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
