/*
 * Shows a finished-work marker in the world for an item. Init sets the progress image to its
 * completed sprite at full fill, takes the item's icon from the item table by itemID, and shows
 * the count.
 */
using QFramework;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
	public class PlaceWorldTips : ViewController, IController, ICanGetModel
	{
		public Image bg;
		public Image img_WorkingProgress;
		public Image img_WorkingIcon;
		public Text text_WorkingCount;

		public void Init(int itemID,int Count)
		{
			var resLoader=ResLoader.Allocate();
			this.img_WorkingProgress.sprite=resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_Common).GetSprite("UI_Common_ChangJingJingDu_WanCheng");
			// The marker always shows as complete, whatever the count.
			this.img_WorkingProgress.fillAmount = 1f;
			var info=this.GetModel<ConfigModel>().GetTable().TbItem.DataMap[itemID];
            this.img_WorkingIcon.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(info.Icon);
			this.text_WorkingCount.Show();
            this.text_WorkingCount.text = Count.ToString();
        }

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Architecture<Game>.Interface;
		}
	}
}
