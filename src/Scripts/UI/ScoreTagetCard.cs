/*
 * Fills a score card view from its arguments. Both sprites come from one UI atlas loaded
 * synchronously, the completed mark is shown or hidden, and the texts and the progress slider are
 * set.
 */
using QFramework;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
	public class ScoreTagetCard : ViewController
	{
		public Image img_BG;
		public Image img_Icon;
		public Image img_Completed;
		public Text text_Title;
		public Text text_Desc;
		public Text text_Score;
		public Text text_Progress;
		public Slider sr_Progress;

		public void Init(bool isCompleted, string title, string icon, string desc, string scoreText, string progressText, string bgSprite, float progress)
		{
			var atlas = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_XueFen);
			img_BG.sprite = atlas.GetSprite(bgSprite);
			img_Icon.sprite = atlas.GetSprite(icon);
			img_Completed.enabled = isCompleted;
			text_Title.text = title;
			text_Desc.text = desc;
			text_Score.text = scoreText;
			text_Progress.text = progressText;
			// The slider clamps progress to its own min and max.
			sr_Progress.value = progress;
		}
	}
}
