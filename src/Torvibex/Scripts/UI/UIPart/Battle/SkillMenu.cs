/*
 * Skill selection menu for the player's current battle pet. Init slides the panel in, adds up to
 * four skill buttons, shows stamina and registers the Exit input. Choosing a skill, recovering SP,
 * or backing out by button or Exit each disables a button to block repeats and closes the menu,
 * which slides out and is then destroyed. After half a second the menu either queues a battle
 * action and sends the "PlayerTurnEvent" continue, or reopens the battle menu.
 */
using DG.Tweening;
using QFramework;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.U2D;


namespace Torvibex
{
	public class SkillMenu : ViewController, IController
	{
		private MainControls mControls;
		public Button btn_Back;
		public RectTransform StaminaBar;
		public Slider slider_StaminaBar;
		public Text text_Stamina;
		public Button btn_RecoverSP;
		public RectTransform Skills;

		public void Init()
		{
			// Starts off to the right at x = 140 and slides in to -118.5, the reverse of the slide
			// in CloseSelf.
			transform.localPosition = new Vector3(140, transform.localPosition.y, 0);
			transform.DOLocalMoveX(-118.5f, 0.25f);
			btn_RecoverSP.onClick.AddListener(() =>
			{
				// Both buttons are disabled at once so a second click cannot queue another action
				// during the half-second wait.
				btn_Back.interactable = false;
				btn_RecoverSP.interactable = false;
				var seq = DOTween.Sequence();
				seq.AppendCallback(() =>
				{
					CloseSelf();
				});
				seq.AppendInterval(0.5f);
				seq.AppendCallback(() =>
				{
					BattleSceneMgr.Instance.FlowController.AddAction(new RecoverSPBattleAction
					{
						User =  BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet,
						Team = TeamType.PLAYER
					});
					TypeEventSystem.Global.Send(new ContinueEvent { Keyword = "PlayerTurnEvent" });
				});
			});
			btn_Back.onClick.AddListener(() =>
			{
				btn_Back.interactable = false;
				var seq = DOTween.Sequence();
				seq.AppendCallback(() =>
				{
					CloseSelf();
				});
				seq.AppendInterval(0.5f);
				seq.AppendCallback(() =>
				{
					UIKit.GetPanel<UIBattlePanel>().OpenBattleMenu();
				});
			});
			var skillMenu = ResLoader.Allocate().LoadSync<GameObject>("btn_SkillMenu");
			List<int> skillIDs = BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet.BattleSkills;
			// At most four skill buttons are made; further IDs in the list are ignored.
			for (int i = 0; i < skillIDs.Count && i < 4; i++)
			{
				// Copied per pass so each button's handler keeps its own skill ID.
				var skillID = skillIDs[i];
				skillMenu.InstantiateWithParent(Skills).Self(s =>
				{
					s.GetComponent<btn_SkillMenu>().Init(skillID);
					s.GetComponent<btn_SkillMenu>().SelfButton.onClick.AddListener(() =>
					{
						btn_Back.interactable = false;
						// The skill path closes through the battle panel instead of CloseSelf and
						// waits with ActionKit before queuing the skill aimed at the current enemy
						// pet.
						UIKit.GetPanel<UIBattlePanel>().CloseSkillMenu();
						ActionKit.Delay(0.5f, () =>
						{
							BattleSceneMgr.Instance.FlowController.AddAction(new UseSkillBattleAction
							{
								SkillID = skillID,
								User =  BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet,
								Target = BattleSceneMgr.Instance.DataContext.CurBattleEnemyPet,
								Team = TeamType.PLAYER
							});
							TypeEventSystem.Global.Send(new ContinueEvent { Keyword = "PlayerTurnEvent" });
						}).StartGlobal();
					});
				});
			}
			
			var curPet = BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet;
			text_Stamina.text = string.Format("<size=15><b>{0}</b></size>/{1}", Mathf.RoundToInt((float)curPet.CurrentSTM), Mathf.RoundToInt((float)curPet.STM));
			// Fill fraction of current over maximum stamina, e.g. 30 of 60 gives 0.5, matching the
			// text above.
			slider_StaminaBar.value = (float)curPet.CurrentSTM / (float)curPet.STM;
			
			mControls = new MainControls();
			mControls.Enable();
			mControls.UI.Exit.performed += OnExitPerformed;
		}

		/// <summary>
		/// Input is disabled and disposed first, so no further Exit events arrive during the 0.25 s
		/// slide out before destruction.
		/// </summary>
		public void CloseSelf()
		{
			mControls.Disable();
			mControls.Dispose();
			transform.DOLocalMoveX(140, 0.25f).OnComplete(()=>
			{
				gameObject.DestroySelfGracefully();
			});
		}

		private void OnExitPerformed(InputAction.CallbackContext context)
		{
			// Each path that closes the menu disables btn_Back first, so Exit is ignored once a
			// close is already under way.
			if (btn_Back.interactable == false)
				return;
			
			btn_Back.interactable = false;
			mControls.UI.Exit.performed -= OnExitPerformed;
			var seq = DOTween.Sequence();
			seq.AppendCallback(() =>
			{
				CloseSelf();
			});
			seq.AppendInterval(0.5f);
			seq.AppendCallback(() =>
			{
				UIKit.GetPanel<UIBattlePanel>().OpenBattleMenu();
			});
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
