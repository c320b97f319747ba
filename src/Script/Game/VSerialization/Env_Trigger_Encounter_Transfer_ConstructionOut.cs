/*
 * On trigger entry, sends the player from a construction back to the Zero scene, beside that
 * construction.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
	public class Env_Trigger_Encounter_Transfer_ConstructionOut : ViewController, IController
	{
		public float TransferOffsetX;
		public float TransferOffsetY;
		public int AudioID;
		public BoxCollider2D SelfBoxCollider2D;

		public void OnTriggerEnter2D(Collider2D collision)
		{
			if (AudioID != 0)
				AudioKit.PlaySound(Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[AudioID].AudioName);
			// Reads the construction ID stored under the into-construction flag.
			var constructionID = Architecture<Game>.Interface.SendQuery(new Query_GetGameStateFlag<string>()
			{
				Key = ConfigModel.Flag_PlayerModel_IntoConstructionID,
			});
			Architecture<Game>.Interface.GetSystem<ConstructionSystem>().GetConstructionData(constructionID,out var cons);
			// The position is the construction's position plus the offset, so (12, 3) with offset
			// (0, -2) gives (12, 1). If no construction is found it falls back to (0, 0), and the
			// construction ID is passed as empty.
			this.SendCommand(new Command_SetPlayerLastPosition()
			{
				LastSceneName = "Zero",
				LastRoomName = "",
				CurrutScenePositionX = cons!=null ? cons.PositionX+TransferOffsetX : 0,
				CurrutScenePositionY = cons != null ? cons.PositionY+TransferOffsetY : 0,
				IntoConstructionID = "",
			});
			this.SendCommand(new Command_ChangeScene()
			{
				NextSceneName = "Zero",
			});
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Architecture<Game>.Interface;
		}
	}
}
