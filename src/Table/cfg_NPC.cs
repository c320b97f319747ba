/*
 * NPC relationship tiers, from Stranger (0) up to Intimate (3).
 */
using Luban;

namespace cfg.npc
{ 
public enum FeelLevel
{
    Stranger = 0,
    Acquaintance = 1,
    Friend = 2,
    Intimate = 3,
}

}
