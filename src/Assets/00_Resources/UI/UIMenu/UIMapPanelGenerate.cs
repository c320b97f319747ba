//auto generated. Do not modify
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
	public class UIMapPanel : QFramework.UIPanel
	{
		MainControls mControls;
		QFramework.ResLoader mResLoader;
		
		public const string Name = "UIMapPanel";
		
		[SerializeField]
		public UnityEngine.UI.ScrollRect sv_Map;
		[SerializeField]
		public UnityEngine.UI.Image img_RMBIconTips;
		[SerializeField]
		public UnityEngine.UI.Text text_MissWifi;
		[SerializeField]
		public UnityEngine.UI.Image Title;
		[SerializeField]
		public UnityEngine.UI.Text text_PlaceName;
		[SerializeField]
		public UnityEngine.UI.Image Filter;
		[SerializeField]
		public UnityEngine.UI.Button btn_Back;
		
		private UIMapPanelData mPrivateData = null;
		protected override void OnInit(QFramework.IUIData uiData = null)
		{
            mData = uiData as UIMapPanelData ?? new UIMapPanelData();
            mResLoader = QFramework.ResLoader.Allocate();
            
            Player.Instance.LockPlayer(true);
            QFramework.UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            // Clears any interaction tips and hides every pointer pop-up. OnClose repeats these
            // two calls, so nothing left over from the world shows over the map or after it.
            Pointer.Instance.HideAllPop();
            // Switches game time off while the map is open. OnClose sends the same command with On
            // = true.
            Game.Interface.SendCommand<Command_SetTimeSwitch>(new Command_SetTimeSwitch(){On = false});
            btn_Back.onClick.AddListener(() =>
            {
                CloseSelf();
            });

            // The controls object is owned by this panel. It is enabled here and is disabled and
            // disposed in OnClose.
            mControls = new MainControls();
            mControls.Enable();
            // Exit and the map shortcut share one handler, so the same key that opens the map also
            // closes it.
            mControls.UI.Exit.performed += OnExitPerformed;
            mControls.GamePlay.Shortcut_Map.performed += OnExitPerformed;
            
            // The player's last scene and room are read from game-state flags. The TbMap row that
            // matches both fields picks the detail map to open first.
            var lastSceneName = Game.Interface.SendQuery(new Query_GetGameStateFlag<string>()
            {
                Key = ConfigModel.Flag_PlayerModel_LastSceneName
            });
            var lastRoomName = Game.Interface.SendQuery(new Query_GetGameStateFlag<string>()
            {
                Key = ConfigModel.Flag_PlayerModel_LastRoomName
            });
            cfg.map.Map map = Game.Interface.GetModel<ConfigModel>().GetTable().TbMap.DataList.Find(d => d.SceneName == lastSceneName && d.RoomName == lastRoomName);
            EnterSecondaryMap(map.Id);
        }
        
		protected override void OnOpen(QFramework.IUIData uiData = null)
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
            mResLoader.Recycle2Cache();
            mResLoader = null;
            
            Player.Instance.LockPlayer(false);
            QFramework.UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            Pointer.Instance.HideAllPop();
            Game.Interface.SendCommand<Command_SetTimeSwitch>(new Command_SetTimeSwitch(){On = true});

            mControls.Disable();
            mControls.Dispose();
            
            QFramework.UIKit.OpenPanel<UIEscMenuPanel>();
        }
		
		/// <summary>
		/// Both subscriptions are removed before CloseSelf, so a second press while the panel
		/// closes does not call CloseSelf again.
		/// </summary>
		private void OnExitPerformed(UnityEngine.InputSystem.InputAction.CallbackContext context)
		{
			mControls.UI.Exit.performed -= OnExitPerformed;
			mControls.GamePlay.Shortcut_Map.performed -= OnExitPerformed;
			CloseSelf();
		}

		/// <summary>
		/// Replaces the detail map with the fixed world map prefab. The handler removes itself, and
		/// the next EnterSecondaryMap call adds it back, so WorldMap only acts while a detail map
		/// is shown.
		/// </summary>
		private void OnWorldMapPerformed(UnityEngine.InputSystem.InputAction.CallbackContext context)
		{
			mControls.UI.WorldMap.performed -= OnWorldMapPerformed;
            
            Title.Hide();
            Filter.Hide();
            img_RMBIconTips.Hide();
            sv_Map.content.DestroyChildren();
            mResLoader.LoadSync<GameObject>("UI_Map_World").InstantiateWithParent(sv_Map.content);
            // 强行写死，惰得改配置数据
            sv_Map.content.localScale = Vector3.one * 0.65f;
            sv_Map.content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            var mapZoomController = sv_Map.GetComponent<MapZoomController>();
            mapZoomController.scrollRect = sv_Map;
            mapZoomController.content = sv_Map.content;
            mapZoomController.minZoom = 0.65f;
            mapZoomController.maxZoom = 2f;
        }

        /// <summary>
        /// Rebuilds the panel for one TbMap row. It clears the old map content and filter toggles,
        /// shows either the row's prefab or the "missing" notice, sets the place name, then creates
        /// one filter toggle per MapTagType value.
        /// </summary>
        public void EnterSecondaryMap(int mapID)
        {
            Title.Show();
            Filter.Show();
            img_RMBIconTips.Show();
            // The toggles are created again on every call, so the old ones are destroyed first to
            // avoid duplicates.
            Filter.DestroyChildren();
            sv_Map.content.DestroyChildren();
            
            mControls.UI.WorldMap.performed += OnWorldMapPerformed;
            
            var mapSo = Game.Interface.GetModel<ConfigModel>().GetTable().TbMap.DataMap[mapID];
            // A row with an empty UiMapPrefab has no map to show. The notice text is enabled
            // instead.
            if (mapSo == null || mapSo.UiMapPrefab == "")
            {
                text_MissWifi.enabled = true;
                text_MissWifi.transform.parent.GetComponent<Image>().sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_Pad).GetSprite("Pad_icon_2");
                // With loops set to -1 and LoopType.Yoyo, the text fades to transparent over 0.5
                // s, back again, and repeats until killed.
                text_MissWifi.DOFade(0, 0.5f).SetLoops(-1, LoopType.Yoyo);
            }
            else
            {
                var go = mResLoader.LoadSync<GameObject>(mapSo.UiMapPrefab);
                go.InstantiateWithParent(sv_Map.content);
                // Scale, start position and zoom limits all come from the row. For example,
                // MinContentScale 0.5 and MaxContentScale 2 let MapZoomController zoom the content
                // between half and double size.
                sv_Map.content.localScale = Vector3.one * mapSo.DefaultContentScale;
                sv_Map.content.GetComponent<RectTransform>().anchoredPosition = new Vector2(mapSo.DefaultContentPositionX, mapSo.DefaultContentPositionY);
                var mapZoomController = sv_Map.GetComponent<MapZoomController>();
                mapZoomController.scrollRect = sv_Map;
                mapZoomController.content = sv_Map.content;
                mapZoomController.minZoom = mapSo.MinContentScale;
                mapZoomController.maxZoom = mapSo.MaxContentScale;
            }

            text_PlaceName.text = mapSo.SceneName.Localized();
            
            var mapIconFiter = mResLoader.LoadSync<GameObject>("toggle_MapIconFiter");
            // Enum.GetValues yields every declared MapTagType, so adding an enum value adds a
            // toggle. A value not listed in the switch keeps the prefab's own icon.
            foreach (cfg.map.MapTagType tagType in System.Enum.GetValues(typeof(cfg.map.MapTagType)))
            {
                var filter = mapIconFiter.InstantiateWithParent(Filter);
                switch (tagType)
                {
                    case cfg.map.MapTagType.Place:
                        filter.transform.Find("img_Icon").GetComponent<Image>().sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_DiTu).GetSprite("UI_DiTu_BiaoJi_TongYong");
                        break;
                    case cfg.map.MapTagType.Quest:
                        filter.transform.Find("img_Icon").GetComponent<Image>().sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_DiTu).GetSprite("UI_DiTu_BiaoJi_TongYong");
                        break;
                    case cfg.map.MapTagType.Icon:
                        filter.transform.Find("img_Icon").GetComponent<Image>().sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_DiTu).GetSprite("UI_DiTu_BiaoJi_TongYong");
                        break;
                    case cfg.map.MapTagType.NPC:
                        filter.transform.Find("img_Icon").GetComponent<Image>().sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_DiTu).GetSprite("UI_DiTu_BiaoJi_TongYong");
                        break;
                    default:
                        break;
                }
                filter.transform.Find("text_FliterType").GetComponent<Text>().text = tagType.ToString().Localized();
                // Each foreach iteration has its own tagType, so each toggle reports its own tag.
                // Listeners of MapTagStatsChangeEvent receive the tag together with its new on/off
                // state.
                filter.GetComponent<Toggle>().onValueChanged.AddListener((bool On) =>
                {
                    TypeEventSystem.Global.Send(new MapTagStatsChangeEvent()
                    {
                        TagOn = On,
                        MapTagType = tagType
                    });
                });
            }
        }

        /// <summary>
        /// Drops the references to the serialized widgets and resets the data, which makes mData
        /// hand out a fresh UIMapPanelData on its next read.
        /// </summary>
        protected override void ClearUIComponents()
		{
			sv_Map = null;
			img_RMBIconTips = null;
			text_MissWifi = null;
			Title = null;
			text_PlaceName = null;
			Filter = null;
			btn_Back = null;
			
			mData = null;
		}
		
		public UIMapPanelData Data
		{
			get
			{
				return mData;
			}
		}
		
		/// <summary>
		/// A lazy getter, so reads never return null. The setter stores the value both in the
		/// base-class mUIData and in the private field.
		/// </summary>
		UIMapPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIMapPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
