/*
 * Battle command menu for the player's active pet. Init slides the panel up into view, wires six
 * buttons and shows the pet's stamina. Skip, recover, swap and run all follow the same order:
 * slide the menu out and destroy it, wait 0.5 s, queue a battle action on BattleSceneMgr's
 * FlowController, then send a ContinueEvent with Keyword "PlayerTurnEvent". Battle and Item open
 * submenus on UIBattlePanel and leave the menu open.
 */
using System;
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
namespace Torvibex
{
	public class  BattleMenu : ViewController
	{
		public RectTransform StaminaBar;
		public Slider slider_StaminaBar;
		public Text text_Stamina;
		public Button btn_RecoverSP;
		public Button btn_Skip;
		public Button btn_Battle;
		public Button btn_Team;
		public Button btn_Item;
		public Button btn_Run;
		
		public void Init()
		{
			// Starts at y = -65, the same position CloseSelf slides back to, and rises to 47 over
			// 0.25 s.
			transform.localPosition = new Vector3(transform.localPosition.x,-65,0);
			transform.DOLocalMoveY(47, 0.25f);
			#region 功能按钮
			btn_RecoverSP.onClick.AddListener(() =>
			{
				// The 0.5 s interval outlasts CloseSelf's 0.25 s slide. The sequence is not tied
				// to this GameObject, so the later callback still runs after the menu has been
				// destroyed.
				DOTween.Sequence()
					.AppendCallback(() =>
					{
						CloseSelf();
					})
					.AppendInterval(0.5f)
					.AppendCallback(() =>
					{
						// The action is queued first and the continue signal is sent after it, the
						// same order used by every command button.
						BattleSceneMgr.Instance.FlowController.AddAction(new RecoverSPBattleAction()
						{
							User = BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet,
							Team = TeamType.PLAYER
						});
						TypeEventSystem.Global.Send<ContinueEvent>(new ContinueEvent(){Keyword = "PlayerTurnEvent"});
					});
			});
			btn_Skip.onClick.AddListener(() =>
			{
				DOTween.Sequence()
					.AppendCallback(() =>
					{
						CloseSelf();
					})
					.AppendInterval(0.5f)
					.AppendCallback(() =>
					{
						
						BattleSceneMgr.Instance.FlowController.AddAction(new SkipCurrentTurnBattleAction()
						{
							User = BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet,
							Team = TeamType.PLAYER
						});
						TypeEventSystem.Global.Send<ContinueEvent>(new ContinueEvent(){Keyword = "PlayerTurnEvent"});
					});
			});
			btn_Battle.onClick.AddListener(() =>
			{
				UIKit.GetPanel<UIBattlePanel>().OpenSkillMenu();
			});
			btn_Team.onClick.AddListener(() =>
			{
				// The first callback styles each pet button as the team list builds. The second
				// receives the index of the pet the player chose.
				UIKit.GetPanel<UIBattlePanel>().OpenPetTeam((b) =>
				{
					// A button is locked when its pet is the active one or cannot battle. A pet
					// that is both first gets "Dead", and the later check overwrites it with "In
					// Battle".
					if (b.BattlePetData == BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet||!b.BattlePetData.CanBattle())
					{
						b.GetComponent<Button>().interactable = false;
						b.GetComponent<PointerDotween_Scale>().enabled = false;
						b.img_Tag.Show();
						if (!b.BattlePetData.CanBattle())
						{
							b.img_Mask.enabled = true;
							b.img_Tag.GetComponentInChildren<Text>().text= "Dead".Localized();
						}
						
						if (b.BattlePetData == BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet)
						{
							b.img_Tag.GetComponentInChildren<Text>().text= "In Battle".Localized();
						}
					}
					
				},(index) =>
				{
					DOTween.Sequence()
						.AppendCallback(() =>
						{
							CloseSelf();
						})
						.AppendInterval(0.5f)
						.AppendCallback(() =>
						{
							// A swap sets only Team and Index, with no User.
							BattleSceneMgr.Instance.FlowController.AddAction(new ExchangePetBattleAction()
							{
								Team = TeamType.PLAYER,
								Index = index
							});
							TypeEventSystem.Global.Send<ContinueEvent>(new ContinueEvent(){Keyword = "PlayerTurnEvent"});
						});
				});
			});
			btn_Item.onClick.AddListener(() =>
			{
				UIKit.GetPanel<UIBattlePanel>().OpenItemMenu();
			});
			btn_Run.onClick.AddListener(() =>
			{
				DOTween.Sequence()
					.AppendCallback(() =>
					{
						CloseSelf();
					})
					.AppendInterval(0.5f)
					.AppendCallback(() =>
					{
						BattleSceneMgr.Instance.FlowController.AddAction(new PlayerFleeAction()
						{
							User = BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet,
							Team = TeamType.PLAYER
						});
						TypeEventSystem.Global.Send<ContinueEvent>(new ContinueEvent(){Keyword = "PlayerTurnEvent"});
					});
			});
			#endregion
			
			#region 属性栏
			var data = BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet;
			// Both values are rounded. CurrentSTM 12.6 with STM 40 shows a bold "13" over "40",
			// and the slider is set to 0.315.
			text_Stamina.text = $"<size=15><b>{Mathf.RoundToInt(data.CurrentSTM)}</b></size>/{Mathf.RoundToInt(data.STM)}";
			slider_StaminaBar.value = (float)data.CurrentSTM / data.STM;
			#endregion
		}

		public void CloseSelf()
		{
			// The object is destroyed only after the 0.25 s slide finishes.
			transform.DOLocalMoveY(-65, 0.25f).OnComplete(() =>
			{
				gameObject.DestroySelfGracefully();
			});
		}
	}
}
