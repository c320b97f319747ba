/*
 * Models a switch that the player toggles with Work and that stores its on/off state in a
 * game-state flag. The flag key is the record prefix plus "_" plus DeviceKey. Start restores the
 * stored state, and SetDeviceStatus writes any change back, then shows OnGameObjects and hides
 * OffGameObjects, or the reverse. A one-time device hides its interaction collider once it is
 * switched on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using QFramework;
using UnityEngine.UI;

namespace Torvibex
{
	public class Env_Trigger_Encounter_Device : ViewController,ICanInteract,IController
	{
		public string DeviceKey;
		public List<GameObject> OnGameObjects;
		public List<GameObject> OffGameObjects;
		public bool IsOnceDevice;

		public string InteractTips;
		public int InteractAudioID;
		/// <summary>
		/// The inspector value is compared against the stored flag in Start. When they already
		/// match, no command is sent and only the visuals are applied.
		/// </summary>
		public bool On;
		
		public BoxCollider2D InteractFocus;
		InteractionOptions mInteractionOptions =  InteractionOptions.Work;
		public void Start()
		{
			// Example: with DeviceKey "Gate", the query reads the key "<record prefix>_Gate".
			SetDeviceStatus(this.SendQuery<bool>(new Query_GetGameStateFlag<bool>() { Key = ConfigModel.Flag_PlayerModel_InteractDeviceRecord + "_" + DeviceKey }));
		}

		public void SetDeviceStatus(bool on)
		{
			// Writes the flag only on an actual change, but the visuals below are refreshed on
			// every call.
			if (On != on)
			{
				On = on;
				this.SendCommand<bool>(new Command_SetGameStateFlag<bool>()
				{
					Flag = ConfigModel.Flag_PlayerModel_InteractDeviceRecord, Key = ConfigModel.Flag_PlayerModel_InteractDeviceRecord + "_" + DeviceKey, DefaultValue = on
				});
			}

			if (On)
			{
				foreach (var i in OnGameObjects)
				{
					i.Show();
				}
				foreach (var i in OffGameObjects)
				{
					i.Hide();
				}
				
				// Once a one-time device is on, hiding its focus collider stops it from being
				// toggled back.
				if (IsOnceDevice)
				{
					InteractFocus.Hide();
				}
			}
			else
			{
				foreach (var i in OnGameObjects)
				{
					i.Hide();
				}
				foreach (var i in OffGameObjects)
				{
					i.Show();
				}
				// Switching off always shows the focus again, even on a one-time device.
				InteractFocus.Show();
			}
		}

		public void Cancel(GameObject gameObject)
		{
		}

		public List<InteractTips> GetInteractType()
		{
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			List<InteractTips> interactTipsList = new List<InteractTips>();
			if ((mInteractionOptions & InteractionOptions.Work) != 0)
			{
				// Offers only the Work option, which is the one that routes to Work below.
				interactTipsList.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Work,ConfigModel.InteractTipsIcon_Interact,InteractTips.Localized(),0.5f));
			}

			LayoutRebuilder.ForceRebuildLayoutImmediate(UIKit.GetPanel<UITipsPop>().InteractTipsList.GetComponent<RectTransform>());
			return interactTipsList;
		}

		public string GetInteractAnimationName(InteractionOptions interactionOption)
		{
			string animName = "";
			switch (interactionOption)
			{
				case InteractionOptions.Work:
					animName = "Work";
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
			return animName;
		}

		public void SwitchInteractEffect(bool on, InteractTrigger trigger)
		{
		}

		public void Interact(GameObject gameObject)
		{
		}

		public void Work(GameObject gameObject)
		{
			// Clears the player's interaction triggers before the state changes and the focus
			// collider may be hidden.
			Player.Instance.PlayerInteract.ClearAllInteractTrigger();
			SetDeviceStatus(!On);
			// InteractAudioID is checked before the lookup, so an ID missing from the table simply
			// plays no sound.
			if (this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap.ContainsKey(InteractAudioID))
			{
				AudioKit.PlaySound(this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[InteractAudioID].AudioName);
			}
		}

		public void Collect(GameObject gameObject)
		{
		}
		
		public void Details(GameObject gameObject)
		{
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
