/*
 * Team picker for the player's battle team. Init spawns one btn_PetView_2 per team pet under Teams
 * and lets the caller adjust each one through InitAction. It wires each button to close the panel
 * and pass its index to clickAction. The close button and the Exit input action also close the
 * panel. CloseSelf disposes the input controls, so it relies on Init having created them.
 */
using System;
using QFramework;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.U2D;


namespace Torvibex
{
	public class PetTeam : ViewController, IController
	{
		private MainControls mControls;
		public Button btn_Close;
		public RectTransform Teams;

		public void Init(Action<btn_PetView_2> InitAction, Action<int> clickAction)
		{
			var petDatas = BattleSceneMgr.Instance.DataContext.PlayerTeam;
			var petViewAsset = ResLoader.Allocate().LoadSync<GameObject>("btn_PetView_2");
			
			for (int i = 0; i < petDatas.Count; i++)
			{
				petViewAsset.InstantiateWithParent(Teams).Self(s =>
				{
					btn_PetView_2 btn2 = s.GetComponent<btn_PetView_2>();
					btn2.Init(petDatas[i]);
					InitAction.Invoke(btn2);
					// The index is copied because the click handler runs later, after the loop
					// variable has moved on.
					var curIndex = i;
					s.GetComponent<Button>().onClick.AddListener(() =>
					{
						CloseSelf();
						clickAction.Invoke(curIndex);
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
		
		public void CloseSelf()
		{
			mControls.Disable();
			mControls.Dispose();  
			gameObject.DestroySelfGracefully();
		}
		
		
		private void OnExitPerformed(InputAction.CallbackContext context)
		{
			// The handler is removed before closing, so the disposed controls keep no reference to
			// this panel.
			mControls.UI.Exit.performed -= OnExitPerformed;
			CloseSelf();
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
