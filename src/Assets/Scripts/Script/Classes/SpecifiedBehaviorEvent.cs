/*
 * Payload with one Key string. UpdatePointRaceNPC reacts only to the key "JoinPointRace".
 */
namespace Torvibex
{
	public class SpecifiedBehaviorEvent
	{
		public string Key;
	}
}
