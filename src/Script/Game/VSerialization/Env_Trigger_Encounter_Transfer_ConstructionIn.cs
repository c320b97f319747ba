/*
 * On trigger entry, takes the player into a construction scene and can play a sound first. It
 * records the target scene, room and position, along with the construction's ID.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
	public class Env_Trigger_Encounter_Transfer_ConstructionIn : ViewController, IController
	{
		public string SceneName;
		public string RoomName;
		public float TransferPositionX;
		public float TransferPositionY;
		public string ConstructionID;
		public int AudioID;
		public BoxCollider2D SelfBoxCollider2D;

		public void OnTriggerEnter2D(Collider2D collision)
		{
			// AudioID 0 means no sound, and any other ID is looked up in the audio table.
			if (AudioID != 0)
				AudioKit.PlaySound(Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[AudioID].AudioName);
			var playerModel = this.GetModel<PlayerModel>();
			this.SendCommand(new Command_SetPlayerLastPosition()
			{
				LastSceneName = SceneName,
				LastRoomName = RoomName,
				CurrutScenePositionX = TransferPositionX,
				CurrutScenePositionY = TransferPositionY,
				IntoConstructionID = ConstructionID,
			});

			// Unlike the plain transfer trigger, no autosave follows.
			this.SendCommand(new Command_ChangeScene()
			{
				NextSceneName = SceneName,
			});
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Architecture<Game>.Interface;
		}
	}
}
