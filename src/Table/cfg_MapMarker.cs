/*
 * Map marker categories place, quest, icon and NPC, numbered from 0.
 */
using Luban;

namespace cfg.map
{ 
public enum MapTagType
{
    Place = 0,
    Quest = 1,
    Icon = 2,
    NPC = 3,
}

}
