using Luban;

namespace cfg.tool
{ 
/// <summary>
/// Tool kinds numbered from 1, with HAND as 1.
/// </summary>
public enum ToolType
{
    HAND = 1,
    AXE = 2,
    PICKAXE = 3,
    Fan = 4,
    Lighter = 5,
    WateringCan = 6,
    FishingRod = 7,
    Hoe = 8,
}

}
