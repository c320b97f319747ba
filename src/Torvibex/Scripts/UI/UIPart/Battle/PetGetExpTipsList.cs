/*
 * Controller bound to the game architecture; its Start does nothing.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
	public class PetGetExpTipsList : ViewController,IController
	{
		private void Start()
		{
			
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
