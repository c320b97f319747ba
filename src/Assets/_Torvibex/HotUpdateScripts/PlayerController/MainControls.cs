/*
 * Builds the input actions in code: a UI map and a GamePlay map, both inside a single
 * InputActionAsset. Enable, Disable and Dispose all act on that asset, so the two maps are always
 * switched on and off together. The UI and GamePlay properties hand back small structs that wrap
 * this instance and expose its actions by name. Callers such as TilemapMgr create an instance,
 * enable it, subscribe to an action's performed event, and later disable it.
 */
using System;
using UnityEngine.InputSystem;

namespace Torvibex
{
	// 输入配置(MainControls.inputactions生成的类): UI与GamePlay两张表, PC键鼠
	public class MainControls : IInputActionCollection2, IDisposable
	{
		/// <summary>
		/// Starts empty. The constructor fills it, and it is the single switch used by Enable,
		/// Disable and Dispose.
		/// </summary>
		public InputActionAsset asset { get; } = new InputActionAsset();

		// UI
		private readonly InputActionMap m_UI = new InputActionMap("UI");
		private readonly InputAction m_UI_Exit;
		private readonly InputAction m_UI_Up;
		private readonly InputAction m_UI_Down;
		private readonly InputAction m_UI_Enter;
		private readonly InputAction m_UI_Skip;
		private readonly InputAction m_UI_Any;
		private readonly InputAction m_UI_SwitchIPadUpDown;
		private readonly InputAction m_UI_WorldMap;

		// GamePlay
		private readonly InputActionMap m_GamePlay = new InputActionMap("GamePlay");
		private readonly InputAction m_GamePlay_Direction;
		private readonly InputAction m_GamePlay_Interact;
		private readonly InputAction m_GamePlay_Cancel;
		private readonly InputAction m_GamePlay_Detail;
		private readonly InputAction m_GamePlay_UseItem;
		private readonly InputAction m_GamePlay_Click;
		private readonly InputAction m_GamePlay_Enter;
		private readonly InputAction m_GamePlay_Exit;
		/// <summary>
		/// Ten slots, indexes 0 to 9. The constructor's loop fills each one with its own action.
		/// </summary>
		private readonly InputAction[] m_GamePlay_ItemShortcut = new InputAction[10];
		private readonly InputAction m_GamePlay_SwitchIPadUpDown;
		private readonly InputAction m_GamePlay_Shortcut_Bag;
		private readonly InputAction m_GamePlay_Shortcut_Pet;
		private readonly InputAction m_GamePlay_Shortcut_Build;
		private readonly InputAction m_GamePlay_Shortcut_Flooring;
		private readonly InputAction m_GamePlay_Shortcut_Editor;
		private readonly InputAction m_GamePlay_Shortcut_Quest;
		private readonly InputAction m_GamePlay_Shortcut_Map;
		private readonly InputAction m_GamePlay_Shortcut_Setting;

		public MainControls()
		{
			m_UI_Exit = m_UI.AddAction("Exit", binding: "<Keyboard>/escape");
			// Up answers to both the up arrow and W, and Down below it answers to the down arrow
			// and S.
			m_UI_Up = m_UI.AddAction("Up", binding: "<Keyboard>/upArrow").AddBinding("<Keyboard>/w");
			m_UI_Down = m_UI.AddAction("Down", binding: "<Keyboard>/downArrow").AddBinding("<Keyboard>/s");
			m_UI_Enter = m_UI.AddAction("Enter", binding: "<Keyboard>/enter");
			m_UI_Skip = m_UI.AddAction("Skip", binding: "<Keyboard>/space");
			// anyKey matches whichever keyboard key is pressed, so Any fires alongside every other
			// keyboard action.
			m_UI_Any = m_UI.AddAction("Any", binding: "<Keyboard>/anyKey");
			m_UI_SwitchIPadUpDown = m_UI.AddAction("SwitchIPadUpDown", binding: "<Keyboard>/tab");
			// The right mouse button is also bound to GamePlay UseItem. Escape, enter, space and
			// tab are likewise bound in both maps. Because Enable turns on both maps, one press
			// can fire an action in each.
			m_UI_WorldMap = m_UI.AddAction("WorldMap", binding: "<Mouse>/rightButton");

			// A Value action, so performed carries a Vector2. Two composites give WASD and the
			// arrow keys the same meaning.
			m_GamePlay_Direction = m_GamePlay.AddAction("Direction", InputActionType.Value);
			m_GamePlay_Direction.AddCompositeBinding("2DVector")
				.With("Up", "<Keyboard>/w").With("Down", "<Keyboard>/s").With("Left", "<Keyboard>/a").With("Right", "<Keyboard>/d");
			// A 2DVector composite turns held keys into a direction. W alone gives (0,1), and W
			// with D gives roughly (0.71,0.71).
			m_GamePlay_Direction.AddCompositeBinding("2DVector")
				.With("Up", "<Keyboard>/upArrow").With("Down", "<Keyboard>/downArrow").With("Left", "<Keyboard>/leftArrow").With("Right", "<Keyboard>/rightArrow");
			m_GamePlay_Interact = m_GamePlay.AddAction("Interact", binding: "<Keyboard>/e");
			m_GamePlay_Cancel = m_GamePlay.AddAction("Cancel", binding: "<Keyboard>/q");
			m_GamePlay_Detail = m_GamePlay.AddAction("Detail", binding: "<Keyboard>/f");
			m_GamePlay_UseItem = m_GamePlay.AddAction("UseItem", binding: "<Keyboard>/space").AddBinding("<Mouse>/rightButton");
			m_GamePlay_Click = m_GamePlay.AddAction("Click", binding: "<Mouse>/leftButton");
			m_GamePlay_Enter = m_GamePlay.AddAction("Enter", binding: "<Keyboard>/enter");
			m_GamePlay_Exit = m_GamePlay.AddAction("Exit", binding: "<Keyboard>/escape");
			// The index builds both the action name and the binding path. For example, index 3
			// makes ItemShortcut_3 bound to <Keyboard>/3.
			for (int i = 0; i < m_GamePlay_ItemShortcut.Length; i++)
				m_GamePlay_ItemShortcut[i] = m_GamePlay.AddAction("ItemShortcut_" + i, binding: "<Keyboard>/" + i);
			m_GamePlay_SwitchIPadUpDown = m_GamePlay.AddAction("SwitchIPadUpDown", binding: "<Keyboard>/tab");
			m_GamePlay_Shortcut_Bag = m_GamePlay.AddAction("Shortcut_Bag", binding: "<Keyboard>/b");
			m_GamePlay_Shortcut_Pet = m_GamePlay.AddAction("Shortcut_Pet", binding: "<Keyboard>/p");
			m_GamePlay_Shortcut_Build = m_GamePlay.AddAction("Shortcut_Build", binding: "<Keyboard>/c");
			m_GamePlay_Shortcut_Flooring = m_GamePlay.AddAction("Shortcut_Flooring", binding: "<Keyboard>/v");
			m_GamePlay_Shortcut_Editor = m_GamePlay.AddAction("Shortcut_Editor", binding: "<Keyboard>/x");
			m_GamePlay_Shortcut_Quest = m_GamePlay.AddAction("Shortcut_Quest", binding: "<Keyboard>/j");
			m_GamePlay_Shortcut_Map = m_GamePlay.AddAction("Shortcut_Map", binding: "<Keyboard>/m");
			m_GamePlay_Shortcut_Setting = m_GamePlay.AddAction("Shortcut_Setting", binding: "<Keyboard>/o");

			// The maps are added only after all their actions exist.
			asset.AddActionMap(m_UI);
			asset.AddActionMap(m_GamePlay);
		}

		/// <summary>
		/// Disposal only disables the asset. TilemapMgr calls Disable and then Dispose when it
		/// leaves edit mode.
		/// </summary>
		public void Dispose()
		{
			asset.Disable();
		}

		public void Enable()
		{
			asset.Enable();
		}

		public void Disable()
		{
			asset.Disable();
		}

		/// <summary>
		/// Each read makes a new struct that holds only a reference to this instance, so repeated
		/// reads return the same InputAction objects.
		/// </summary>
		public UIActions UI => new UIActions(this);

		public struct UIActions
		{
			private readonly MainControls m_Wrapper;
			public UIActions(MainControls wrapper) { m_Wrapper = wrapper; }
			public InputAction Exit => m_Wrapper.m_UI_Exit;
			public InputAction Up => m_Wrapper.m_UI_Up;
			public InputAction Down => m_Wrapper.m_UI_Down;
			public InputAction Enter => m_Wrapper.m_UI_Enter;
			public InputAction Skip => m_Wrapper.m_UI_Skip;
			public InputAction Any => m_Wrapper.m_UI_Any;
			public InputAction SwitchIPadUpDown => m_Wrapper.m_UI_SwitchIPadUpDown;
			public InputAction WorldMap => m_Wrapper.m_UI_WorldMap;
		}

		public GamePlayActions GamePlay => new GamePlayActions(this);

		/// <summary>
		/// Every property reads straight from the wrapper's fields, so subscriptions made through
		/// any copy of the struct land on the same actions.
		/// </summary>
		public struct GamePlayActions
		{
			private readonly MainControls m_Wrapper;
			public GamePlayActions(MainControls wrapper) { m_Wrapper = wrapper; }
			public InputAction Direction => m_Wrapper.m_GamePlay_Direction;
			public InputAction Interact => m_Wrapper.m_GamePlay_Interact;
			public InputAction Cancel => m_Wrapper.m_GamePlay_Cancel;
			public InputAction Detail => m_Wrapper.m_GamePlay_Detail;
			public InputAction UseItem => m_Wrapper.m_GamePlay_UseItem;
			public InputAction Click => m_Wrapper.m_GamePlay_Click;
			public InputAction Enter => m_Wrapper.m_GamePlay_Enter;
			public InputAction Exit => m_Wrapper.m_GamePlay_Exit;
			/// <summary>
			/// The ten ItemShortcut properties index the shortcut array, from slot 0 to slot 9.
			/// </summary>
			public InputAction ItemShortcut_0 => m_Wrapper.m_GamePlay_ItemShortcut[0];
			public InputAction ItemShortcut_1 => m_Wrapper.m_GamePlay_ItemShortcut[1];
			public InputAction ItemShortcut_2 => m_Wrapper.m_GamePlay_ItemShortcut[2];
			public InputAction ItemShortcut_3 => m_Wrapper.m_GamePlay_ItemShortcut[3];
			public InputAction ItemShortcut_4 => m_Wrapper.m_GamePlay_ItemShortcut[4];
			public InputAction ItemShortcut_5 => m_Wrapper.m_GamePlay_ItemShortcut[5];
			public InputAction ItemShortcut_6 => m_Wrapper.m_GamePlay_ItemShortcut[6];
			public InputAction ItemShortcut_7 => m_Wrapper.m_GamePlay_ItemShortcut[7];
			public InputAction ItemShortcut_8 => m_Wrapper.m_GamePlay_ItemShortcut[8];
			public InputAction ItemShortcut_9 => m_Wrapper.m_GamePlay_ItemShortcut[9];
			public InputAction SwitchIPadUpDown => m_Wrapper.m_GamePlay_SwitchIPadUpDown;
			public InputAction Shortcut_Bag => m_Wrapper.m_GamePlay_Shortcut_Bag;
			public InputAction Shortcut_Pet => m_Wrapper.m_GamePlay_Shortcut_Pet;
			public InputAction Shortcut_Build => m_Wrapper.m_GamePlay_Shortcut_Build;
			public InputAction Shortcut_Flooring => m_Wrapper.m_GamePlay_Shortcut_Flooring;
			public InputAction Shortcut_Editor => m_Wrapper.m_GamePlay_Shortcut_Editor;
			public InputAction Shortcut_Quest => m_Wrapper.m_GamePlay_Shortcut_Quest;
			public InputAction Shortcut_Map => m_Wrapper.m_GamePlay_Shortcut_Map;
			public InputAction Shortcut_Setting => m_Wrapper.m_GamePlay_Shortcut_Setting;
		}
	}
}
