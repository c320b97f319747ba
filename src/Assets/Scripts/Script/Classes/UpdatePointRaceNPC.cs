/*
 * Sets Npc.NpcID from the saved last point-race NPC flag on Start. It re-reads the flag whenever a
 * SpecifiedBehaviorEvent with Key "JoinPointRace" arrives and ignores other keys until destroyed.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
	public class UpdatePointRaceNPC:MonoBehaviour
	{
		public NPC Npc;
		void Start()
		{
			Npc.NpcID = Game.Interface.SendQuery(new Query_GetGameStateFlag<int>()
				{Key = ConfigModel.Flag_PlayerModel_PlayerLastPointRaceNPCID});
			TypeEventSystem.Global.Register<SpecifiedBehaviorEvent>(eventData =>
			{
				if (eventData.Key != "JoinPointRace")
				{
					return;
				}
				Npc.NpcID = Game.Interface.SendQuery(new Query_GetGameStateFlag<int>()
					{Key = ConfigModel.Flag_PlayerModel_PlayerLastPointRaceNPCID});
			}).UnRegisterWhenGameObjectDestroyed(gameObject);
		}
	}
}
