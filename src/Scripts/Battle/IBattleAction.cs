/*
 * Contract for one battle action: its team, priority, user and target pets, and a coroutine that
 * carries it out.
 */
using System.Collections;

namespace Torvibex
{
    public interface IBattleAction
    {
        TeamType Team { get; set; }
        int Priority { get; }
        BattlePetData User { get; set; }
        BattlePetData Target { get; set; }
        IEnumerator Execute();
    }
}
