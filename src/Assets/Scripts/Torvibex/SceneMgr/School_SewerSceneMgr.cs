/*
 * Sets up the school sewer scene with the music stopped, the player at its saved coordinates and
 * the tilemap initialised. Its title panel uses the localization key "Sewer of School". As in the
 * sibling scenes, time-driven systems advance in UpdateScene only while the time switch flag is
 * on. ExitScene turns the switch off, hides the pointer icon and recycles the per-scene loader.
 */
using QFramework;
using UnityEngine;
namespace Torvibex
{
	public class School_SewerSceneMgr : ViewController,ISceneMgr,IController
	{
		ResLoader mResLoader;
		GameObject mPlayer;
		bool mTimeSwitch;
		public static School_SewerSceneMgr Instance { get; private set; }
		
		public void EnterScene()
		{
			Instance = this;
			AudioKit.StopMusic();
			mResLoader = ResLoader.Allocate();
			UIKit.OpenPanel<UIEscMenuPanel>();
			UIKit.OpenPanel<UITipsPop>(UILevel.PopUI);
			// The discard overlay is opened at the Bg level, while tips use PopUI.
			UIKit.OpenPanel<UIDiscardOverlayPanel>(UILevel.Bg);
			Pointer.Instance.PointerIconSwich(true);
			mPlayer = mResLoader.LoadSync<GameObject>("Player").Instantiate();
			var playerPositionX = this.SendQuery(new Query_GetGameStateFlag<float>
			{
				Key = ConfigModel.Flag_PlayerModel_CurrutScenePositionX
			});
			var playerPositionY = this.SendQuery(new Query_GetGameStateFlag<float>
			{
				Key = ConfigModel.Flag_PlayerModel_CurrutScenePositionY
			});
			mPlayer.Position(new Vector3(playerPositionX,playerPositionY));
			TilemapMgr.Instance.Init();
			// The scene name is a localization key, and Localized() turns it into the displayed
			// title.
			UIKit.OpenPanel<UISceneStartTitlePanel>(new UISceneStartTitlePanelData()
			{
				ScenenName = "Sewer of School".Localized()
			});
			TypeEventSystem.Global.Register<TimeSwitchChangeEvent>(e =>
			{
				mTimeSwitch = e.On;
			}).UnRegisterWhenGameObjectDestroyed(gameObject);
			
			this.SendCommand(new Command_SetTimeSwitch()
			{
				On = true
			});
		}

		public void ExitScene()
		{
			this.SendCommand(new Command_SetTimeSwitch()
			{
				On = false
			});
			Pointer.Instance.PointerIconSwich(false);
			// The loader and player references are released here. The panels opened in EnterScene
			// are not closed by this method.
			mResLoader.Recycle2Cache();
			mResLoader = null;
			mPlayer = null;
			Instance = null;
		}

		public void UpdateScene()
		{
			// Buff remaining time is updated before the date, and neither runs while the switch is
			// off.
			if (!mTimeSwitch) return;
			this.GetSystem<BuffSystem>().UpdateBuffRemainingTime();
			this.GetSystem<DateSystem>().DateSystemUpdate();
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
