/*
 * Holds the serialized references to the panel's child UI elements and the typed panel data.
 * ClearUIComponents drops every reference, and the private mData property keeps the typed copy and
 * the base mUIData in step, creating default data whenever it is read while empty.
 */
using UnityEngine;
using UnityEngine.UI;
using QFramework;

namespace Torvibex
{
	// Generate Id:9280781a-bd62-45e9-b513-489b65016054
	public partial class UIEscMenuPanel
	{
		/// <summary>
		/// Panel identifier constant.
		/// </summary>
		public const string Name = "UIEscMenuPanel";

		[SerializeField]
		public UnityEngine.UI.Text text_Date_Year;
		[SerializeField]
		public UnityEngine.UI.Text text_Date_MD;
		[SerializeField]
		public UnityEngine.UI.Button btn_QuestQuick;
		[SerializeField]
		public UnityEngine.UI.Text text_Date_Time;
		[SerializeField]
		public UnityEngine.UI.Text text_Date_Week;
		[SerializeField]
		public UnityEngine.UI.Image img_EnergyBallBG;
		[SerializeField]
		public UnityEngine.UI.Image img_Energy;
		[SerializeField]
		public UnityEngine.RectTransform ItemShortcutBar;
		[SerializeField]
		public UnityEngine.UI.Image img_Coin;
		[SerializeField]
		public UnityEngine.RectTransform Buffs;
		[SerializeField]
		public UnityEngine.UI.Button btn_Bag;
		[SerializeField]
		public UnityEngine.UI.Button btn_Pet;
		[SerializeField]
		public UnityEngine.UI.Button btn_Quest;
		[SerializeField]
		public UnityEngine.UI.Button btn_Score;
		[SerializeField]
		public UnityEngine.UI.Button btn_HandBook;
		[SerializeField]
		public UnityEngine.UI.Button btn_Editor;
		[SerializeField]
		public UnityEngine.UI.Button btn_Construction;
		[SerializeField]
		public UnityEngine.UI.Button btn_Setting;
		[SerializeField]
		public UnityEngine.UI.Button btn_Map;
		[SerializeField]
		public UnityEngine.UI.Button btn_Flooring;
		
		private UIEscMenuPanelData mPrivateData = null;
		
		/// <summary>
		/// Nulls every serialized reference and resets the data through the mData setter, which
		/// also clears the base mUIData.
		/// </summary>
		protected override void ClearUIComponents()
		{
			text_Date_Year = null;
			text_Date_MD = null;
			btn_QuestQuick = null;
			text_Date_Time = null;
			text_Date_Week = null;
			img_EnergyBallBG = null;
			img_Energy = null;
			ItemShortcutBar = null;
			img_Coin = null;
			Buffs = null;
			btn_Bag = null;
			btn_Pet = null;
			btn_Quest = null;
			btn_Score = null;
			btn_HandBook = null;
			btn_Editor = null;
			btn_Construction = null;
			btn_Setting = null;
			btn_Map = null;
			btn_Flooring = null;
			
			mData = null;
		}
		
		/// <summary>
		/// Never returns null, because mData creates default data on first read.
		/// </summary>
		public UIEscMenuPanelData Data
		{
			get
			{
				return mData;
			}
		}
		
		private UIEscMenuPanelData mData
		{
			get
			{
				// Creates data lazily, so a read after ClearUIComponents returns a fresh default
				// instead of null. The lazily created value is not copied to mUIData.
				return mPrivateData ?? (mPrivateData = new UIEscMenuPanelData());
			}
			set
			{
				// Writes both fields so the base panel and this typed view see the same object.
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
