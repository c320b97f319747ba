/*
 * Draws saved ground data onto tile layers, puts a farm plot on each soil-pavage cell, and runs a
 * cell-by-cell edit cursor. Tile records come from TilemapSystem, and both AppleCustomData and
 * SetPavage render them through DrawTile. DrawTile makes a Tilemap for a layer index the first
 * time it sees it and loads each tile by name. Init wipes what is drawn but leaves TilemapSystem's
 * records alone, so a full redraw is Init followed by AppleCustomData. EnterEditModel spawns a
 * cursor and hooks a fresh MainControls, forwarding clicks to the caller until Esc or
 * ExitEditModel, which hands the camera back to the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QFramework;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Tilemaps;

namespace Torvibex
{
	public class TilemapMgr : ViewController, IController
	{
		private static TilemapMgr mInstance;

		// 场景里没有摆放时按需创建
		public static TilemapMgr Instance
		{
			get
			{
				// AddComponent runs Awake at once, and Awake also stores mInstance, so both
				// assignments point to the same new component.
				if (mInstance == null)
					mInstance = new GameObject(nameof(TilemapMgr)).AddComponent<TilemapMgr>();
				return mInstance;
			}
		}

		// 铺装所在层(与TilemapSystem、SoilFarm一致)
		private const int PavageLayerIndex = 4;

		public Tilemap Pavage;
		public MainControls mControls;

		/// <summary>
		/// Keyed by layer index. GetTileName reads the highest key first, so upper layers hide
		/// lower ones.
		/// </summary>
		private readonly Dictionary<int, Tilemap> mLayers = new Dictionary<int, Tilemap>();
		/// <summary>
		/// At most one SoilFarm per cell. DrawTile checks this map before spawning, and
		/// RemovePavage and Init destroy the entries.
		/// </summary>
		private readonly Dictionary<Vector3Int, GameObject> mSoilFarms = new Dictionary<Vector3Int, GameObject>();
		private ResLoader mResLoader;

		/// <summary>
		/// Non-null exactly while edit mode is active. Update and every input handler test it
		/// before doing anything.
		/// </summary>
		private GameObject mCurTileSign;
		private Action<GameObject> mOnClick;
		private Action<GameObject> mOnExit;
		/// <summary>
		/// Update moves the cursor only when the mouse differs from this value, so keyboard steps
		/// are not undone by a mouse that has not moved.
		/// </summary>
		private Vector2 mLastMousePosition;

		private void Awake()
		{
			mInstance = this;
			mResLoader = ResLoader.Allocate();
			if (Pavage == null)
				Pavage = new GameObject(nameof(Pavage)).AddComponent<Tilemap>();
			Pavage.transform.SetParent(transform);
			// Registering Pavage under the pavage index lets Init and GetTileName treat it like
			// any other layer.
			mLayers[PavageLayerIndex] = Pavage;
		}

		private void OnDestroy()
		{
			// The null checks are needed because mControls is only created when edit mode is first
			// entered.
			mControls?.Disable();
			mControls?.Dispose();
			mResLoader.Recycle2Cache();
			mResLoader = null;
			if (mInstance == this)
				mInstance = null;
		}

		public void Init()
		{
			// Tiles are cleared but the Tilemap objects stay, so later DrawTile calls reuse them.
			foreach (var layer in mLayers.Values)
				layer.ClearAllTiles();
			foreach (var soilFarm in mSoilFarms.Values)
				soilFarm.DestroySelf();
			mSoilFarms.Clear();
		}

		// 把存档里的地块数据画到瓦片地图上
		public void AppleCustomData()
		{
			// Every record on every layer is drawn. Farms already in mSoilFarms are not spawned
			// twice, even if this runs again without Init.
			foreach (var tileDatas in this.GetSystem<TilemapSystem>().mBaseTileDataDic.Values)
				foreach (var tileData in tileDatas)
					DrawTile(tileData);
		}

		public Vector3Int WorldToCell(Vector3 position)
		{
			// Treats each cell as a one-unit square with its corner on integer coordinates. For
			// example, (2.7, -0.3) floors to cell (2, -1).
			return new Vector3Int(Mathf.FloorToInt(position.x), Mathf.FloorToInt(position.y), 0);
		}

		public string GetTileName(Vector3Int cell)
		{
			// Checks layers from the highest index down and returns the first tile found. It
			// returns "" when no layer has a tile there.
			foreach (var layer in mLayers.OrderByDescending(l => l.Key))
				if (layer.Value.HasTile(cell))
					return layer.Value.GetTile(cell).name;
			return "";
		}

		public bool HasPavage(Vector3Int cell)
		{
			// Answers from TilemapSystem's stored data, not from the drawn Pavage tilemap.
			this.GetSystem<TilemapSystem>().GetBaseTileData(PavageLayerIndex, cell.x, cell.y, out TileData data);
			return data != null;
		}

		// configID: TBFlooring的ID, 铺装层的TileID即为它
		public void SetPavage(Vector3Int cell, int configID)
		{
			var flooring = this.GetModel<ConfigModel>().GetTable().TBFlooring.DataMap[configID];
			// The config lookup runs first. The placement checks then return before any inventory
			// is read.
			if (HasPavage(cell) || !IsInWhitelist(GetPavageTileName(configID), GetBaseTileName(cell)))
				return;
			// Every cost is checked before any is spent, so a shortfall in one item leaves the
			// whole inventory untouched.
			foreach (var item in flooring.ExpendItem)
				if (this.GetSystem<InventorySystem>().GetInventoryCount(item.Id) < item.Num)
					return;
			foreach (var item in flooring.ExpendItem)
				this.SendCommand(new Command_ExpendItem() { ItemID = item.Id, Count = item.Num });

			// The record is stored first, and the TileData it returns is what gets drawn.
			this.GetSystem<TilemapSystem>().AddBaseTileData(PavageLayerIndex, configID, cell.x, cell.y, out TileData data);
			DrawTile(data);
		}

		public void RemovePavage(Vector3Int cell)
		{
			this.GetSystem<TilemapSystem>().RemoveBaseTileData(PavageLayerIndex, cell.x, cell.y);
			Pavage.SetTile(cell, null);
			// The plot on this cell, if any, goes with the pavage. A cell without one is only
			// cleared.
			if (mSoilFarms.Remove(cell, out var soilFarm))
				soilFarm.DestroySelf();
		}

		string GetBaseTileName(Vector3Int cell)
		{
			var tilemapSystem = this.GetSystem<TilemapSystem>();
			tilemapSystem.GetBaseTileData(tilemapSystem.GetPositionMaxLayer(cell.x, cell.y), cell.x, cell.y, out TileData data);
			// 没有地块数据的格子是平地
			return data == null ? ConfigModel.BaseTileName_Ground : GetTileName(data);
		}

		// 白名单为空表示不限制
		bool IsInWhitelist(string tileName, string baseTileName)
		{
			this.GetSystem<TilemapSystem>().mWhitelistOfSetPavageTiles.TryGetValue(tileName, out var whitelist);
			// Split does not trim, so a whitelist of "A,B" accepts A and B only as exact names,
			// and "A, B" would need " B".
			return string.IsNullOrEmpty(whitelist) || whitelist.Split(',').Contains(baseTileName);
		}

		// 有农场的铺装画耕地(Soil), 其余画Pavage
		string GetPavageTileName(int configID)
		{
			return this.GetModel<ConfigModel>().GetTable().TBFlooring.DataMap[configID].FarmIdList.Count > 0
				? ConfigModel.BaseTileName_Soil : ConfigModel.BaseTileName_Pavage;
		}

		// 铺装层的TileID是TBFlooring的ID, 其余层是TbTile的ID
		string GetTileName(TileData data)
		{
			if (data.LayerIndex == PavageLayerIndex)
				return GetPavageTileName(data.TileID);
			return this.GetModel<ConfigModel>().GetTable().TbTile.DataList.Find(d => d.Id == data.TileID)?.Name ?? "";
		}

		void DrawTile(TileData data)
		{
			var cell = new Vector3Int(data.PositionX, data.PositionY, 0);
			string tileName = GetTileName(data);
			// Each layer first seen here gets its own Tilemap named Layer_<index>, placed under
			// this object.
			if (!mLayers.TryGetValue(data.LayerIndex, out var layer))
			{
				layer = new GameObject("Layer_" + data.LayerIndex).AddComponent<Tilemap>();
				layer.transform.SetParent(transform);
				mLayers.Add(data.LayerIndex, layer);
			}
			// The tile name is also the resource name loaded as a RuleTile.
			layer.SetTile(cell, mResLoader.LoadSync<RuleTile>(tileName));

			// 耕地上放SoilFarm
			if (data.LayerIndex != PavageLayerIndex || tileName != ConfigModel.BaseTileName_Soil || mSoilFarms.ContainsKey(cell))
				return;
			// The plot is parented to Pavage and remembers the flooring ID, which equals the
			// pavage record's TileID.
			var soilFarm = mResLoader.LoadSync<GameObject>(nameof(SoilFarm)).InstantiateWithParent(Pavage.transform);
			// Sits at the cell's corner, the same point MoveTileSign uses for the cursor.
			soilFarm.transform.position = new Vector3(cell.x, cell.y, 0);
			soilFarm.GetComponent<SoilFarm>().FlooringID = data.TileID;
			mSoilFarms.Add(cell, soilFarm);
		}

		#region 编辑模式
		// onClick: 交互键/鼠标左键, onExit: Esc; mode 1 为拆除
		public void EnterEditModel(Action<GameObject> onClick, Action<GameObject> onExit, int mode = 0)
		{
			// Entering again first runs the old session's exit, including its onExit callback.
			if (mCurTileSign != null)
				ExitEditModel();
			TypeEventSystem.Global.Send<EditModeEnterEvent>();
			mOnClick = onClick;
			mOnExit = onExit;

			mCurTileSign = mResLoader.LoadSync<GameObject>(nameof(CurTileSign)).InstantiateWithParent(transform);
			mCurTileSign.name = "curTileSign";
			var curTileSign = mCurTileSign.GetComponent<CurTileSign>();
			curTileSign.Target = null;
			// 光标占一格, 带刚体以收到与建筑的碰撞
			curTileSign.SelfBoxCollider2D.offset = new Vector2(0.5f, 0.5f);
			// An offset of 0.5 centres the box on the cell, and 0.9 leaves a 0.05 gap on each side
			// so it does not reach neighbouring cells. The kinematic Rigidbody2D lets the collider
			// report contacts without being moved by physics.
			curTileSign.SelfBoxCollider2D.size = new Vector2(0.9f, 0.9f);
			mCurTileSign.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
			if (mode == 1)
				curTileSign.Square.GetComponent<SpriteRenderer>().color = Color.red;
			// Starts on the player's cell, or on cell (0,0) when there is no player.
			MoveTileSign(Player.Instance != null ? WorldToCell(Player.Instance.transform.position) : Vector3Int.zero);
			Camera.main?.GetComponentInParent<CameraFollow>()?.SetTarget(mCurTileSign.transform);
			// Saving the current mouse position stops the next Update from snapping the cursor to
			// the mouse straight away.
			mLastMousePosition = Mouse.current.position.ReadValue();

			// Each session gets its own MainControls, which ExitEditModel disables and disposes.
			mControls = new MainControls();
			mControls.Enable();
			// Interact and Click both route to the same handler, so E and the left mouse button do
			// the same thing.
			mControls.GamePlay.Direction.performed += OnDirectionPerformed;
			mControls.GamePlay.Interact.performed += OnClickPerformed;
			mControls.GamePlay.Click.performed += OnClickPerformed;
			mControls.GamePlay.Exit.performed += OnExitPerformed;
		}

		public void ExitEditModel()
		{
			mControls.Disable();
			mControls.Dispose();
			var curTileSign = mCurTileSign;
			var onExit = mOnExit;
			// The fields are cleared before onExit runs. If the callback calls EnterEditModel, it
			// starts cleanly instead of exiting again, and the input handlers see no cursor.
			mCurTileSign = null;
			mOnClick = null;
			mOnExit = null;

			// The callback receives the cursor while it still exists, so it can read the cursor's
			// position or Target.
			onExit?.Invoke(curTileSign);
			if (Player.Instance != null)
				Camera.main?.GetComponentInParent<CameraFollow>()?.SetTarget(Player.Instance.transform);
			// The cursor is destroyed only after the callback and the camera reset.
			curTileSign.DestroySelf();
			TypeEventSystem.Global.Send<EditModeExitEvent>();
		}

		private void Update()
		{
			if (mCurTileSign == null)
				return;
			// 光标跟随鼠标
			Vector2 mousePosition = Mouse.current.position.ReadValue();
			// A still mouse changes nothing here, so keyboard moves stay put between frames.
			if (mousePosition == mLastMousePosition)
				return;
			mLastMousePosition = mousePosition;
			MoveTileSign(WorldToCell(Camera.main.ScreenToWorldPoint(mousePosition)));
		}

		void MoveTileSign(Vector3Int cell)
		{
			mCurTileSign.transform.position = new Vector3(cell.x, cell.y, 0);
		}

		void OnDirectionPerformed(InputAction.CallbackContext context)
		{
			if (mCurTileSign == null)
				return;
			Vector2 direction = context.ReadValue<Vector2>();
			var cell = WorldToCell(mCurTileSign.transform.position);
			// The composite's vector is rounded per axis. Right gives (1,0) for one cell, and a
			// diagonal of about (0.71,0.71) gives (1,1) for one diagonal step.
			MoveTileSign(new Vector3Int(cell.x + Mathf.RoundToInt(direction.x), cell.y + Mathf.RoundToInt(direction.y), 0));
		}

		void OnClickPerformed(InputAction.CallbackContext context)
		{
			if (mCurTileSign != null)
				mOnClick?.Invoke(mCurTileSign);
		}

		void OnExitPerformed(InputAction.CallbackContext context)
		{
			if (mCurTileSign != null)
				ExitEditModel();
		}
		#endregion

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
