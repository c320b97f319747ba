// Stand-in for UnityEngine.EventSystems: pointer event data, handler interfaces, EventTrigger, and HostPointer (the host's mouse), written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public class BaseEventData { }

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right }
		public InputButton button;
		public Vector2 position, scrollDelta;
		public GameObject pointerPress, pointerDrag;
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, BeginDrag, EndDrag }

	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
		IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, IScrollHandler
	{
		public class TriggerEvent : UnityEvent<BaseEventData> { }
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}
		public List<Entry> triggers = new List<Entry>();

		private void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (var entry in triggers.ToArray())
				if (entry.eventID == id) entry.callback?.Invoke(eventData);
		}

		public void OnPointerEnter(PointerEventData e) { Execute(EventTriggerType.PointerEnter, e); }
		public void OnPointerExit(PointerEventData e) { Execute(EventTriggerType.PointerExit, e); }
		public void OnPointerDown(PointerEventData e) { Execute(EventTriggerType.PointerDown, e); }
		public void OnPointerUp(PointerEventData e) { Execute(EventTriggerType.PointerUp, e); }
		public void OnPointerClick(PointerEventData e) { Execute(EventTriggerType.PointerClick, e); }
		public void OnBeginDrag(PointerEventData e) { Execute(EventTriggerType.BeginDrag, e); }
		public void OnDrag(PointerEventData e) { Execute(EventTriggerType.Drag, e); }
		public void OnEndDrag(PointerEventData e) { Execute(EventTriggerType.EndDrag, e); }
		public void OnDrop(PointerEventData e) { Execute(EventTriggerType.Drop, e); }
		public void OnScroll(PointerEventData e) { Execute(EventTriggerType.Scroll, e); }
	}

	/// <summary>The scene's event system: holds the selected object (the host types into a selected InputField).</summary>
	public class EventSystem : MonoBehaviour
	{
		private static EventSystem sCurrent;

		public static EventSystem current
		{
			get
			{
				if (sCurrent == null)
				{
					var go = new GameObject("EventSystem");
					DontDestroyOnLoad(go);
					sCurrent = go.AddComponent<EventSystem>();
				}
				return sCurrent;
			}
		}

		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
	}

	/// <summary>The host's pointer: sends what Unity's EventSystem would send for a click, a drag, a hover or a scroll.</summary>
	public static class HostPointer
	{
		/// <summary>Left (0) or right (1) click: PointerDown/Up, then PointerClick on the nearest object that handles it (a Button's onClick, a Toggle, an EventTrigger...).</summary>
		public static bool Click(GameObject go, int button = 0)
		{
			if (go == null || !go.activeInHierarchy) return false;
			var data = NewData(go, (PointerEventData.InputButton)button);
			if (go.GetComponents<UI.InputField>().Length > 0) EventSystem.current.SetSelectedGameObject(go);
			var click = Handler<IPointerClickHandler>(go);
			data.pointerPress = Send<IPointerDownHandler>(go, h => h.OnPointerDown(data)) ?? click;
			if (data.pointerPress != null) Send<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
			return click != null && Send<IPointerClickHandler>(click, h => h.OnPointerClick(data)) != null;
		}

		/// <summary>Drag `from` and release it over `to`: BeginDrag, Drag, Drop (on `to`), EndDrag.</summary>
		public static void Drag(GameObject from, GameObject to)
		{
			if (from == null || !from.activeInHierarchy) return;
			var data = NewData(to ?? from, PointerEventData.InputButton.Left);
			data.pointerDrag = Handler<IDragHandler>(from) ?? from;
			Send<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
			// the pointer moves to `to` in small steps, one OnDrag each (as Unity sends while the mouse moves)
			Vector3 at = from.transform.position, end = to != null ? to.transform.position : at;
			do { at = Vector3.MoveTowards(at, end, 10f); data.position = (Vector2)at; Send<IDragHandler>(data.pointerDrag, h => h.OnDrag(data)); } while (at != end);
			if (to != null) Send<IDropHandler>(to, h => h.OnDrop(data));
			Send<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
		}

		public static void Enter(GameObject go) { var d = NewData(go, 0); Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(d)); }

		/// <summary>Types text into the selected InputField (else the last active one) and presses Enter: onValueChanged, onEndEdit, onSubmit.</summary>
		public static bool Type(string text)
		{
			var selected = EventSystem.current.currentSelectedGameObject;
			UI.InputField field = selected != null && selected.activeInHierarchy ? Array.Find(selected.GetComponents<UI.InputField>(), f => f.interactable) : null;
			if (field == null)
				foreach (var f in Object.FindObjectsOfType<UI.InputField>())
					if (f.isActiveAndEnabled && f.interactable) field = f;
			if (field == null) return false;
			try
			{
				field.text = text;
				field.onEndEdit.Invoke(field.text);
				field.onSubmit.Invoke(field.text);
			}
			catch (Exception e) { Debug.LogException(e); }
			return true;
		}

		private static PointerEventData NewData(GameObject go, PointerEventData.InputButton button) => new PointerEventData
		{
			button = button,
			position = go != null ? (Vector2)go.transform.position : Vector2.zero,
		};

		// The object itself or its nearest ancestor that has an enabled component handling T.
		private static GameObject Handler<T>(GameObject go) where T : class
		{
			for (var t = go != null ? go.transform : null; t != null; t = t.parent)
				foreach (var c in t.GetComponents<Component>())
					if (c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
			return null;
		}

		// Calls T on every enabled component of the handling object; returns that object (null when none).
		private static GameObject Send<T>(GameObject go, Action<T> call) where T : class
		{
			var target = Handler<T>(go);
			if (target == null) return null;
			foreach (var c in target.GetComponents<Component>())
				if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled))
				{
					try { call(h); }
					catch (Exception e) { Debug.LogException(e); }
				}
			return target;
		}
	}
}
