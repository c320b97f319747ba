/*
 * Reads the enemy encounter config ID from a temporary int game-state flag. With no DefaultValue
 * set, any lookup failure yields 0.
 */
using cfg.pet;
using QFramework;

namespace Torvibex
{
    public class Query_EnemyEncounterConfigID : AbstractQuery<int>
    {
        protected override int OnDo()
        {
            return this.SendQuery(new Query_GetGameStateFlag<int>()
            {
                Key = ConfigModel.Flag_Temp_EnemyEncounterConfigID
            });
        }
    }
}
