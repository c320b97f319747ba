/*
 * Drops items into the scene at random. The timer advances with the game time scale, and every 36
 * scaled seconds a roll against a probability derived from an hourly target decides whether to
 * send a drop command just below the object.
 */
using QFramework;
using UnityEngine;
namespace Torvibex
{
    public class RandomItemDrop : MonoBehaviour
    {
        private int mItemConfigID; // 物品ID
        private float mTargetProductionCount; // 目标每小时产出数量
        private float mCheckInterval; // 检查间隔时间
        private float mDropProbability; // 掉落概率
        private float mTimer = 0f; // 计时器

        private float mDate_TimeScale;

        public void Init(int itemConfigID, float targetProductionCount)
        {
            mItemConfigID = itemConfigID;
            mTargetProductionCount = targetProductionCount;
            // A random start between 0 and 5 staggers the checks of decorations created together.
            mTimer = Random.Range(0f, 5f);
            mCheckInterval = 36; // 检查间隔时间
            // With 3600 / 36 = 100 checks per hour, the chance per check is target / 100; for
            // example, 5 per hour gives 0.05. Targets above 100 give a chance above 1, so every
            // check drops.
            mDropProbability = mTargetProductionCount / (3600f / mCheckInterval); // 掉落概率
            // Read once here; the timer uses this scale for the component's whole life.
            mDate_TimeScale = Game.Interface.GetSystem<DateSystem>().TimeScale;
        }
        private void Update()
        {
            mTimer += Time.deltaTime * mDate_TimeScale;

            if (mTimer >= mCheckInterval)
            {
                mTimer = 0f;

                if (Random.Range(0f, 1f) < mDropProbability)
                {
                    DropItem();
                }
            }
        }

        public void DropItem()
        {
            Game.Interface.SendCommand(new Command_AddInventoryIntoScene()
            {
                ItemID = mItemConfigID,
                Count = 1,
                PositionX = (transform.position.x),
                PositionY =( transform.position.y - 0.5f)
            });
        }
    }
}
