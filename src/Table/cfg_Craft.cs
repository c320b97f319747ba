/*
 * Craft categories numbered from 1: recipe, tools and material.
 */
using Luban;

namespace cfg.craft
{ 
public enum CraftType
{
    Recipe = 1,
    Tools = 2,
    Material = 3,
}

}
