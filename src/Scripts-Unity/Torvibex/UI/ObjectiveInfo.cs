/*
 * Shows one objective row: Init writes the target text and the required-amount text into its two
 * labels.
 */
using QFramework;
using UnityEngine.UI;

namespace Torvibex
{
	public class ObjectiveInfo : ViewController, IController
	{
		public Text text_Target;
		public Text text_RequiredAmount;

		public void Init(string targetText,string RequiredAmountText)
		{ 
			this.text_Target.text=targetText;
			this.text_RequiredAmount.text=RequiredAmountText;
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Architecture<Game>.Interface;
		}
	}
}
