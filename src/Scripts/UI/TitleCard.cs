/*
 * Sets a card's icon, taken from the same synchronously loaded UI atlas, and its title text.
 */
using QFramework;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
	public class TitleCard : ViewController
	{
		public Image img_Icon;
		public Text text_Title;

		public void Init(string icon, string title)
		{
			img_Icon.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_XueFen).GetSprite(icon);
			text_Title.text = title;
		}
	}
}
