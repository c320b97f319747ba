using Luban;

namespace cfg.shop
{ 
/// <summary>
/// Shop kinds: 0 for a regular shop and 1 for a temporary stall.
/// </summary>
public enum ShopType
{
    Shop = 0,
    Temp_Stall = 1,
}

}
