/*
 * Fills one shop entry card and tracks how many of it the player has selected, from 0 up to the
 * stock count. The add and reduce buttons clamp the new selection, then raise both the card's
 * click callback and the count callback.
 */
using System;
using QFramework;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
	public class ShopCard : ViewController
	{
		public Action BtnClick;
		public Action<int> CountBtnClick;

		public Button SelfButton;
		public Image img_Icon;
		public Text text_Name;
		public Text text_Price;
		public Text text_Count;
		public Text text_SelectCount;
		public Button btn_Add;
		public Button btn_Reduce;

		private int mMaxCount;
		private int mSelectCount;

		// count: 库存/持有数量, -1 表示不限量
		public void Init(string icon, string name, int price, int count)
		{
			// Any negative count means unlimited: the cap becomes int.MaxValue and the stock reads
			// '∞'.
			mMaxCount = count < 0 ? int.MaxValue : count;
			img_Icon.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(icon);
			text_Name.text = name;
			text_Price.text = price.ToString();
			text_Count.text = count < 0 ? "∞" : count.ToString();
			text_SelectCount.text = "0";
			SelfButton.onClick.AddListener(() => BtnClick?.Invoke());
			btn_Add.onClick.AddListener(() => SetSelectCount(mSelectCount + 1));
			btn_Reduce.onClick.AddListener(() => SetSelectCount(mSelectCount - 1));
		}

		void SetSelectCount(int count)
		{
			// The callbacks still fire at the limits, so pressing add at 3 of 3 reports 3 again.
			mSelectCount = Mathf.Clamp(count, 0, mMaxCount);
			text_SelectCount.text = mSelectCount.ToString();
			BtnClick?.Invoke();
			CountBtnClick?.Invoke(mSelectCount);
		}
	}
}
