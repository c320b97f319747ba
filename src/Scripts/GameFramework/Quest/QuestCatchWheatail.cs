/*
 * Starts hidden and shows itself only if quest 10008 has data with status 2; this is checked once
 * at Start, with no later updates.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 节点显示/隐藏:野狼尾巴颜色
    /// </summary>
    public class QuestCatchWheatail : MonoBehaviour
    {

        void Start()
        {
            gameObject.Hide();
            var data = Game.Interface.SendQuery(new Query_QuestData() { QuestID = "10008" });
            if (data == null || data.Status != 2)
            {
                return;
            }
            gameObject.Show();
        }
    }
}
