/*
 * Event payload pairing an NPC ID with an integer value.
 */
namespace Torvibex
{
    public class FeelChangeEvent
    {
        public int NpcID;
        public int Value;
    }
}
