//auto generated. Do not modify
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
	public partial class UINewCharacterPanel
	{
		public const string Name = "UINewCharacterPanel";
		
		[SerializeField]
		public Spine.Unity.SkeletonGraphic spine_Preview;
		[SerializeField]
		public UnityEngine.UI.InputField if_PlayerName;
		[SerializeField]
		public UnityEngine.UI.Text text_Placeholder;
		[SerializeField]
		public UnityEngine.UI.Toggle toggle_Skin;
		[SerializeField]
		public UnityEngine.UI.Toggle toggle_Hair;
		[SerializeField]
		public UnityEngine.UI.Toggle toggle_Eyes;
		[SerializeField]
		public UnityEngine.UI.Toggle toggle_Clothes;
		[SerializeField]
		public UnityEngine.UI.Toggle toggle_Accessories;
		[SerializeField]
		public UnityEngine.UI.Button btn_Start;
		[SerializeField]
		public UnityEngine.RectTransform Pin_OptionMenu;
		[SerializeField]
		public UnityEngine.UI.Button btn_Back;
		
		private UINewCharacterPanelData mPrivateData = null;
		/// <summary>
		/// Maps each skin Path or color slot name to its chosen value. It is filled in OnInit,
		/// shared with the preview and the new-game command, and set to null in OnClose.
		/// </summary>
		private Dictionary<string, string> mCustomParameter = new Dictionary<string, string>();

		/// <summary>
		/// Releases the references to the serialized widgets and resets the data.
		/// </summary>
		protected override void ClearUIComponents()
		{
			spine_Preview = null;
			if_PlayerName = null;
			text_Placeholder = null;
			toggle_Skin = null;
			toggle_Hair = null;
			toggle_Eyes = null;
			toggle_Clothes = null;
			toggle_Accessories = null;
			btn_Start = null;
			Pin_OptionMenu = null;
			btn_Back = null;
			
			mData = null;
		}
		
		public UINewCharacterPanelData Data
		{
			get
			{
				return mData;
			}
		}
		
		/// <summary>
		/// A lazy getter, so reads never return null. The setter also stores the value in the
		/// base-class mUIData.
		/// </summary>
		UINewCharacterPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UINewCharacterPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
