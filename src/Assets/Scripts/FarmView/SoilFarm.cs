/*
 * Flooring tile that can hold one bred pet. Start reads the tile data for its own cell, then
 * builds the pet preview. The preview looks up the InBreed pet whose location is this tile's ID
 * and spawns its spine under Pet. If that pet has no farm record, it creates one from the flooring
 * entry selected by FlooringID, then attaches a pet-farm hut. Interaction offers Details, which
 * opens the farm panel for this plot, and Cancel, which removes the paving at this cell.
 */
using System.Collections.Generic;
using cfg.item;
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
	public class SoilFarm : ViewController,ICanInteract,ICanFarm, IController
	{
		public int              FlooringID;
		/// <summary>
		/// Filled in Start. Its ID keys the breeding-pet lookup and GetFarmKeyID, so both need
		/// Start to have run.
		/// </summary>
		public TileData         mTileData;
		private InteractionOptions       mInteractionOptions;
		
		public Transform Pet;
		public SpriteRenderer Select;
		private void Start()
		{
			mInteractionOptions = InteractionOptions.Cancel | InteractionOptions.Details;
			Vector3Int worldToCell = TilemapMgr.Instance.Pavage.WorldToCell(this.transform.position);
			this.GetSystem<TilemapSystem>().GetBaseTileData(4, worldToCell.x, worldToCell.y, out mTileData);
			UpdataPetPreview();
		}
		void Update()
		{
		}

		private void OnDestroy()
		{
		}
		

		public int  GetFarmLimitCount()
		{
			// One pet per plot, matching the preview, which spawns at most one pet.
			return 1;
		}
		public bool CheckFarm(int petConfigID)
		{
			// True only when some farm entry of this flooring has that PetId. For example, entries
			// with PetIds 3 and 5 accept 5 and reject 4.
			if (this.GetModel<ConfigModel>().GetTable().TBFlooring.DataMap[FlooringID].FarmIdList_Ref.FindIndex(d => d.PetId == petConfigID) == -1)
				return false;
			return true;
		}
		
		public string GetFarmKeyID()
		{
			return mTileData.ID;
		}

		public void UpdataPetPreview()
		{
			ResLoader resLoader = ResLoader.Allocate();
			this.GetSystem<FarmSystem>().CleanUpInvalidFarmData();
			List<cfg.farm.Farm> farmInfos = this.GetModel<ConfigModel>().GetTable().TBFlooring.DataMap[FlooringID].FarmIdList_Ref;
			// Clears the previous preview so repeated calls never stack pets.
			Pet.DestroyChildren();
			GameObject petFarmResource = resLoader.LoadSync<GameObject>("PetFarm");

			// petData is null when no pet is bred on this tile, which leaves Pet empty and ends
			// the method.
			this.GetSystem<PetSystem>().GetPetData(LocationStatus.InBreed, "", this.mTileData.ID, 0, out PetData petData);
			
			if (petData == null)
			{
				return;
			}

			resLoader.LoadSync<GameObject>(petData.GetInfoData().SceneSpine)
				.InstantiateWithParent(Pet)
				.Self(go =>
			{
				go.GetComponentInChildren<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
				Pet p = go.GetComponentInChildren<Pet>();
				p.mPetData = petData;
				this.GetSystem<FarmSystem>().GetFarmData(petData.ID, out var farmData);
				// A pet with no farm record gets one from the flooring entry matching its config
				// ID, at its position. If there is no match, no record is made, but the hut is
				// still added.
				if (farmData == null)
				{
					int farmInfoIndex = farmInfos.FindIndex(d => d.PetId == petData.ConfigID);
					if (farmInfoIndex != -1)
						this.GetSystem<FarmSystem>().AddFarmData(farmInfos[farmInfoIndex].Id, petData.ID, petData.ProductCountCorrection,p.Position(),out var fd);
				}
				
				// 添加小屋
				petFarmResource.InstantiateWithParent(p.Pin_PetFarm).Self(
					f =>
					{
						f.GetComponent<PetFarm>().Init(p,on =>{ return ;},null, p.Position());
						p.InteractTrigger.GetComponent<InteractTrigger>().Owner = f;
					});
			});
		}
		
		public void Cancel(GameObject gameObject)
		{
			// Uses TilemapMgr.WorldToCell rather than Pavage.WorldToCell. It removes paving only
			// where some exists.
			Vector3Int worldToCell = TilemapMgr.Instance.WorldToCell(this.transform.position);
			if (TilemapMgr.Instance.HasPavage(worldToCell))
			{
				TilemapMgr.Instance.RemovePavage(worldToCell);
			}
			
		}

		public List<InteractTips> GetInteractType()
		{
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			List<InteractTips> list = new List<InteractTips>();


			if ((mInteractionOptions & InteractionOptions.Details) == InteractionOptions.Details)
			{
				list.Add(UIKit.GetPanel<UITipsPop>()
					.CreateInteractTips(InteractionOptions.Details, ConfigModel.InteractTipsIcon_Details, "种植".Localized()));
			}
			if ((mInteractionOptions & InteractionOptions.Cancel) == InteractionOptions.Cancel)
			{
				list.Add(UIKit.GetPanel<UITipsPop>()
					.CreateInteractTips(InteractionOptions.Cancel, ConfigModel.InteractTipsIcon_Cancel, "移除耕地".Localized(),0.5f));
			}
			LayoutRebuilder.ForceRebuildLayoutImmediate(UIKit.GetPanel<UITipsPop>().InteractTipsList.GetComponent<RectTransform>());

			return list;
		}

		public string GetInteractAnimationName(InteractionOptions interactionOption)
		{
			string animationName = "";
			// Only Cancel maps to an animation, "Work". Every other option yields the empty
			// string.
			switch (interactionOption)
			{
				case InteractionOptions.Interact:
					break;
				case InteractionOptions.Cancel:
					animationName = "Work";
					break;
				case InteractionOptions.Interact | InteractionOptions.Cancel:
					break;
				case InteractionOptions.Work:
					break;
				case InteractionOptions.Collect:
					break;
				case InteractionOptions.Details:
					break;
			}

			return animationName;
		}

		public void SwitchInteractEffect(bool on,  InteractTrigger trigger)
		{
			Select.enabled = on;
		}

		public void Interact(GameObject gameObject)
		{
		}

		public void Work(GameObject gameObject)
		{
		}

		public void Collect(GameObject gameObject)
		{
		}

		public void Details(GameObject gameObject)
		{
			// Closes the escape menu, then opens the farm panel with this plot as its ICanFarm.
			UIKit.ClosePanel<UIEscMenuPanel>();
			UIKit.OpenPanel<UIPetFarmPanel>(new UIPetFarmPanelData()
			{
				 canFarm = this
			});
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
