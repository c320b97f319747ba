/*
 * Data class holding one PetID string, sent as a removed-from-scene event.
 */
namespace Torvibex
{
	public class PetRemovedFromTheSceneEvent
	{
		public string PetID;
	}
}
