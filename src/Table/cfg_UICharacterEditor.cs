using Luban;

namespace cfg.ui
{ 
public enum CharacterCustomType
{
    Style = 0,
    Color = 1,
}

}
