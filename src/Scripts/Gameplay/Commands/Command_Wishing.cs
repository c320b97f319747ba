/*
 * Spends coins on a wish and writes the outcome to Result, which the caller reads after execution
 * because the command returns nothing. With too few coins it sets NotEnoughMoney and charges
 * nothing. Otherwise it sends the coin change and rolls a single random value. A value under 0.01
 * with a RewardID grants the reward. Otherwise a positive BattleID may start a battle, and every
 * remaining case is NothingHappened.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
    public class Command_Wishing : AbstractCommand
    {
        public int            CostAmount;  // 花费的金额
        public int            RewardID;    // 奖励ID (0表示无)
        public int            BattleID;    // 战斗ID (0表示无)
        public WishingResult  Result;      // 许愿结果

        protected override void OnExecute()
        {
            // 消费金币
            var current = this.SendQuery(new Query_GetGameStateFlag<int>
            {
                Key = ConfigModel.Flag_PlayerModel_Coin
            });

            // Example: 50 coins against a cost of 80 stops here, before anything is charged.
            if (current < CostAmount)
            {
                Result = WishingResult.NotEnoughMoney;
                return;
            }
            
            // The cost goes out as a negative DefaultValue before the roll, so it is spent
            // whatever the outcome.
            Architecture<Game>.Interface.SendCommand(new Command_IncrementStateFlag<int>
            {
                Flag         = ConfigModel.Flag_PlayerModel_Coin,
                Key          = ConfigModel.Flag_PlayerModel_Coin,
                DefaultValue = -CostAmount
            });

            // 计算触底掉落
            var rate = Random.Range(0f, 1f);

            // 触底掉落物品
            if (rate < 0.01 && RewardID > 0)
            {
                // The reward roll uses the same rate as the battle check below; a reward ends the
                // command and no battle follows.
                Architecture<Game>.Interface.SendCommand(new Command_GetReward
                {
                    RewardID = RewardID
                });
                
                Result = WishingResult.GotReward;
                return;
            }

            // 触底战斗事件
            if (rate < 2 && BattleID > 0)
            {
                // The encounter flag key is suffixed with the battle ID; BattleID 5 reads the flag
                // name followed by "_5".
                var encounterCount = this.SendQuery(new Query_GetGameStateFlag<int>
                {
                    Key = $"{ConfigModel.Flag_PlayerModel_EnemyEncounterRecord}_{BattleID}"
                });
                // When this battle's encounter count is exactly 3, no battle starts and the coins
                // stay spent.
                if (encounterCount == 3)
                {
                    Result = WishingResult.NothingHappened;
                    return;
                }

                Architecture<Game>.Interface.SendCommand(new Command_EnterBattle
                {
                    BattleID = BattleID
                });
                
                Result = WishingResult.TriggerBattle;
                return;
            }

            // Reached when RewardID does not pay out and BattleID is 0 or less.
            Result = WishingResult.NothingHappened;
        }
    }

}
