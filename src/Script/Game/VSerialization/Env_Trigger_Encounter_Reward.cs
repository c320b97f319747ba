/*
 * A one-time reward pickup that the player searches through the Work interaction. Start hides it
 * when the game-state flag for this DeviceID is already set. Work hides it, spawns an optional
 * effect, plays a sound, sets that flag and sends Command_GetReward, so each device hands out its
 * reward once. GetInteractType offers a single Search tip because the cached options hold only
 * Work.
 */
using System.Collections.Generic;
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
	public class Env_Trigger_Encounter_Reward : ViewController , ICanInteract, IController
	{
		public string DeviceID;
		public int RewardID;
		public string EffectName;
		public BoxCollider2D InteractFocus;

		public void Start()
		{
			// The key is the record flag name, an underscore, then DeviceID, the same key Work
			// writes; for example, DeviceID "A1" gives "<flag>_A1".
			bool isRecord = Architecture<Game>.Interface.SendQuery(new Query_GetGameStateFlag<bool>()
			{
				Key = ConfigModel.Flag_PlayerModel_InteractDeviceRecord + "_" + DeviceID
			});
			if (isRecord)
			{
                gameObject.Hide();
			}
		}

		#region ICanInteract

		public void Cancel(GameObject gameObject) { }

		public List<InteractTips> GetInteractType()
		{
			// Clears tips left on the pop-up before the new list is built.
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();

			var interactTypes = new List<InteractTips>();
			if ((mInteractionOptions & InteractionOptions.Work) != 0)
			{
				interactTypes.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Work, ConfigModel.InteractTipsIcon_Interact
					, "Search".Localized(), 0.5f));
			}
			// Forces the tip list layout to recompute now, so the new tip is placed in the same
			// frame.
			LayoutRebuilder.ForceRebuildLayoutImmediate(UIKit.GetPanel<UITipsPop>().InteractTipsList.GetComponent<RectTransform>());
			return interactTypes;
		}

		public string GetInteractAnimationName(InteractionOptions interactionOption)
		{
			var animatioonName = "";
			// Only Work maps to an animation name, and every other option returns an empty string.
			switch (interactionOption)
			{
				case InteractionOptions.Work:
					animatioonName = "Work";
					break;
				case InteractionOptions.Interact:
					break;
				case InteractionOptions.Cancel:
					break;
				case InteractionOptions.Interact | InteractionOptions.Cancel:
					break;
				case InteractionOptions.Collect:
					break;
				case InteractionOptions.Details:
					break;
			}

			return animatioonName;
		}

		public void SwitchInteractEffect(bool on, InteractTrigger trigger) { }

		public void Interact(GameObject gameObject) { }

		public void Work(GameObject gameObject)
		{
			Player.Instance.PlayerInteract.ClearAllInteractTrigger();
			this.gameObject.Hide();

			// An empty EffectName skips spawning an effect.
			if (EffectName != "")
			{
				var effect = ResLoader.Allocate().LoadSync<GameObject>(EffectName).Instantiate();
				effect.Position(transform.position);
			}

			var constomer = AudioKit.PlaySound(Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[10044].AudioName);
			Architecture<Game>.Interface.SendCommand(new Command_SetGameStateFlag<bool>()
			{
				Flag = ConfigModel.Flag_PlayerModel_InteractDeviceRecord,
				Key = ConfigModel.Flag_PlayerModel_InteractDeviceRecord + "_" + DeviceID,
				DefaultValue = true
			});
			this.SendCommand(new Command_GetReward()
			{
				RewardID = RewardID,
			});
		}

		public void Collect(GameObject gameObject) { }

		public void Details(GameObject gameObject) { }

		#endregion

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Architecture<Game>.Interface;
		}

		#region Cache

		private InteractionOptions mInteractionOptions = InteractionOptions.Work;

		#endregion
	}
}
