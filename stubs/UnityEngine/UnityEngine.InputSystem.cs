// Stand-in for UnityEngine.InputSystem (new Input System): Keyboard/Mouse state set by the host (HostInput) and InputActions
// that read it each frame and fire started/performed/canceled, written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
	public class ButtonControl
	{
		internal bool mRaw, mDown;
		internal int mPressFrame = -1;
		public bool isPressed => mDown;
		public bool wasPressedThisFrame => mPressFrame == HostInput.Frame;
		public float ReadValue() => mDown ? 1f : 0f;

		internal void Update()
		{
			if (mRaw == mDown) return;
			mDown = mRaw;
			if (mDown) mPressFrame = HostInput.Frame;
		}
	}

	public class Vector2Control
	{
		internal Vector2 mValue;
		public Vector2 ReadValue() => mValue;
	}

	public class Keyboard
	{
		public static Keyboard current => HostInput.sKeyboard;
		internal readonly Dictionary<string, ButtonControl> mKeys = new Dictionary<string, ButtonControl>(StringComparer.OrdinalIgnoreCase);
		public ButtonControl anyKey { get; } = new ButtonControl();
		public ButtonControl shiftKey { get; } = new ButtonControl();
		public ButtonControl f1Key => this["f1"];

		/// <summary>A key by its path name: "a".."z", "1".."0", "escape", "space", "enter", "tab", "leftShift", "upArrow", "f1"...</summary>
		public ButtonControl this[string key]
		{
			get
			{
				if (string.Equals(key, "anyKey", StringComparison.OrdinalIgnoreCase)) return anyKey;
				if (string.Equals(key, "shift", StringComparison.OrdinalIgnoreCase)) return shiftKey;
				// Any name not yet seen makes a new key here, whereas the Input System's string
				// indexer throws for a path that names no control.
				if (!mKeys.TryGetValue(key, out var control)) mKeys[key] = control = new ButtonControl();
				return control;
			}
		}

		internal void Update()
		{
			bool any = false;
			foreach (var pair in mKeys)
			{
				pair.Value.mRaw = HostInput.sHeld.Contains(pair.Key);
				any |= pair.Value.mRaw;
				pair.Value.Update();
			}
			shiftKey.mRaw = HostInput.sHeld.Contains("leftShift") || HostInput.sHeld.Contains("rightShift") || HostInput.sHeld.Contains("shift");
			anyKey.mRaw = any || shiftKey.mRaw;
			shiftKey.Update();
			anyKey.Update();
		}
	}

	public class Mouse
	{
		public static Mouse current => HostInput.sMouse;
		public Vector2Control position { get; } = new Vector2Control();
		public Vector2Control delta { get; } = new Vector2Control();
		public Vector2Control scroll { get; } = new Vector2Control();
		public ButtonControl leftButton { get; } = new ButtonControl();
		public ButtonControl rightButton { get; } = new ButtonControl();
		public ButtonControl middleButton { get; } = new ButtonControl();

		internal void Update()
		{
			delta.mValue = HostInput.sMousePosition - position.mValue;
			position.mValue = HostInput.sMousePosition;
			scroll.mValue = HostInput.sScroll;
			HostInput.sScroll = Vector2.zero;
			leftButton.Update();
			rightButton.Update();
			middleButton.Update();
		}
	}

	public enum InputActionType { Value, Button }

	public class InputAction
	{
		public struct CallbackContext
		{
			internal CallbackContext(InputAction action) { this.action = action; }
			public InputAction action { get; }
			public T ReadValue<T>() where T : struct => action.ReadValue<T>();
		}

		/// <summary>A composite binding ("2DVector") being built: With("Up", "&lt;Keyboard&gt;/w")...</summary>
		public class CompositeSyntax
		{
			private readonly List<KeyValuePair<string, ButtonControl>> mParts = new List<KeyValuePair<string, ButtonControl>>();

			public CompositeSyntax With(string part, string path)
			{
				if (HostInput.Resolve(path) is ButtonControl control) mParts.Add(new KeyValuePair<string, ButtonControl>(part, control));
				return this;
			}

			private float Part(string part) =>
				mParts.Exists(p => p.Value.isPressed && string.Equals(p.Key, part, StringComparison.OrdinalIgnoreCase)) ? 1f : 0f;

			internal Vector2 Value() => new Vector2(Part("Right") - Part("Left"), Part("Up") - Part("Down")).normalized;
		}

		public string name { get; }
		public InputActionType type { get; }
		public bool enabled { get; private set; }
		public event Action<CallbackContext> started, performed, canceled;

		private readonly List<object> mBindings = new List<object>();
		private Vector2 mValue;
		private bool mActuated, mInProgress; // in progress: started was fired (a control held when enabled is not)
		private int mPressFrame = -1, mReleaseFrame = -1, mPerformFrame = -1;

		public InputAction(string name = null, InputActionType type = InputActionType.Button, string binding = null)
		{
			this.name = name;
			this.type = type;
			if (binding != null) AddBinding(binding);
		}

		public InputAction AddBinding(string path)
		{
			var control = HostInput.Resolve(path);
			if (control != null) mBindings.Add(control);
			else Debug.LogWarning($"InputAction {name}: unknown binding {path}");
			return this;
		}

		public CompositeSyntax AddCompositeBinding(string composite)
		{
			// The composite name is ignored, so every composite here acts as a 2D vector of Up,
			// Down, Left and Right parts; the Input System picks the composite type by that name.
			var syntax = new CompositeSyntax();
			mBindings.Add(syntax);
			return syntax;
		}

		public void Enable()
		{
			if (enabled) return;
			enabled = true;
			// A held button does not trigger a newly enabled action; a value action checks its initial state at the next frame.
			mValue = type == InputActionType.Button ? Compute() : Vector2.zero;
			mActuated = mValue.sqrMagnitude > 0f;
			mInProgress = false;
			HostInput.sEnabled.Add(this);
		}

		public void Disable()
		{
			if (!enabled) return;
			HostInput.sEnabled.Remove(this);
			bool wasInProgress = mInProgress;
			mValue = Vector2.zero;
			mActuated = mInProgress = false;
			if (wasInProgress) Fire(canceled);
			enabled = false;
		}

		public bool IsPressed() => enabled && mActuated;
		public bool WasPressedThisFrame() => mPressFrame == HostInput.Frame;
		public bool WasReleasedThisFrame() => mReleaseFrame == HostInput.Frame;
		public bool WasPerformedThisFrame() => mPerformFrame == HostInput.Frame;

		public T ReadValue<T>() where T : struct
		{
			// A type other than Vector2, float or bool reads as its default here, whereas the
			// Input System throws when the type does not match the action's controls.
			object value = default(T);
			if (typeof(T) == typeof(Vector2)) value = mValue;
			else if (typeof(T) == typeof(float)) value = mValue.magnitude;
			else if (typeof(T) == typeof(bool)) value = mActuated;
			return (T)value;
		}

		private Vector2 Compute()
		{
			var value = Vector2.zero;
			foreach (var binding in mBindings)
			{
				var v = binding is ButtonControl b ? new Vector2(b.ReadValue(), 0f)
					: binding is Vector2Control v2 ? v2.mValue
					: ((CompositeSyntax)binding).Value();
				if (v.sqrMagnitude > value.sqrMagnitude) value = v;
			}
			return value;
		}

		// Called once a frame (HostInput, at Engine.PreUpdate) while enabled.
		internal void Tick()
		{
			var value = Compute();
			bool was = mActuated, now = value.sqrMagnitude > 0f, changed = value != mValue;
			mValue = value;
			mActuated = now;
			if (now && !was)
			{
				mPressFrame = mPerformFrame = HostInput.Frame;
				mInProgress = true;
				Fire(started);
				Fire(performed);
			}
			else if (now && changed && type != InputActionType.Button)
			{
				mPerformFrame = HostInput.Frame;
				Fire(performed);
			}
			else if (!now && was)
			{
				mReleaseFrame = HostInput.Frame;
				if (mInProgress) Fire(canceled);
				mInProgress = false;
			}
		}

		private void Fire(Action<CallbackContext> handlers)
		{
			if (handlers == null) return;
			var context = new CallbackContext(this);
			foreach (Action<CallbackContext> handler in handlers.GetInvocationList())
				try { handler(context); }
				catch (Exception e) { Debug.LogException(e); }
		}
	}

	public class InputActionMap
	{
		public string name { get; }
		private readonly List<InputAction> mActions = new List<InputAction>();
		public bool enabled => mActions.Exists(a => a.enabled);

		public InputActionMap(string name) { this.name = name; }

		public InputAction AddAction(string name, InputActionType type = InputActionType.Button, string binding = null)
		{
			var action = new InputAction(name, type, binding);
			mActions.Add(action);
			return action;
		}

		public void Enable() { foreach (var a in mActions) a.Enable(); }
		public void Disable() { foreach (var a in mActions) a.Disable(); }
	}

	public class InputActionAsset
	{
		private readonly List<InputActionMap> mMaps = new List<InputActionMap>();
		public bool enabled => mMaps.Exists(m => m.enabled);
		public void AddActionMap(InputActionMap map) { mMaps.Add(map); }
		public void Enable() { foreach (var m in mMaps) m.Enable(); }
		public void Disable() { foreach (var m in mMaps) m.Disable(); }
	}

	public interface IInputActionCollection2
	{
		void Enable();
		void Disable();
	}

	/// <summary>The host's keyboard and mouse. State set here is seen by the game at the next frame (Engine.PreUpdate).</summary>
	public static class HostInput
	{
		internal static Keyboard sKeyboard = new Keyboard();
		internal static Mouse sMouse = new Mouse();
		internal static readonly HashSet<string> sHeld = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		internal static readonly List<InputAction> sEnabled = new List<InputAction>();
		internal static Vector2 sMousePosition, sScroll;
		internal static int Frame;

		static HostInput()
		{
			Engine.PreUpdate += Tick;
			Engine.Resetting += () =>
			{
				foreach (var action in sEnabled.ToArray()) action.Disable();
				sHeld.Clear();
				sKeyboard = new Keyboard();
				sMouse = new Mouse();
				sMousePosition = sScroll = Vector2.zero;
			};
		}

		/// <summary>Holds or releases a key, by its path name ("e", "escape", "f1", "1", "tab", "leftArrow", "w", "leftShift"...).</summary>
		public static void SetKey(string keyName, bool down)
		{
			_ = sKeyboard[keyName];
			if (down) sHeld.Add(keyName); else sHeld.Remove(keyName);
		}

		/// <summary>0 left, 1 right, 2 middle.</summary>
		public static void SetMouseButton(int button, bool down)
		{
			(button == 1 ? sMouse.rightButton : button == 2 ? sMouse.middleButton : sMouse.leftButton).mRaw = down;
		}

		public static void Scroll(Vector2 delta) { sScroll += delta; }

		private static void Tick()
		{
			Frame++;
			sKeyboard.Update();
			sMouse.Update();
			foreach (var action in sEnabled.ToArray())
				if (action.enabled) action.Tick();
		}

		internal static object Resolve(string path)
		{
			int slash = path.IndexOf('/');
			string device = slash > 0 ? path.Substring(0, slash).Trim('<', '>') : "", control = path.Substring(slash + 1);
			if (device.Equals("Keyboard", StringComparison.OrdinalIgnoreCase)) return sKeyboard[control];
			// Only keyboard and mouse paths resolve here; any other device, such as <Gamepad>,
			// gives null, so AddBinding only logs a warning where the Input System would bind it.
			if (!device.Equals("Mouse", StringComparison.OrdinalIgnoreCase)) return null;
			switch (control)
			{
				case "leftButton": return sMouse.leftButton;
				case "rightButton": return sMouse.rightButton;
				case "middleButton": return sMouse.middleButton;
				case "position": return sMouse.position;
				case "delta": return sMouse.delta;
				case "scroll": return sMouse.scroll;
				default: return null;
			}
		}
	}
}
