using Luban;

namespace cfg.ui
{ 
/// <summary>
/// Only Color has value 1; every other name shares the value 0.
/// </summary>
public enum CharacterCustomType
{
    Style = 0,
    Color = 1,
    Skin = 0,
    Image = 0,
    One = 0,
    插槽 = 0,
}

}
