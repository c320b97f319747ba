/*
 * Sets a menu button overlay's icon and its title, which passes through Localized before display.
 */
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
	public class img_MenuBtnMask : ViewController
	{
		public Image img_Icon;
		public Text text_Title;

		public void Init(Sprite icon, string title)
		{
			img_Icon.sprite = icon;
			text_Title.text = title.Localized();
		}
	}
}
