/*
 * Shows a save slot's title and its save time formatted as year/month/day hour:minute.
 */
using QFramework;
using UnityEngine.UI;

namespace Torvibex
{
	public class btn_SaveSlot : ViewController
	{
		public Button SelfButton;
		public Text text_SaveTitle;
		public Text text_SaveTime;

		public void Init(SaveData saveData)
		{
			text_SaveTitle.text = saveData.SaveTitle;
			text_SaveTime.text = saveData.SaveTime.ToString("yyyy/MM/dd HH:mm");
		}
	}
}
