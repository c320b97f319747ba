/*
 * Dialogue option kinds, with None as 0 and the others numbered from 1.
 */
using Luban;

namespace cfg.dialogue
{ 
/// <summary>
/// 对白为Null时，取NoneCutScenes
/// </summary>
public enum DialogueOptionType
{
    None = 0,
    Default = 1,
    Story = 2,
    Battle = 3,
}

}
