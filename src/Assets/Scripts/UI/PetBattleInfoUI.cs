/*
 * Shows the battle HUD for one side's active pet: level, name, element and gender icons, HP and
 * stamina bars, a row of gourd icons for the team, stat-stage panels and condition badges. Init
 * must run first. It picks the pet from the battle data context, fills every widget, and
 * subscribes to HP, stamina and level-up events plus the pet's condition values. Later changes
 * then arrive as animated tweens. The HP and stamina tweens end by sending a ContinueEvent, which
 * lets the battle flow know the animation is done. CloseSelf releases the resource loader and
 * destroys the object, and the event subscriptions end with it.
 */
using DG.Tweening;
using cfg.pet;
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
	public class PetBattleInfoUI : ViewController, IController
	{
		private ResLoader mResLoader;
		/// <summary>
		/// Local X position used for the slid-out state of the gourd row and the info panel; set by
		/// SetUIOffset.
		/// </summary>
		private float mUIOffset;
		/// <summary>
		/// Pet whose values this panel displays, chosen once in Init and compared by ID in every
		/// event handler.
		/// </summary>
		private BattlePetData mBattlePetData;

		public Button Infos;
		public Text text_Level;
		public Text text_Name;
		public Image img_Element_1;
		public Image img_Element_2;
		public Image img_Gender;
		public Slider slider_HPBar;
		public Text text_Hp;
		public RectTransform StaminaBar;
		public Slider slider_StaminaBar;
		public Text text_Stamina;
		public Image Gourds;
		public Image AbilityInfo_Down;
		public Image AbilityInfo_Up;
		public RectTransform Condition_Left;
		public RectTransform Condition_Right;

		public void Init(TeamType teamType)
		{
			mResLoader = ResLoader.Allocate();
			mBattlePetData = teamType == TeamType.PLAYER ? BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet : BattleSceneMgr.Instance.DataContext.CurBattleEnemyPet;
			// Clears old gourds so a repeat call rebuilds the row instead of appending to it.
			Gourds.transform.DestroyChildren();
			var img_Gourd = mResLoader.LoadSync<GameObject>("img_Gourd");
			var team = teamType == TeamType.PLAYER ? BattleSceneMgr.Instance.DataContext.PlayerTeam : BattleSceneMgr.Instance.DataContext.EnemyTeam;
			// One gourd per team member in team order; GourdBoom later addresses them by the same
			// child index. Members that cannot battle are grayed.
			for (int i = 0; i < team.Count; i++)
			{
				img_Gourd.InstantiateWithParent(Gourds).Self(s =>
				{
					if (!team[i].CanBattle())
					{
						s.GetComponent<Image>().color = Color.gray;
					}
				});
			}
			mBattlePetData.GetInfoData();
			text_Level.text = $"Lv.{mBattlePetData.Level}";
			// An empty nickname falls back to the localized name from the pet's config data.
			text_Name.text = mBattlePetData.NickName == "" ?mBattlePetData.GetInfoData().Name.Localized() : mBattlePetData.NickName;
			mBattlePetData.GetElement(out var element);
			img_Element_1.enabled = true;
			// Reads element[0] unconditionally, so GetElement must yield at least one element; a
			// second element shows the second icon, otherwise it is hidden.
			img_Element_1.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite($"UI_ChongWu_ShuXing_{element[0]}");
			if (element.Count > 1)
			{
				img_Element_2.gameObject.SetActive(true);
				img_Element_2.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite($"UI_ChongWu_ShuXing_{element[1]}");
			}
			else
			{
				img_Element_2.gameObject.SetActive(false);
			}
			img_Gender.enabled = true;
			// Gender 0 maps to sprite suffix 1 and any other value to suffix 2.
			img_Gender.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite($"UI_ChongWu_Gender_{(mBattlePetData.Gender == 0 ? 1 : 2)}");
			text_Hp.text = $"<size=15><b>{Mathf.RoundToInt(mBattlePetData.CurrentHP)}</b></size>/{Mathf.RoundToInt(mBattlePetData.HP)}";
			// The float cast keeps the ratio fractional if the stats are integers; for example 30
			// of 120 HP gives 0.25.
			slider_HPBar.value = (float)mBattlePetData.CurrentHP / mBattlePetData.HP;
			text_Stamina.text = $"<size=15><b>{Mathf.RoundToInt(mBattlePetData.CurrentSTM)}</b></size>/{Mathf.RoundToInt(mBattlePetData.STM)}";
			slider_StaminaBar.value = (float)mBattlePetData.CurrentSTM / mBattlePetData.STM;
			// Draws the condition badges once up front; the bindable listeners below redraw them
			// on every later change.
			UpdateConditionTips();
			// 事件监听
			TypeEventSystem.Global.Register<PetStaminaUpdateEvent>(PetStaminaUpdateEventHandle)
				.UnRegisterWhenGameObjectDestroyed(gameObject);
			TypeEventSystem.Global.Register<PetHpUpdateEvent>(PetHpUpdateEventHandle)
				.UnRegisterWhenGameObjectDestroyed(gameObject);
			TypeEventSystem.Global.Register<PetLevelUpEvent>(PetLevelUpEventHandle)
				.UnRegisterWhenGameObjectDestroyed(gameObject);
			// Either the condition or its remaining round count changing triggers a full redraw of
			// both badges.
			mBattlePetData.Condition.Register(v =>
			{
				UpdateConditionTips();
			}).UnRegisterWhenGameObjectDestroyed(gameObject);
			mBattlePetData.ConditionRoundCount.Register(v =>
			{
				UpdateConditionTips();
			}).UnRegisterWhenGameObjectDestroyed(gameObject);
			// 添加悬停监听
			var condition_Left_eventTrigger = Condition_Left.GetComponentInChildren<EventTrigger>();
			var condition_Left_entryEnter = new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter };
			// The lambda reads the condition values when the pointer enters, so the popup always
			// shows current values rather than those captured at Init.
			condition_Left_entryEnter.callback.AddListener((data) => 
				Pointer.Instance.ConditionInfoPop.UpdateConditionInfoUI((ConditionsType)mBattlePetData.Condition.Value, mBattlePetData.ConditionRoundCount.Value, condition_Left_eventTrigger.GetComponent<RectTransform>())
			);
			condition_Left_eventTrigger.triggers.Add(condition_Left_entryEnter);
			var condition_Left_entryExit = new EventTrigger.Entry { eventID = EventTriggerType.PointerExit };
			condition_Left_entryExit.callback.AddListener((data) => Pointer.Instance.ConditionInfoPop.Hide());
			condition_Left_eventTrigger.triggers.Add(condition_Left_entryExit);
			var condition_Right_eventTrigger = Condition_Right.GetComponentInChildren<EventTrigger>();
			var condition_Right_entryEnter = new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter };
			condition_Right_entryEnter.callback.AddListener((data) => 
				Pointer.Instance.ConditionInfoPop.UpdateConditionInfoUI((ConditionsType)mBattlePetData.Condition.Value, mBattlePetData.ConditionRoundCount.Value, condition_Right_eventTrigger.GetComponent<RectTransform>())
			);
			condition_Right_eventTrigger.triggers.Add(condition_Right_entryEnter);
			var condition_Right_entryExit = new EventTrigger.Entry { eventID = EventTriggerType.PointerExit };
			condition_Right_entryExit.callback.AddListener((data) => Pointer.Instance.ConditionInfoPop.Hide());
			condition_Right_eventTrigger.triggers.Add(condition_Right_entryExit);
		}

		public void PetStaminaUpdateEventHandle(PetStaminaUpdateEvent eventData)
		{
			// Events are global and both sides' panels receive them, so each panel ignores other
			// pets.
			if (eventData.PetId != mBattlePetData.ID)
				return;
			
			// The tween duration scales with the size of the change relative to max stamina. A
			// change of 30 out of 120 gives 0.25 × 2 = 0.5 s, and 90 out of 120 gives 1.5 s.
			// Results are clamped to 0.5–2 s.
			DOTween.To(() => slider_StaminaBar.value, x => slider_StaminaBar.value = x, (float)mBattlePetData.CurrentSTM / mBattlePetData.STM,
				Mathf.Clamp(Mathf.Abs(eventData.UpdateValue / mBattlePetData.STM) * 2, 0.5f, 2.0f)).SetEase(Ease.OutQuart).OnUpdate(() =>
			{
				// The number is derived from the moving slider, not from CurrentSTM, so it counts
				// toward the new value in step with the bar.
				text_Stamina.text =$"<size=15><b>{Mathf.RoundToInt(mBattlePetData.STM * slider_StaminaBar.value)}</b></size>/{Mathf.RoundToInt(mBattlePetData.STM)}";
			}).OnComplete(() =>
			{
				// Sent only after the bar settles; a listener keyed on this string can wait for
				// the animation before continuing.
				TypeEventSystem.Global.Send(new ContinueEvent() { Keyword = "PetStaminaUpdateEvent" });
			});
		}
		
		public void PetHpUpdateEventHandle(PetHpUpdateEvent eventData)
		{
			if (eventData.PetId != mBattlePetData.ID)
				return;
			
			DOTween.To(() => slider_HPBar.value, x => slider_HPBar.value = x, (float)mBattlePetData.CurrentHP / mBattlePetData.HP,
				Mathf.Clamp(Mathf.Abs(eventData.UpdateValue / mBattlePetData.HP) * 2, 0.5f, 2.0f)).SetEase(Ease.OutQuart).OnUpdate(() =>
			{
				text_Hp.text =$"<size=15><b>{Mathf.RoundToInt(mBattlePetData.HP * slider_HPBar.value)}</b></size>/{Mathf.RoundToInt(mBattlePetData.HP)}";
			}).OnComplete(() => {
				// DOKill stops any running blink so repeated hits do not stack fade loops.
				// Resetting alpha also ends the blink when HP rises back above a quarter.
				var canvasGroup = slider_HPBar.fillRect.GetComponent<CanvasGroup>();
				canvasGroup.DOKill();
				canvasGroup.alpha = 1.0f;
				// At or below 25% HP the fill blinks forever, fading to 0 and back over 0.5 s each
				// way, until the next HP update kills it.
				if (slider_HPBar.value <= 0.25f)
					canvasGroup.DOFade(0, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutQuart);
				TypeEventSystem.Global.Send(new ContinueEvent() { Keyword = "PetHpUpdateEvent" });
			});
		}
		
		public void PetLevelUpEventHandle(PetLevelUpEvent eventData)
		{
			if (eventData.Pet.ID != mBattlePetData.ID)
				return;

			// The sequence runs for 0.75 s in total: a 0.125 s flash to yellow, a 0.5 s pulse
			// (0.25 s out, 0.25 s back), then a 0.125 s return to white.
			var seq = DOTween.Sequence();
			seq.Append(text_Level.DOColor(Color.yellow, 0.125f));
			seq.Join(text_Hp.DOColor(Color.yellow, 0.125f));
			seq.Join(text_Stamina.DOColor(Color.yellow, 0.125f));
			// New values are written instantly at the peak of the flash rather than tweened.
			// Unlike the HP and stamina handlers, no ContinueEvent is sent.
			seq.AppendCallback(() =>
			{
				text_Level.text = $"Lv.{mBattlePetData.Level}";
				text_Hp.text = $"<size=15><b>{Mathf.RoundToInt(mBattlePetData.CurrentHP)}</b></size>/{Mathf.RoundToInt(mBattlePetData.HP)}";
				slider_HPBar.value = (float)mBattlePetData.CurrentHP / mBattlePetData.HP;
				text_Stamina.text = $"<size=15><b>{Mathf.RoundToInt(mBattlePetData.CurrentSTM)}</b></size>/{Mathf.RoundToInt(mBattlePetData.STM)}";
				slider_StaminaBar.value = (float)mBattlePetData.CurrentSTM / mBattlePetData.STM;
                // Same blink reset as the HP handler, since the new max HP can move the ratio
                // across the 25% threshold.
                var canvasGroup = slider_HPBar.fillRect.GetComponent<CanvasGroup>();
                canvasGroup.DOKill();
                canvasGroup.alpha = 1.0f;
                if (slider_HPBar.value <= 0.25f)
	                canvasGroup.DOFade(0, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutQuart);
			});
			seq.Append(text_Level.transform.DOScale(1.2f, 0.25f).SetLoops(2, LoopType.Yoyo));
			seq.Join(text_Hp.transform.DOScale(1.2f, 0.25f).SetLoops(2, LoopType.Yoyo));
			seq.Join(text_Stamina.transform.DOScale(1.2f, 0.25f).SetLoops(2, LoopType.Yoyo));
			seq.Append(text_Level.DOColor(Color.white, 0.125f));
			seq.Join(text_Hp.DOColor(Color.white, 0.125f));
			seq.Join(text_Stamina.DOColor(Color.white, 0.125f));
		}
		
		/// <summary>
		/// Snaps both panels to the hidden position. Call this before ShowGourds or ShowInfo,
		/// because with an offset of 0 they do not move.
		/// </summary>
		public void SetUIOffset(float value)
		{
			mUIOffset = value;
			Gourds.transform.LocalPositionX(mUIOffset);
			Infos.transform.LocalPositionX(mUIOffset);
		}

		public void ShowGourds(bool show)
		{
			// DOKill stops a slide still in flight, and the snap to the opposite end makes every
			// slide start from a known position and take the full 0.25 s.
			if (show)
			{
				Gourds.transform.DOKill();
				Gourds.transform.LocalPositionX(mUIOffset);
				Gourds.transform.DOLocalMoveX(0, 0.25f);
			}
			else
			{
				Gourds.transform.DOKill();
				Gourds.transform.LocalPositionX(0);
				Gourds.transform.DOLocalMoveX(mUIOffset, 0.25f);
			}
		}

		public void ShowInfo(bool show)
		{
			if (show)
			{
				Infos.transform.DOKill();
				Infos.transform.LocalPositionX(mUIOffset);
				Infos.transform.DOLocalMoveX(0, 0.25f);
			}
			else
			{
				Infos.transform.DOKill();
				Infos.transform.LocalPositionX(0);
				Infos.transform.DOLocalMoveX(mUIOffset, 0.25f);
			}
		}

		public void GourdBoom(int index)
		{
			// The index follows the team order used to build the row in Init.
			var child = Gourds.transform.GetChild(index);
			// Scale and alpha are reset first so the burst, growing to 2× while fading out over
			// 0.25 s, always starts from a fully visible icon.
			child.localScale = Vector3.one;
			var color = child.GetComponent<Image>().color;
			color.a = 1.0f;
			child.GetComponent<Image>().color = color;
			child.DOScale(2, 0.25f);
			child.GetComponent<Image>().DOFade(0, 0.25f);
		}

		public void ShowAbilityInfo_Down()
		{
			// Acts as a toggle. When the panel is open it fades and shrinks to 0.9, and only after
			// that does it hide and destroy its rows, so the next open rebuilds them from current
			// data.
			if (AbilityInfo_Down.gameObject.activeSelf)
			{
				AbilityInfo_Down.transform.GetComponent<CanvasGroup>().DOFade(0, 0.25f);
				AbilityInfo_Down.transform.DOScale(0.9f, 0.25f).OnComplete(() =>
				{
					AbilityInfo_Down.Hide();
					AbilityInfo_Down.DestroyChildren();
				});
			}
			else
			{
				var ability = mResLoader.LoadSync<GameObject>("Ability");
				// One row per ability entry. A positive value shows the raise icon and a negative
				// one the lower icon, with the absolute number; for example -2 shows the lower
				// icon and "2". A zero value keeps the prefab's default look.
				foreach (var abilityLevel in mBattlePetData.AbilityLevels)
				{
					ability.InstantiateWithParent(AbilityInfo_Down).Self(s =>
					{
						var info = s.GetComponent<Ability>();
						info.text_Title.text = abilityLevel.Key.ToString().Localized();
						if (abilityLevel.Value != 0)
						{
							var sprite = abilityLevel.Value > 0 ? "UI_ChongWu_NengLiDengJi_TiSheng" : "UI_ChongWu_NengLiDengJi_XiaJiang";
							info.img_Level.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite(sprite);
							info.text_Level.Show();
							info.text_Level.text = Mathf.Abs(abilityLevel.Value).ToString();
						}
					});
				}

				AbilityInfo_Down.Show();
				// Opens from alpha 0 and scale 0.9 to full over 0.25 s, mirroring the closing
				// animation.
				AbilityInfo_Down.transform.GetComponent<CanvasGroup>().alpha = 0.0f;
				AbilityInfo_Down.transform.GetComponent<CanvasGroup>().DOFade(1, 0.25f);
				AbilityInfo_Down.transform.localScale =  Vector3.one * 0.9f;
				AbilityInfo_Down.transform.DOScale(1, 0.25f);
			}
		}
		/// <summary>
		/// Same toggle as ShowAbilityInfo_Down, applied to the upper panel.
		/// </summary>
		public void ShowAbilityInfo_Up()
		{
			if (AbilityInfo_Up.gameObject.activeSelf)
			{
				AbilityInfo_Up.transform.GetComponent<CanvasGroup>().DOFade(0, 0.25f);
				AbilityInfo_Up.transform.DOScale(0.9f, 0.25f).OnComplete(() =>
				{
					AbilityInfo_Up.Hide();
					AbilityInfo_Up.DestroyChildren();
				});
			}
			else
			{
				var ability = mResLoader.LoadSync<GameObject>("Ability");
				foreach (var abilityLevel in mBattlePetData.AbilityLevels)
				{
					ability.InstantiateWithParent(AbilityInfo_Up).Self(s =>
					{
						var info = s.GetComponent<Ability>();
						info.text_Title.text = abilityLevel.Key.ToString().Localized();
						if (abilityLevel.Value != 0)
						{
							var sprite = abilityLevel.Value > 0 ? "UI_ChongWu_NengLiDengJi_TiSheng" : "UI_ChongWu_NengLiDengJi_XiaJiang";
							info.img_Level.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite(sprite);
							info.text_Level.Show();
							info.text_Level.text = Mathf.Abs(abilityLevel.Value).ToString();
						}
					});
				}

				AbilityInfo_Up.Show();
				AbilityInfo_Up.transform.GetComponent<CanvasGroup>().alpha = 0.0f;
				AbilityInfo_Up.transform.GetComponent<CanvasGroup>().DOFade(1, 0.25f);
				AbilityInfo_Up.transform.localScale =  Vector3.one * 0.9f;
				AbilityInfo_Up.transform.DOScale(1, 0.25f);
			}
		}

		private void UpdateConditionTips()
		{
			// A condition of 0 or a round count of 0 hides both badges.
			if (mBattlePetData.Condition.Value == 0 || mBattlePetData.ConditionRoundCount.Value == 0)
			{
				Condition_Left.Hide();
				Condition_Right.Hide();
			}
			else
			{
				// The sprite name is built from the ConditionsType enum name, so each condition
				// needs a matching sprite in the atlas.
				var sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite($"UI_ChongWu_ZhuangTai_{(ConditionsType)mBattlePetData.Condition.Value}_2");
				Condition_Left.Show();
				Condition_Left.GetComponentInChildren<Image>().sprite = sprite;
				Condition_Left.GetComponentInChildren<Text>().text = mBattlePetData.ConditionRoundCount.ToString();
				// A round count of -1 shows the icon with its number hidden.
				Condition_Left.GetComponentInChildren<Text>().enabled = mBattlePetData.ConditionRoundCount.Value != -1;
				
				Condition_Right.Show();
				Condition_Right.GetComponentInChildren<Image>().sprite = sprite;
				Condition_Right.GetComponentInChildren<Text>().text = mBattlePetData.ConditionRoundCount.ToString();
				Condition_Right.GetComponentInChildren<Text>().enabled = mBattlePetData.ConditionRoundCount.Value != -1;
			}
		}
		
		public void CloseSelf()
		{
			// 回收
			mResLoader.Recycle2Cache();
			// After this no method that loads resources may run, because mResLoader is null.
			mResLoader = null;
			// 删除自身
			gameObject.DestroySelfGracefully();
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			// Links this controller to the game's architecture for QFramework's controller
			// extensions.
			return Game.Interface;
		}
	}
}
