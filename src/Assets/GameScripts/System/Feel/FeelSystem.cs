/*
 * On each NewDayChangeEvent, which OnInit registers on the global event bus, the handler walks
 * every row of the NPC gift table. For each row it sends a set-flag command with DefaultValue
 * false. The key is the ConfigModel NPC-feel constant, an underscore and the row's Id, so row 3
 * gets "<constant>_3".
 */
using UnityEngine;
using QFramework;
using System;

namespace Torvibex
{
    public class FeelSystem : AbstractSystem
    {
        protected override void OnInit()
        {
            TypeEventSystem.Global.Register<NewDayChangeEvent>(NewDayChangeEventHandle);
        }

        /// <summary>
        /// 每日礼物
        /// </summary>
        /// <param name="e"></param>
        public void NewDayChangeEventHandle(NewDayChangeEvent e)
        {
            foreach (var item in this.GetModel<ConfigModel>().GetTable().TBNpcGift.DataList)
            {
                Game.Interface.SendCommand<bool>(new Command_SetGameStateFlag<bool>()
                {
                    Key = String.Format("{0}_{1}", ConfigModel.Flag_PlayerModel_NpcFeel, item.Id),
                    DefaultValue = false,
                });
            }
        }
    }
}
