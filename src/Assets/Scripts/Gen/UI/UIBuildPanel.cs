/*
 * Enters build mode: it locks and hides the player, clears interact tips and pops, and stops time.
 * Each button closes this panel, opens the operation tip panel and enters tilemap edit mode. Edit
 * mode takes a per-tile callback and an exit callback that reopens this panel. Raising moves the
 * tile sign's target, while demolishing asks for confirmation first. The Exit input restores the
 * player and time and opens the menu, and OnClose unlocks the player and disposes the input
 * controls.
 */
using UnityEngine;
using QFramework;
using Torvibex;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Torvibex
{
    public partial class UIBuildPanelData : UIPanelData
    {
    }
    public partial class UIBuildPanel : UIPanel
    {
        private MainControls mControls;

        protected override void OnInit(IUIData uiData = null)
        {
			mData = uiData as UIBuildPanelData ?? new UIBuildPanelData();
            // The player is unlocked in OnClose but reactivated only in the Exit handler, so it
            // stays hidden while moving between this panel and edit mode.
            Player.Instance.LockPlayer(true);
            Player.Instance.gameObject.SetActive(false);
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            Pointer.Instance.HideAllPop();
            Game.Interface.SendCommand(new Command_SetTimeSwitch() { On = false });
			AudioManager.Instance.CheckAudioListener();

            //升高地块
            btn_UpTerrain.onClick.AddListener(() =>
            {
                // The panel closes before edit mode starts, and the exit callback opens a new
                // UIBuildPanel, so OnInit runs again each time.
                CloseSelf();
                string[] bounds=Game.Interface.GetModel<ConfigModel>().GetTable().TBCommon.DataMap["Up_Terrain_Expend"].Value.Split(',');
                List<(int,int)> boundslist = new List<(int, int)>();
                // Expects "a,b"; fewer than two entries or non-integer text throws before edit
                // mode starts.
                boundslist.Add((int.Parse(bounds[0]), int.Parse(bounds[1])));
				UIKit.OpenPanel<UIOperationTipPanel>();
				TilemapMgr.Instance.EnterEditModel(curTileSign =>
                {
                    var pos = TilemapMgr.Instance.WorldToCell(curTileSign.transform.position);
                    if (curTileSign.GetComponent<CurTileSign>().HasTarget())
                    {
                        curTileSign.GetComponent<CurTileSign>().TargetMoveUpdate();
                    }
                }, curTileSign =>
                {
                    curTileSign.GetComponent<CurTileSign>().ResetTarget();
                    UIKit.ClosePanel<UIOperationTipPanel>();
                    UIKit.OpenPanel<UIBuildPanel>();
                });
            });
            //拆除建筑
            btn_DownTerrain.onClick.AddListener(() =>
            {
                CloseSelf();
				UIKit.OpenPanel<UIOperationTipPanel>();
				TilemapMgr.Instance.EnterEditModel(curTileSign =>
                {
                    var pos = TilemapMgr.Instance.WorldToCell(curTileSign.transform.position);
                    if (curTileSign.GetComponent<CurTileSign>().HasTarget())
                    {
                        // Tilemap input stays off while the confirm dialog is up and is re-enabled
                        // after either answer.
                        TilemapMgr.Instance.mControls.Disable();
                        var target=curTileSign.GetComponent<CurTileSign>().Target;
						UIKit.OpenPanel<UICommonConfirmPanel>(new UICommonConfirmPanelData()
						{
							TipsText = "Are you sure to destroy this building?".Localized(),
							ConfirmAction = b =>
							{
								if (b)
								    target.GetComponent<ICanBuiding>().DestroySelf();
								TilemapMgr.Instance.mControls.Enable();
							}
						});
					}
                }, curTileSign =>
                {
					UIKit.ClosePanel<UIOperationTipPanel>();
					UIKit.OpenPanel<UIBuildPanel>();
				}, 1);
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
            Player.Instance.LockPlayer(false);
			mControls.Disable();
			mControls.Dispose();
		}

        private void OnExitPerformed(InputAction.CallbackContext context)
        {
			// Unsubscribed first so further Exit presses while closing do nothing here.
			mControls.UI.Exit.performed -= OnExitPerformed;
			// Undoes OnInit's hiding and time stop; the unlock comes from OnClose through
			// CloseSelf.
			Player.Instance.gameObject.SetActive(true);
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            Pointer.Instance.HideAllPop();
            Game.Interface.SendCommand(new Command_SetTimeSwitch() { On = true });
            UIKit.OpenPanel<UIEscMenuPanel>();
            CloseSelf();
		}
    }

}
