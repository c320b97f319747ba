/*
 * Scene singleton that spawns building prefabs, named by the construction table, as children of
 * its transform. Refresh rebuilds every saved building, and Create checks materials and the
 * per-type limit before recording, paying for and spawning a new one. Edit mode spawns a preview
 * at the player's cell, points the camera at it and moves it with directional input inside ClampX
 * and ClampY. Enter asks the caller's callback whether to finish, and Exit leaves. EnterEditModel
 * must run before ExitEditModel, which uses the controls and preview it set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using QFramework;

namespace Torvibex
{
	public class ConstructionMgr : ViewController
	{
		/// <summary>
		/// Set in Start and cleared in OnDestroy, so it is null before Start.
		/// </summary>
		public static ConstructionMgr Instance { get; private set; }
		
		/// <summary>
		/// Allocated in Start and recycled in OnDestroy; every prefab load goes through it.
		/// </summary>
		private ResLoader mResLoader;

		/// <summary>
		/// Minimum and maximum allowed for the preview's x (ClampX) and y (ClampY).
		/// </summary>
		public Vector2 ClampX;
		public Vector2 ClampY;
		
		private MainControls mControls;
		
		private int mConfig;
		/// <summary>
		/// Given the preview; returning true ends edit mode.
		/// </summary>
		private Func<GameObject, bool> mEnterClick;
		private Action<GameObject> mExitClick;

		private GameObject mConstructionPreview;
		
		private void Start()
		{
			Instance = this;
			
			mResLoader = ResLoader.Allocate();

			Refresh();
		}

		private void OnDestroy()
		{
			mResLoader.Recycle2Cache();
			mResLoader = null;

			Instance = null;
		}

		/// <summary>
		/// Destroys every child before respawning each stored construction, so no building is
		/// doubled.
		/// </summary>
		public void Refresh()
		{
			//清理建筑
			transform.DestroyChildren();

			//创建建筑
			this.GetSystem<ConstructionSystem>().GetAllConstructionData(out List<ConstructionData> constructionDatas);
			foreach (ConstructionData constructionData in constructionDatas)
			{
				cfg.construction.Construction datum = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataList.Find(d=>d.Id == constructionData.ConfigID );
                
				mResLoader.LoadSync<GameObject>(datum.PrefabName)
					.InstantiateWithParent(transform)//根据配置表填充新建筑
					.Position(new Vector3(constructionData.PositionX, constructionData.PositionY))
					.GetComponent<ICanBuiding>()
					.BuildInit(constructionData.ID);
			}
		}

		public GameObject GetPreview(int configID,Vector3 position)
		{
			var datum = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataList.Find(d=>d.Id == configID );

			GameObject go = mResLoader.LoadSync<GameObject>(datum.PrefabName)
					.InstantiateWithParent(transform)//根据配置表填充新建筑
					.Position(position);

			return go.GetComponent<ICanBuiding>().PreviewInit();
		}
		
		/// <summary>
		/// Both checks run before anything changes, so a failure leaves inventory and data
		/// untouched. An UpperLimit of -1 means no limit; a limit of 2 with 2 already built returns
		/// early. The stored position is rounded to whole numbers, while the prefab is placed at
		/// the exact position.
		/// </summary>
		public void Create(int configID,Vector3 position)
		{
			var data = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataList.Find(d=>d.Id == configID );

			foreach (cfg.item.ItemExchange item in data.ExpendItem)
			{
				if (this.GetSystem<InventorySystem>().GetInventoryCount(item.Id) < item.Num)
				{
					return;
				}
			}

			int CurrentCount = this.SendQuery(new Query_ConstructionCount()
			{
				ConstructionConfigID = configID
			});
			
			if (data.UpperLimit !=-1 &&  data.UpperLimit <= CurrentCount)
			{
				return;
			}
			
			this.GetSystem<ConstructionSystem>().AddConstructionData(configID, Mathf.RoundToInt(position.x),Mathf.RoundToInt(position.y), out ConstructionData mConstructionData);

			foreach (cfg.item.ItemExchange item in data.ExpendItem)
			{
				this.SendCommand(new Command_ExpendItem(){ItemID = item.Id, Count = item.Num});
			}
			
			// Sends the negated gold cost as the DefaultValue of an increment on the coin flag.
			this.SendCommand(new Command_IncrementStateFlag<int>()
			{
				Flag = ConfigModel.Flag_PlayerModel_Coin,
				Key = ConfigModel.Flag_PlayerModel_Coin,
				DefaultValue = -data.ExpendGold
			});

			mResLoader.LoadSync<GameObject>(data.PrefabName)
				.InstantiateWithParent(transform)//根据配置表填充新建筑
				.Position(position)
				.GetComponent<ICanBuiding>()
				.BuildInit(mConstructionData.ID);
		}

		public void EnterEditModel(int config,Func<GameObject,bool> enterClick, Action<GameObject> exitClick)
		{
			TypeEventSystem.Global.Send<EditModeEnterEvent>();
			mConfig = config;
			mEnterClick = enterClick;
			mExitClick = exitClick;
			
			// The preview starts at the tile cell under the player.
			mConstructionPreview =  GetPreview(mConfig,TilemapMgr.Instance.WorldToCell(Player.Instance.gameObject.transform.position));
			Camera.main.GetComponentInParent<CameraFollow>().SetTarget(mConstructionPreview.transform);
			
			// A new control set is created on each entry and disposed in ExitEditModel.
			mControls=new MainControls();
			mControls.Enable();
			mControls.GamePlay.Direction.performed += OnDirectionPerformed;
			mControls.GamePlay.Click.performed += OnClickPerformed;
			mControls.GamePlay.Enter.performed += OnEnterPerformed;
			mControls.GamePlay.Exit.performed += OnExitPerformed;
		}

		public void ExitEditModel()
		{
			mExitClick?.Invoke(mConstructionPreview);
			
			Camera.main.GetComponentInParent<CameraFollow>().SetTarget(Player.Instance.transform);
			
			mConstructionPreview.DestroySelfGracefully();
			
			mConfig = 0;
			mEnterClick = null;
			mExitClick = null;
			
			mControls.Disable();
			mControls.Dispose();

			TypeEventSystem.Global.Send<EditModeExitEvent>();
		}
		
		private void OnExitPerformed(UnityEngine.InputSystem.InputAction.CallbackContext context)
		{
			// Unsubscribes before exiting; the other handlers stay attached to controls that
			// ExitEditModel disposes.
			mControls.GamePlay.Exit.performed -=OnExitPerformed;
			ExitEditModel();
		}

		private void OnEnterPerformed(UnityEngine.InputSystem.InputAction.CallbackContext context)
		{
			// A false result keeps edit mode open.
			if (mEnterClick?.Invoke(mConstructionPreview) == true)
			{
				ExitEditModel();
			}
		}
		
		private void OnClickPerformed(UnityEngine.InputSystem.InputAction.CallbackContext context)
		{
		}
		
		/// <summary>
		/// Each direction press moves the preview by the input vector, clamped per axis: x at 5
		/// pressed right by 1 with ClampX (0, 5) stays at 5.
		/// </summary>
		private void OnDirectionPerformed(UnityEngine.InputSystem.InputAction.CallbackContext context)
		{
			AudioKit.PlaySound(this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[10022].AudioName);
			
			Vector2 direction = context.ReadValue<Vector2>();

			float positionX = Mathf.Clamp(mConstructionPreview.transform.position.x + direction.x,ClampX.x,ClampX.y);
			float positionY = Mathf.Clamp(mConstructionPreview.transform.position.y + direction.y,ClampY.x,ClampY.y);

			mConstructionPreview.transform.position = new Vector3(positionX,  positionY, 0);
		}
	}
}
