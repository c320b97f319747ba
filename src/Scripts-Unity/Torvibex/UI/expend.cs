/*
 * Shows one cost line: the item's icon, the amount needed and the amount in inventory. The
 * inventory label turns a warning colour when stock is short. IsEnough and GetMaxTargetCount give
 * the affordability worked out in Init.
 */
using QFramework;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
	public class ExpendItem : ViewController, IController, ICanGetSystem,ICanGetModel
	{

        bool mIsEnough;
        int mNeedNumber;
        int mMaxTargetCount;
        cfg.item.Item mInfo;

        Color mWarringColor;

        public Image img_Icon;
        public Text text_NeedNumber;
        public Text text_InventoryNumber;

        /// <summary>
        /// Finds the item by Id in DataList, and needNumber must be non-zero for the division
        /// below.
        /// </summary>
        public void Init(int configID, int needNumber,int inventoryNumber)
        {
            ColorUtility.TryParseHtmlString("#FF6751",out mWarringColor);
            this.mNeedNumber = needNumber;
            this.mInfo=this.GetModel<ConfigModel>().GetTable().TbItem.DataList.Find(d => d.Id == configID);
            this.img_Icon.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>("Icon")
                .GetSprite(this.mInfo.Icon);
            this.text_NeedNumber.text = $"{needNumber} {this.mInfo.Name.Localized()}";
            this.text_InventoryNumber.text = $"/{inventoryNumber}";
            this.text_InventoryNumber.color = needNumber <= inventoryNumber ? Color.white : mWarringColor;
            // Integer division gives how many times the cost can be paid. For example, 7 in stock
            // at 3 each gives 2.
            this.mMaxTargetCount = inventoryNumber / needNumber;
            mIsEnough = needNumber <= inventoryNumber;
            // Re-reads the inventory on every container change and updates the label and colour.
            // mIsEnough and mMaxTargetCount keep their Init values. The listener is removed when
            // this object is destroyed.
            TypeEventSystem.Global.Register<ContainerChangeEvent>(eventData=> {
                var currenNumber = this.GetSystem<InventorySystem>().GetInventoryCount(configID);
                this.text_InventoryNumber.text = $"/{currenNumber}";
                this.text_InventoryNumber.color = needNumber <= currenNumber ? Color.white : mWarringColor;
            }).UnRegisterWhenGameObjectDestroyed(this.gameObject);
        }

        public void UpdateExpendCount(int count)
        {
            // Multiplies the unit cost by count, treating any count below 1 as 1. For example, a
            // cost of 3 with count 4 shows 12.
            this.text_NeedNumber.text = $"{mNeedNumber*(count<1?1:count)} {this.mInfo.Name.Localized()}";
        }


		public bool IsEnough()
		{ 
			return mIsEnough;
		}
        

		public  int  GetMaxTargetCount()
		{ 
			return mMaxTargetCount;
		}

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Architecture<Game>.Interface;
        }
	}
}
