/*
 * Holds the references for a sale row's icon, name, count and total; Start does nothing.
 */
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
	public class SellInfoSlot : ViewController, IController
	{
		public Image img_Icon;
		public Text text_Name;
		public Text text_Count;
		public Text text_Total;

		void Start()
		{

		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
