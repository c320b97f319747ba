/*
 * Moves the player to another scene when a collider enters this trigger.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
	public class Env_Trigger_Encounter_Transfer : ViewController, IController
	{
		public string SceneName;
		public string RoomName;
		public float TransferPositionX;
		public float TransferPositionY;
		public BoxCollider2D SelfBoxCollider2D;

		public void OnTriggerEnter2D(Collider2D collision)
		{
			var playerModel = this.GetModel<PlayerModel>();
			// The destination scene, room and position are recorded before the scene change is
			// sent.
			this.SendCommand(new Command_SetPlayerLastPosition()
			{
				LastSceneName = SceneName,
				LastRoomName = RoomName,
				CurrutScenePositionX = TransferPositionX,
				CurrutScenePositionY = TransferPositionY,
			});

			this.SendCommand(new Command_ChangeScene()
			{
				NextSceneName = SceneName,
			});

			// Saves only when AutoSave in the config model equals 1, and any other value skips the
			// save.
			if (Architecture<Game>.Interface.GetModel<ConfigModel>().AutoSave == 1)
			{
				Architecture<Game>.Interface.GetSystem<SaveSystem>().Save();
			}
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Architecture<Game>.Interface;
		}
	}
}
