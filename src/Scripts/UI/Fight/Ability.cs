/*
 * Holds UI references for an ability's title text and its level display.
 */
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
	public class  Ability : ViewController
	{
		public Text text_Title;
		public Image img_Level;
		public Text text_Level;
		
		void Start()
		{
			
		}
	}
}
