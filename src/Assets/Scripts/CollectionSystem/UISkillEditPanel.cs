/*
 * Lets the player pick from a pet's battle skills at index 4 and beyond, in order to swap one into
 * the slot at ReplaceSkillIndex or to remove it. Each option closes the panel after changing
 * PetData.BattleSkills in place, and OnClose then invokes the caller's OnClose callback.
 */
#region Namespace
using QFramework;
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
#endregion
namespace Torvibex
{
	public class UISkillEditPanelData : UIPanelData
	{
		public PetData PetData;
		public int ReplaceSkillIndex;
		public Action OnClose;
	}
	public class UISkillEditPanel : UIPanel
	{
		public GameObject SkillIEditOptionsPrefab	;
		
		#region 基本字段
		private ResLoader mResLoader = null;
		private MainControls mControls;
		#endregion
		
		#region 组件字段
		[SerializeField]
		public Button btn_Close;
		[SerializeField]
		public ToggleGroup Skills;
		#endregion
		
		#region 静态方法
		public new const string Name = "UISkillEditPanel";
		#endregion
		
		#region UI数据
		public UISkillEditPanelData Data => mData;
		
		private UISkillEditPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UISkillEditPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}

		private UISkillEditPanelData mPrivateData;
		#endregion

		protected override void OnInit(IUIData uiData = null)
		{
			mData = uiData as UISkillEditPanelData ?? new UISkillEditPanelData();
			mResLoader = ResLoader.Allocate();
			SkillIEditOptionsPrefab = mResLoader.LoadSync<GameObject>("SkillIEditOptions");
			mControls = new MainControls();
			mControls.Enable();
			mControls.UI.Exit.performed += OnExitPerformed;
			// The first four skills never get an option; for example, with 6 skills, options are
			// made for indices 4 and 5.
			for (int i = 4; i < mData.PetData.BattleSkills.Count; i++)
			{
				int skillIndex = i;
				int skill = mData.PetData.BattleSkills[i];
				var option_skill = SkillIEditOptionsPrefab.InstantiateWithParent(Skills.transform).GetComponent<SkillIEditOptions>();
				option_skill.BattleSkillID = skill;
				option_skill.Refresh();
				option_skill.SelfButton.onClick.AddListener(() =>
				{
					// Swaps the two entries. With ReplaceSkillIndex 1 and skillIndex 5, the values
					// at slots 1 and 5 trade places.
					int oldSkill = mData.PetData.BattleSkills[mData.ReplaceSkillIndex];
					mData.PetData.BattleSkills[mData.ReplaceSkillIndex] = skill;
					mData.PetData.BattleSkills[skillIndex] = oldSkill;
					CloseSelf();
				});
				option_skill.btn_Forget.onClick.AddListener(() =>
				{
					// RemoveAt shifts later skills down by one, and the panel closes right away,
					// so no other option runs with a stale index.
					mData.PetData.BattleSkills.RemoveAt(skillIndex);
					CloseSelf();
				});
			}
		}

		protected override void OnOpen(IUIData uiData = null)
		{
		}

		protected override void OnShow()
		{
		}

		protected override void OnHide()
		{
		}

		protected override void OnClose()
		{
			if (mResLoader != null)
			{
				mResLoader.Recycle2Cache();
				mResLoader = null;
			}
			mControls.Disable();
			mControls.Dispose();
			mControls = null;
			// The callback runs after the controls are disposed, so it sees the list as the option
			// left it.
			mData.OnClose?.Invoke();
		}
		
		private void OnExitPerformed(InputAction.CallbackContext context)
		{
			mControls.UI.Exit.performed -= OnExitPerformed;
			CloseSelf();
		}
		
		protected override void ClearUIComponents()
		{
			btn_Close = null;
			Skills = null;
			mData = null;
		}
	}
}
