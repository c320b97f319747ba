/*
 * Shows a pet's experience gain after a battle. Init fills in the name, icon, gender sprite and
 * level text, and sets the bar to where the pet stood before the gain. The TakeExp coroutine then
 * plays the gain: it fills the bar to full and runs the level-up animation for each level crossed,
 * then fills the remaining amount. Level thresholds are the level cubed, so reaching the next
 * level needs (level+1)^3 total exp. Init must run before TakeExp, because TakeExp works from the
 * level, exp and pending gain that Init stores.
 */
using DG.Tweening;
using QFramework;
using System.Collections;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
	public class PetGetExpTips : ViewController, IController
	{
		/// <summary>
		/// Total exp at which the next level is reached, e.g. level 4 gives 5^3 = 125, while the
		/// current level began at 4^3 = 64.
		/// </summary>
		private int mNextLevelExp => Mathf.RoundToInt(Mathf.Pow(mLevel + 1, 3));
		private int mCurLevelThresholdExp => Mathf.RoundToInt(Mathf.Pow(mLevel, 3));
		private int mLevel;
		private int mExp;
		private int mTakeExp;

		public Image img_icon;
		public Image img_Gender;
		public Text text_Level;
		public Text text_PetName;
		public Slider slider_ExpBar;
		public Text text_ExpBar;
		
		public void Init(BattlePetData battlePetData, int takeExp, int prevLevel)
		{
			mTakeExp = takeExp;
			mLevel = prevLevel;
			// Recovers the exp held before the gain by subtracting it from the stored total, so
			// battlePetData must already include the gain.
			mExp = battlePetData.Exp - takeExp;
			text_Level.text = string.Format("Lv.{0}", mLevel);
			text_PetName.text = battlePetData.NickName == "" ? battlePetData.GetInfoData().Name.Localized() : battlePetData.NickName;
						
			ResLoader resLoader = ResLoader.Allocate();
			img_icon.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(battlePetData.GetInfoData().Icon);
			img_Gender.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite(string.Format("UI_ChongWu_Gender_{0}",battlePetData.Gender == 0 ? 1 : 2));
			// Progress within the current level, e.g. level 4 with 94 exp gives (94-64)/(125-64) =
			// 30/61 ≈ 0.49.
			slider_ExpBar.value = (float)(mExp - mCurLevelThresholdExp) / (mNextLevelExp - mCurLevelThresholdExp);
			text_ExpBar.Hide();
        }

		public IEnumerator TakeExp()
		{
			text_ExpBar.Show();
			text_ExpBar.text = string.Format("EXP +{0}", mTakeExp);
			while (mTakeExp > 0)
			{
				// Level-up step: e.g. level 4 with 94 exp and 50 to add uses 31 to reach 125,
				// leaves 19, and becomes level 5; next pass 125+19 < 216 takes the else branch.
				if (mExp + mTakeExp >= mNextLevelExp)
				{
					var prevLevelThresholdExp = mCurLevelThresholdExp;
					var prevExp = mExp;
					var prevValue = (prevExp - prevLevelThresholdExp) / (float)(mNextLevelExp - prevLevelThresholdExp);
					mTakeExp -= mNextLevelExp - prevExp;
					mExp = mNextLevelExp;
					yield return PetGetExpAnimation(prevValue, 1);
					// The level is raised after the fill but before the level-up animation, whose
					// callback writes the new level into the text.
					mLevel++;		
					yield return PetLevelUpAnimation();
				}
				else
				{
					var prevLevelThresholdExp = mCurLevelThresholdExp;
					var prevExp = mExp;
					var nextLevelThresholdExp = mNextLevelExp;
					var nextExp = mExp + mTakeExp;
					var prevValue = (prevExp - prevLevelThresholdExp) / (float)(nextLevelThresholdExp - prevLevelThresholdExp);
					var nextValue = (nextExp - prevLevelThresholdExp) / (float)(nextLevelThresholdExp - prevLevelThresholdExp);
					mTakeExp = 0;
					mExp += mTakeExp;
					yield return PetGetExpAnimation(prevValue, nextValue);
				}
			}
		}

		public IEnumerator PetGetExpAnimation(float startValue, float endValue)
		{
			slider_ExpBar.value = startValue;
			// Duration is proportional to the filled fraction, so a full bar takes one second and
			// a half bar half a second.
			var duration = (endValue - startValue) * 1f;
			DOTween.To(() => slider_ExpBar.value, x => slider_ExpBar.value = x, endValue, duration).SetEase(Ease.Linear).OnStart(() => {
				AudioKit.PlaySound(this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[10037].AudioName);});

			yield return new WaitForSeconds(duration);
		}
		
		public IEnumerator PetLevelUpAnimation()
		{
			var seq = DOTween.Sequence();
			seq.Append(text_Level.DOColor(Color.yellow, 0.125f));
			seq.AppendCallback(() =>
			{
				AudioKit.PlaySound(this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[10038].AudioName);
				text_Level.text = string.Format("Lv.{0}", mLevel);
			});
			// Yoyo over two loops grows the text to scale 2 and back, 0.25 s each way.
			seq.Append(text_Level.transform.DOScale(2, 0.25f).SetLoops(2, LoopType.Yoyo));
			seq.Append(text_Level.DOColor(Color.white, 0.125f));
			// The coroutine resumes after 0.5 s while the sequence keeps running on its own to the
			// final color fade.
			yield return new WaitForSeconds(0.5f);
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
