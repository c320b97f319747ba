/*
 * Shows AirWall while no pet has WithPlayer status and hides it otherwise. It checks on Start and
 * on every PetLocationStatusChangeEvent until this object is destroyed. A null list counts as
 * empty.
 */
using System.Collections.Generic;
using QFramework;
using UnityEngine;

namespace Torvibex
{
	public class StopPlayerLeaveZero:MonoBehaviour
	{
		public GameObject AirWall;
		void Start()
		{

			ShowAirWall();
			TypeEventSystem.Global.Register<PetLocationStatusChangeEvent>(eventData =>
			{
				ShowAirWall();
			}).UnRegisterWhenGameObjectDestroyed(gameObject);


		}

		private void ShowAirWall()
		{
			Game.Interface.GetSystem<PetSystem>().GetAllPetData(LocationStatus.WithPlayer, "", "",out List<PetData> petDatas);
			if (petDatas == null || petDatas.Count < 1)
			{
				AirWall.Show();
			}
			else
			{
				AirWall.Hide();
			}
		}
	}
}
