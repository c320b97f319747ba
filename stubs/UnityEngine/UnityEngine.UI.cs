// Stand-in for UnityEngine.UI (uGUI): plain headless components that hold their state and fire their events, written from the game's calls.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform => (RectTransform)transform;
	}

	public class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
		/// <summary>
		/// Does nothing here; Unity resizes the RectTransform to the sprite's pixel size.
		/// </summary>
		public void SetNativeSize() { }
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
		public Image image => GetComponent<Image>();

		// A blank child of an engine component's object (a view's child is a view too): what a prefab holds under a Slider or ScrollRect.
		internal static RectTransform BlankChild(Component owner, string name)
		{
			var parent = owner.gameObject;
			var go = new GameObject(name, parent.mAsset, false) { mView = parent.mView };
			go.transform.SetParent(owner.transform, false);
			return (RectTransform)go.transform;
		}

		protected bool CanUse(PointerEventData e) =>
			e.button == PointerEventData.InputButton.Left && interactable && isActiveAndEnabled;
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public void OnPointerClick(PointerEventData eventData) { if (CanUse(eventData)) onClick.Invoke(); }
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		public ToggleGroup group;
		private bool mIsOn;

		public bool isOn { get => mIsOn; set => Set(value, true); }

		private void Set(bool value, bool notify)
		{
			if (mIsOn == value) return;
			mIsOn = value;
			if (value && group != null)
				foreach (var other in FindObjectsOfType<Toggle>(true))
					if (other != this && other.group == group) other.Set(false, notify);
			if (notify) onValueChanged.Invoke(value);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (!CanUse(eventData) || (mIsOn && group != null && !group.allowSwitchOff)) return;
			isOn = !mIsOn;
		}
	}

	public class ToggleGroup : MonoBehaviour
	{
		public bool allowSwitchOff;
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		private RectTransform mFillRect;
		public RectTransform fillRect { get { if (mFillRect == null) mFillRect = BlankChild(this, "Fill"); return mFillRect; } set => mFillRect = value; }
		private float mMin, mMax = 1f, mValue;

		public float minValue { get => mMin; set { mMin = value; Set(mValue, true); } }
		public float maxValue { get => mMax; set { mMax = value; Set(mValue, true); } }
		public float value { get => mValue; set => Set(value, true); }

		private void Set(float value, bool notify)
		{
			value = Mathf.Clamp(value, mMin, mMax);
			if (mValue == value) return;
			mValue = value;
			if (notify) onValueChanged.Invoke(value);
		}
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		public SubmitEvent onSubmit = new SubmitEvent();
		public int characterLimit;
		public int caretPosition;
		private string mText = "";

		public string text
		{
			get => mText;
			set
			{
				value ??= "";
				if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
				if (mText == value) return;
				mText = value;
				caretPosition = value.Length;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Dropdown : Selectable, IPointerClickHandler
	{
		public class OptionData
		{
			public string text;
			public OptionData(string text) { this.text = text; }
		}
		public class DropdownEvent : UnityEvent<int> { }
		public DropdownEvent onValueChanged = new DropdownEvent();
		public List<OptionData> options = new List<OptionData>();
		private int mValue;

		public int value
		{
			get => mValue;
			set
			{
				value = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1));
				if (mValue == value) return;
				mValue = value;
				onValueChanged.Invoke(value);
			}
		}

		public void ClearOptions() { options.Clear(); mValue = 0; }
		public void AddOptions(List<string> names) { foreach (var n in names) options.Add(new OptionData(n)); }
		/// <summary>
		/// Does nothing here; Unity updates the caption text and image to the selected option.
		/// </summary>
		public void RefreshShownValue() { }

		/// <summary>A click opens (or closes) the list, as Unity's: a child "Dropdown List" with an "Item i: text" button per option; clicking one picks it.</summary>
		public void OnPointerClick(PointerEventData eventData)
		{
			if (!CanUse(eventData)) return;
			foreach (Transform open in transform) if (open.name == "Dropdown List") { Destroy(open.gameObject); return; }
			var list = BlankChild(this, "Dropdown List");
			for (int i = 0; i < options.Count; i++)
			{
				int index = i;
				BlankChild(list, $"Item {i}: {options[i].text}").gameObject.AddComponent<Button>().onClick.AddListener(() => { value = index; Destroy(list.gameObject); });
			}
		}
	}

	public class ScrollRect : MonoBehaviour, IScrollHandler
	{
		private RectTransform mContent;
		public RectTransform content { get { if (mContent == null) mContent = Selectable.BlankChild(this, "Content"); return mContent; } set => mContent = value; }
		public float scrollSensitivity = 1f;
		public float verticalNormalizedPosition = 1f;

		public void OnScroll(PointerEventData data)
		{
			if (data == null) return;
			// Moves the normalized position directly by 0.1 per scroll unit at sensitivity 1
			// (scrollDelta.y 2 gives +0.2), whereas Unity moves the content by scrollDelta times
			// sensitivity in pixels.
			verticalNormalizedPosition = Mathf.Clamp01(verticalNormalizedPosition + data.scrollDelta.y * scrollSensitivity * 0.1f);
		}
	}

	/// <summary>While enabled, places its active children one after another each frame: left to right, or top to bottom (Vertical).</summary>
	public class LayoutGroup : MonoBehaviour
	{
		protected bool mVertical;
		void LateUpdate()
		{
			float at = 0;
			foreach (RectTransform c in transform)
				if (c.gameObject.activeSelf)
				{
					c.anchoredPosition = mVertical ? new Vector2(0, -at) : new Vector2(at, 0);
					at += mVertical ? c.sizeDelta.y : c.sizeDelta.x;
				}
		}
	}
	public class HorizontalLayoutGroup : LayoutGroup { }
	public class VerticalLayoutGroup : LayoutGroup { public VerticalLayoutGroup() { mVertical = true; } }

	public static class LayoutRebuilder
	{
		/// <summary>
		/// Does nothing here; Unity recalculates the layout under the root at once, while layout
		/// groups here only place children in LateUpdate.
		/// </summary>
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}
}
