/*
 * Builds the level-up summary panel. Init fills the pet name, icon, gender, level and exp bar from
 * the pet's current data. For each of seven stats it then shows the value recomputed at the
 * previous level beside the current value, and hides the arrow icon when the two match. The panel
 * slides in, stays five seconds and slides out, then sends the "EnterLevelUp" continue event and
 * destroys itself. The enter button skips straight to that end, so the event is sent whether the
 * player waits or clicks.
 */
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
	public class PetLevelInfo : ViewController, IController
	{
		public Image img_icon;
		public Image img_Gender;
		public Text text_Level;
		public Text text_PetName;
		public Slider slider_ExpBar;
		public Text text_ExpBar;
		public RectTransform HP;
		public RectTransform STM;
		public RectTransform ATK;
		public RectTransform DEF;
		public RectTransform SATK;
		public RectTransform SDEF;
		public RectTransform SPED;
		public Button btn_Enter;
		
		public void Init(BattlePetData battlePetData, int levelUpCount)
		{
			// Level before the gain, used only to rebuild the "before" stat values; e.g. level 12
			// after 2 level-ups gives 10.
			var prevLevel = battlePetData.Level - levelUpCount;
			text_Level.text = string.Format("Lv.{0}", battlePetData.Level);
			text_PetName.text = battlePetData.NickName == "" ? battlePetData.GetInfoData().Name.Localized() : battlePetData.NickName;

			ResLoader resLoader = ResLoader.Allocate();
			img_icon.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(battlePetData.GetInfoData().Icon);
			img_Gender.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite(string.Format("UI_ChongWu_Gender_{0}",battlePetData.Gender == 0 ? 1 : 2));
			// Bar and text both show progress inside the current level, using the pet's own
			// threshold values rather than recomputing cubes.
			slider_ExpBar.value = (float)(battlePetData.Exp - battlePetData.CurLevelThresholdExp) / (battlePetData.NextLevelExp - battlePetData.CurLevelThresholdExp);
			text_ExpBar.text = string.Format("{0}/{1}", (battlePetData.Exp - battlePetData.CurLevelThresholdExp),(battlePetData.NextLevelExp - battlePetData.CurLevelThresholdExp));
			
			// HP before is level + 10 + (base + quality) * level / 48, e.g. level 10, base 45,
			// quality 3 gives 10 + 10 + 48*10/48 = 30.
			var beforeHP = Mathf.Round(prevLevel + 10 + (battlePetData.GetInfoData().Hp + battlePetData.HPQuality) * prevLevel / 48f);
			var afterHP = Mathf.RoundToInt((float)battlePetData.HP);
			HP.transform.Find("text_Before").GetComponent<Text>().text = beforeHP.ToString();
			HP.transform.Find("text_After").GetComponent<Text>().text = afterHP.ToString();
			// The arrow is hidden only when the rounded before and after values are equal.
			if (beforeHP == afterHP)
			{
				HP.transform.Find("img_Icon").Hide();
			}
			
			// Stamina before depends only on level, e.g. level 10 gives 0.078 + 4.91 + 18.2 ≈
			// 23.19, rounded to 23.
			var beforeSTM = Mathf.RoundToInt(0.00078f * prevLevel * prevLevel + 0.491f * prevLevel + 18.2f);
			var afterSTM = Mathf.RoundToInt((float)battlePetData.STM);
			STM.transform.Find("text_Before").GetComponent<Text>().text = beforeSTM.ToString();
			STM.transform.Find("text_After").GetComponent<Text>().text = afterSTM.ToString();
			if (beforeSTM == afterSTM)
			{
				STM.transform.Find("img_Icon").Hide();
			}
			
			// Attack, and each stat below, uses 5 + (base + quality) * level / 48, e.g. base 48,
			// quality 0, level 24 gives 29.
			var beforeATK = Mathf.RoundToInt(5f + (battlePetData.GetInfoData().Atk + battlePetData.ATKQuality) * prevLevel / 48f);
			var afterATK = Mathf.RoundToInt(battlePetData.ATK);
			ATK.transform.Find("text_Before").GetComponent<Text>().text = beforeATK.ToString();
			ATK.transform.Find("text_After").GetComponent<Text>().text = afterATK.ToString();
			if (beforeATK == afterATK)
			{
				ATK.transform.Find("img_Icon").Hide();
			}	
			
			var beforeDEF = Mathf.RoundToInt(5f + (battlePetData.GetInfoData().Def + battlePetData.DEFQuality) * prevLevel / 48f);
			var afterDEF = Mathf.RoundToInt(battlePetData.DEF);
			DEF.transform.Find("text_Before").GetComponent<Text>().text = beforeDEF.ToString();
			DEF.transform.Find("text_After").GetComponent<Text>().text = afterDEF.ToString();
			if (beforeDEF == afterDEF)
			{
				DEF.transform.Find("img_Icon").Hide();
			}	
			
			var beforeSATK = Mathf.RoundToInt(5f + (battlePetData.GetInfoData().Satk + battlePetData.SATKQuality) * prevLevel / 48f);
			var afterSATK = Mathf.RoundToInt(battlePetData.SATK);
			SATK.transform.Find("text_Before").GetComponent<Text>().text = beforeSATK.ToString();
			SATK.transform.Find("text_After").GetComponent<Text>().text = afterSATK.ToString();
			if (beforeSATK == afterSATK)
			{
				SATK.transform.Find("img_Icon").Hide();
			}	
			
			var beforeSDEF = Mathf.RoundToInt(5f + (battlePetData.GetInfoData().Sdef + battlePetData.SDEFQuality) * prevLevel / 48f);
			var afterSDEF = Mathf.RoundToInt(battlePetData.SDEF);
			SDEF.transform.Find("text_Before").GetComponent<Text>().text = beforeSDEF.ToString();
			SDEF.transform.Find("text_After").GetComponent<Text>().text = afterSDEF.ToString();
			if (beforeSDEF == afterSDEF)
			{
				SDEF.transform.Find("img_Icon").Hide();
			}	
			
			var beforeSPED = Mathf.RoundToInt(5f + (battlePetData.GetInfoData().Spe + battlePetData.SPEQuality) * prevLevel / 48f);
			var afterSPED = Mathf.RoundToInt(battlePetData.SPE);
			SPED.transform.Find("text_Before").GetComponent<Text>().text = beforeSPED.ToString();
			SPED.transform.Find("text_After").GetComponent<Text>().text = afterSPED.ToString();
			if (beforeSPED == afterSPED)
			{
				SPED.transform.Find("img_Icon").Hide();
			}	
			
			// Starts off to the right at x = 70, slides to -70 in 0.25 s, holds 5 s, then slides
			// back before finishing.
			transform.localPosition = new Vector3(70, transform.localPosition.y, transform.localPosition.z);
			var seq = DOTween.Sequence();
			seq.Append(transform.DOLocalMoveX(-70, 0.25f));
			seq.AppendInterval(5);
			seq.Append(transform.DOLocalMoveX(70, 0.25f));
			seq.OnComplete(()=>
			{
				TypeEventSystem.Global.Send(new ContinueEvent { Keyword = "EnterLevelUp" });
				Destroy(gameObject);
			});
			btn_Enter.onClick.AddListener(()=>
			{
				// Completing the sequence jumps to its end and runs OnComplete, so the click sends
				// the same event and destroys the panel at once.
				seq.Complete();
			});
			
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
