/*
 * Data class holding one PetID string, sent as a stuck-movement event.
 */
namespace Torvibex
{
	public class PetMoveStuckEvent
	{
		public string PetID;
	}
}
