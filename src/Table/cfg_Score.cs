using Luban;

namespace cfg.score
{ 
/// <summary>
/// Five score tags, each valued as its name's suffix.
/// </summary>
public enum ScoreType
{
    ScoreTag_0 = 0,
    ScoreTag_1 = 1,
    ScoreTag_2 = 2,
    ScoreTag_3 = 3,
    ScoreTag_4 = 4,
}

}
