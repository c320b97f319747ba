/*
 * Fills one skill button of the battle skill menu from the skill config table by ID. It sets the
 * element icon and background sprites, the name and the cost. For skills with positive power, it
 * shows a tip comparing the skill element against the current enemy pet. The element correction
 * from the battle system picks the tip's arrow sprite, text colour and multiplier text.
 */
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
	public class btn_SkillMenu : ViewController, IController
	{
		public Image img_ElementBg;
		public Image img_ElementIcon;
		public Text text_SkillName;
		public Text text_Expend;
		public Image img_Tips;
		public Button SelfButton;

		public void Init(int skillID)
		{
			// The sprite atlases for this button are loaded through this local loader.
			ResLoader resLoader = ResLoader.Allocate();
			cfg.pet.BattleSkill info = this.GetModel<ConfigModel>().GetTable().TBBattleSkill.DataMap[skillID];
			// Sprite names are built from the element enum's name, so the atlas needs one icon and
			// one background sprite per element.
			this.img_ElementIcon.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite("UI_ChongWu_ShuXing_" + info.Element.ToString());
			this.img_ElementBg.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite("UI_ChongWu_ShuXingDi_" + info.Element.ToString());
			this.text_SkillName.text = info.Name.Localized();
			this.text_Expend.text = info.Spend.ToString();
			// The tip stays hidden for skills whose power is zero or below.
			this.img_Tips.Hide();
			if (info.Power > 0)
			{
				this.img_Tips.Show();
				float correction = this.GetSystem<BattleSystem>().ComputeElementCorrection(info.Element, BattleSceneMgr.Instance.DataContext.CurBattleEnemyPet.ConfigID);
				// Zero is tested before the below-one case, so a zero multiplier gets its own grey
				// sprite rather than the lowered arrow.
				if (correction == 0)
				{
					this.img_Tips.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_Common).GetSprite("UI_Common_JianTouWuXiao");
					Color color;
					ColorUtility.TryParseHtmlString("#9e9e9e", out color);
					this.img_Tips.GetComponentInChildren<Text>().color = color;
					// With power 60 and correction 0, the text reads the localized "POW" followed
					// by "60 x0".
					this.img_Tips.GetComponentInChildren<Text>().text = $"{"POW".Localized()} {info.Power} x{correction}";
				}
				else if (correction == 1)
				{
					this.img_Tips.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_Common).GetSprite("UI_Common_JianTouZhengChang");
					UnityEngine.Color color;
					ColorUtility.TryParseHtmlString("#c5aba1", out color);
					this.img_Tips.GetComponentInChildren<Text>().color = color;
					this.img_Tips.GetComponentInChildren<Text>().text = $"{"POW".Localized()} {info.Power} x{correction}";
				}
				else if (correction > 1)
				{
					this.img_Tips.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_Common).GetSprite("UI_Common_JianTouTiSheng_2");
					Color color;
					ColorUtility.TryParseHtmlString("#89c3ff", out color);
					this.img_Tips.GetComponentInChildren<Text>().color = color;
					this.img_Tips.GetComponentInChildren<Text>().text = $"{"POW".Localized()} {info.Power} x{correction}";
				}
				else if (correction < 1)
				{
					this.img_Tips.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_Common).GetSprite("UI_Common_JianTouXiaJiang_2");
					Color color;
					ColorUtility.TryParseHtmlString("#ff8989", out color);
					this.img_Tips.GetComponentInChildren<Text>().color = color;
					this.img_Tips.GetComponentInChildren<Text>().text = $"{"POW".Localized()} {info.Power} x{correction}";
				}
			}
		}

		private void OnDestroy()
		{
			// Stops tweens on the tip image so none keep running against a destroyed object.
			this.img_Tips.DOKill();
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
