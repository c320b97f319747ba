/*
 * Fills a save entry's details from a SaveData: its title and save time, then the player name,
 * localized last scene and coins read from the game-state collector's parallel key and value
 * lists. Without that collector, the three detail texts keep whatever they held.
 */
using System.Collections.Generic;
using QFramework;
using UnityEngine.UI;

namespace Torvibex
{
	public class SaveDataInfo : ViewController
	{
		public Text text_SaveTitle;
		public Text text_SaveTime;
		public Text text_PlayerName;
		public Text text_SceneName;
		public Text text_Coin;
		public Button btn_Enter;
		public Button btn_Delete;

		public void Init(SaveData saveData)
		{
			text_SaveTitle.text = saveData.SaveTitle;
			text_SaveTime.text = saveData.SaveTime.ToString("yyyy/MM/dd HH:mm");
			var states = saveData.Collectors.Find(c => c is GameStateSystemCollector) as GameStateSystemCollector;
			if (states == null)
				return;
			text_PlayerName.text = GetState(states.mStringStatesKey, states.mStringStatesValue, ConfigModel.Flag_PlayerModel_Name);
			text_SceneName.text = GetState(states.mStringStatesKey, states.mStringStatesValue, ConfigModel.Flag_PlayerModel_LastSceneName)?.Localized();
			text_Coin.text = GetState(states.mIntStatesKey, states.mIntStatesValue, ConfigModel.Flag_PlayerModel_Coin).ToString();
		}

		static T GetState<T>(List<string> keys, List<T> values, string key)
		{
			// A missing key gives the default: null for a name, which skips Localized, and 0 for
			// coins.
			int index = keys.IndexOf(key);
			return index == -1 ? default : values[index];
		}
	}
}
