/*
 * Holds a skill's ID and whether its target was defeated.
 */
namespace Torvibex
{
    /// <summary>
    /// 使用技能事件
    /// </summary>
    public class UseSkillEvent
    {
        public int SkillID;
        public bool IsTargetDefeated;
    }
}
