using System;
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
	public class UISelectTeamPetPanelData : UIPanelData
	{
		public System.Action OnClose;
		public Action<PetData> OnSelect;
	}
	public class UISelectTeamPetPanel : UIPanel
	{
		[SerializeField] public Button btn_Close;
		[SerializeField] public RectTransform Teams;
		public const string Name = "UISelectTeamPetPanel";
		

		private MainControls mControls;
		private UISelectTeamPetPanelData mPrivateData = null;
		protected override void OnInit(IUIData uiData = null)
		{
			mData = uiData as UISelectTeamPetPanelData ?? new UISelectTeamPetPanelData();
			if (Player.Instance != null)
			{
				Player.Instance.LockPlayer(true);
			}
			var petDatas = Game.Interface.SendQuery(new Query_GetTeamPetDatas());
			var prefab = ResLoader.Allocate().LoadSync<GameObject>("btn_PetView_3");
			for (int i = 0; i < petDatas.Count; i++)
			{
				prefab.InstantiateWithParent(Teams).Self(s =>
				{
					s.GetComponent<btn_PetView_3>().Init(petDatas[i]);
					int curIndex = i;
					s.GetComponent<Button>().onClick.AddListener(()=>
					{
						mData.OnSelect?.Invoke(petDatas[curIndex]);
						CloseSelf();
					});
				});
			}
			btn_Close.onClick.AddListener(() =>
			{
				CloseSelf();
			});
			mControls = new MainControls();
			mControls.Enable();
			mControls.UI.Exit.performed += OnExitPerformed;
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
			if (Player.Instance != null)
			{
				Player.Instance.LockPlayer(false);
			}
			if (mControls != null)
			{
				mControls.Disable();
				mControls.Dispose();
				mControls = null;
			}
			mData.OnClose?.Invoke();
		}
		private void OnExitPerformed(UnityEngine.InputSystem.InputAction.CallbackContext context)
		{
			mControls.UI.Exit.performed -= OnExitPerformed;
			CloseSelf();
		}
		protected override void ClearUIComponents()
		{
			btn_Close = null;
			Teams = null;
			mData = null;
		}
		
		public UISelectTeamPetPanelData Data
		{
			get
			{
				return mData;
			}
		}
		
		private UISelectTeamPetPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UISelectTeamPetPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
