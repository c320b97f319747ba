/*
 * Raises the player's bag max weight by Value through Command_IncrementStateFlag, passing the same
 * constant as both Flag and Key.
 */
using QFramework;

namespace Torvibex
{
    public class Command_AddPlayerBagMaxWeight : AbstractCommand
    {
        public int Value;
        protected override void OnExecute()
        {
            this.SendCommand(new Command_IncrementStateFlag<int>() { Flag = ConfigModel.Flag_PlayerModel_PlayerBagMaxWeight, Key = ConfigModel.Flag_PlayerModel_PlayerBagMaxWeight, DefaultValue = Value });
        }
    }
}
