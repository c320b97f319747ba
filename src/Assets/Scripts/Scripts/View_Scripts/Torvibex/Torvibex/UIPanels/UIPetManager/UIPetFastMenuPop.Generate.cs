/*
 * Shows a small pop-up menu beside a pet entry, offering actions on the pet whose ID is in its
 * data. OnInit reads the data, wires the equip-item and release buttons, then places the menu next
 * to TargetUI. Equipping closes the team panel, opens a filtered item list, applies the chosen
 * item by command and reopens the team panel. Releasing asks for confirmation, then refreshes the
 * team panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using QFramework;
namespace Torvibex
{
	/// <summary>
	/// UIPetFastMenuPop
	/// </summary>
	public class UIPetFastMenuPop : UIPanel
	{
		public const string Name = "UIPetFastMenuPop";
		
		[SerializeField]
		public Image img_rect;
		[SerializeField]
		public Button btn_Info;
		[SerializeField]
		public Button btn_Sort;
		[SerializeField]
		public Button btn_EditName;
		[SerializeField]
		public Button btn_EquipItem;
		[SerializeField]
		public Button btn_Free;
		
		private UIPetFastMenuPopData mPrivateData = null;
		
		protected override void OnInit(IUIData uiData = null)
		{
			mData = uiData as UIPetFastMenuPopData ?? new UIPetFastMenuPopData();
			btn_EquipItem.onClick.AddListener(() =>
			{
				// The ID is copied here so the item callbacks keep it after CloseSelf below, when
				// this menu's data may be replaced.
				var petID = mData.PetID;
				UIKit.OpenPanel<UIItemMenuPanel>(new UIItemMenuPanelData()
				{
					UseItemAction = item =>
					{
						// The pet is looked up again when an item is chosen; if it is gone, no
						// command runs but the team panel still reopens.
						Architecture<Game>.Interface.GetSystem<PetSystem>().GetPetData(petID,out var pet);
						if(pet!=null)
						{
							var isUseSuccess = Architecture<Game>.Interface.SendCommand(new Command_UseItem()
							{
								Item = item,
								Pet = pet
							});
							
							TypeEventSystem.Global.Send(new CommonTipsEvent()
							{
								TipsText = isUseSuccess ? "UseItemSuccess".Localized() : "UseItemFailed".Localized()
							});
						}
						UIKit.OpenPanel<UIPetTeamPanel>();
					},
					ExitAction = () =>
					{
						UIKit.OpenPanel<UIPetTeamPanel>();
					},
					FilterItemAction = item =>
					{
						// Only items with a TbItemEffect entry whose NeedChoosePet is set are
						// listed; ContainsKey keeps the indexer from throwing on other items.
						return Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap.ContainsKey(item.ItemID)&&
						       Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[item.ItemID].NeedChoosePet;
					}
				});
				UIKit.ClosePanel<UIPetTeamPanel>();
				CloseSelf();
			});
			btn_Free.onClick.AddListener(() =>
			{
				Architecture<Game>.Interface.GetSystem<PetSystem>().GetAllPetData(LocationStatus.WithPlayer,"","",out var petDataList);
				// With one or no pets with the player, release is refused with a notice that has
				// only a confirm button, and nothing is removed.
				if (petDataList.Count<=1)
				{
					UIKit.OpenPanel<UICommonConfirmPanel>(UILevel.PopUI,new UICommonConfirmPanelData()
					{
						TipsText = "You need Bloomon to protect your safety!".Localized(),
						ConfirmAction = b=>
						{
							return;
						},
						CancelButtonShow = false
					});
					UIKit.ClosePanel<UIPetFastMenuPop>();
					return;
				}
				
				var petID = mData.PetID;
				UIKit.OpenPanel<UICommonConfirmPanel>(UILevel.PopUI,new UICommonConfirmPanelData()
				{
					TipsText = "Whether or not to release this Pet？",
					ConfirmAction=b=>
					{
						if (b)
						{
							Architecture<Game>.Interface.GetSystem<PetSystem>().RemovePetData(petID);
							// After a confirmed removal, the team panel's list is rebuilt and its
							// selection reset.
							UIKit.GetPanel<UIPetTeamPanel>().UpdateTeamInfo();
							UIKit.GetPanel<UIPetTeamPanel>().SelectCurIndex();
						}
					}
				});
				UIKit.ClosePanel<UIPetFastMenuPop>();
			});
			UpdateUIPosition(mData.TargetUI);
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
		}

		private void Update()
		{
			// This is checked every frame while the button is held, so a press anywhere outside
			// img_rect closes the menu.
			if (Mouse.current.leftButton.ReadValue() == 1)
			{
				Vector2 localMousePosition;
				// A null camera is what screen-space overlay canvases take for this conversion.
				RectTransformUtility.ScreenPointToLocalPointInRectangle(img_rect.GetComponent<RectTransform>(),
					Mouse.current.position.ReadValue(), null, out localMousePosition);
				if (!img_rect.GetComponent<RectTransform>().rect.Contains(localMousePosition))
				{
					CloseSelf();
				}
			}
		}

		public void UpdateUIPosition(RectTransform TargetUI)
		{
			var targetPos = TargetUI.position;
			transform.GetComponent<RectTransform>().position = targetPos;
			var tarWidthNormalized = TargetUI.rect.width / 2;
			var posWidthNormalized = transform.Find("bg").GetComponent<RectTransform>().rect.width / 2;
			// Example: a target 100 wide and a bg 200 wide shift the menu right by 50+100+5=155,
			// leaving a 5-unit gap.
			transform.GetComponent<RectTransform>().anchoredPosition += new Vector2(tarWidthNormalized+posWidthNormalized+5, 0);
			var tarHeightNormalized = TargetUI.rect.height / 2;
			var posHeightNormalized = transform.Find("bg").GetComponent<RectTransform>().rect.height / 2;
			// With target height 40 and bg height 300, this moves the menu by 20-150=-130, so it
			// hangs down from the target.
			transform.GetComponent<RectTransform>().anchoredPosition += new Vector2(0,tarHeightNormalized-posHeightNormalized);
            
			Vector3[] corners = new Vector3[4];
			transform.Find("bg").GetComponent<RectTransform>().GetWorldCorners(corners);
			foreach (var corner in corners)
			{
				// If any bg corner is at y≤0, the layout is redone with the vertical offset
				// reversed (+130 in the example), so the menu opens upward.
				if (corner.y <= 0)
				{
					transform.GetComponent<RectTransform>().position = targetPos;
					transform.GetComponent<RectTransform>().anchoredPosition += new Vector2(tarWidthNormalized+posWidthNormalized+5, 0);
					tarHeightNormalized = TargetUI.rect.height / 2;
					posHeightNormalized = transform.Find("bg").GetComponent<RectTransform>().rect.height / 2;
					transform.GetComponent<RectTransform>().anchoredPosition += new Vector2(0,posHeightNormalized-tarHeightNormalized);
				}
			}
		}
		
		protected override void ClearUIComponents()
		{
			img_rect = null;
			btn_Info = null;
			btn_Sort = null;
			btn_EditName = null;
			btn_EquipItem = null;
			btn_Free = null;
			
			mData = null;
		}
		
		public UIPetFastMenuPopData Data
		{
			get
			{
				return mData;
			}
		}
		
		UIPetFastMenuPopData mData
		{
			get
			{
				// Reads never return null, because a default data object is created on demand,
				// including after ClearUIComponents.
				return mPrivateData ?? (mPrivateData = new UIPetFastMenuPopData());
			}
			set
			{
				// The value is stored in the base panel's mUIData as well.
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
