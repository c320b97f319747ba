/*
 * Starts a battle when something enters this trigger, as long as the battle system still allows
 * the configured encounter; otherwise it hides itself in Start.
 */
using UnityEngine;
using UnityEngine.Playables;
using QFramework;

namespace Torvibex
{
	public class Env_Trigger_Encounter_BattleNPC : ViewController, IController
	{
		public int EnemyEncounterConfigID;
		public BoxCollider2D SelfBoxCollider2D;
		private void Start()
		{
			if (this.GetSystem<BattleSystem>().CanBattleRepeat(EnemyEncounterConfigID))
			{
				// The callback ignores which collider entered, so any trigger entry sends the
				// battle command.
				SelfBoxCollider2D.OnTriggerEnter2DEvent(_ =>
				{
					this.SendCommand<Command_EnterBattle>(new Command_EnterBattle() { BattleID = EnemyEncounterConfigID});
				});
			}
			else
			{
				this.Hide();
			}
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
