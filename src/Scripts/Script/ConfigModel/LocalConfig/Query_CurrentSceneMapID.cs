/*
 * Maps the last saved scene, plus the last saved room for rooms, to an Id in the Map table.
 */
using System.Collections.Generic;
using QFramework;

namespace Torvibex
{
    public class Query_CurrentSceneMapID : AbstractQuery<int>
    {
        protected override int OnDo()
        {
            string LastSceneName = this.SendQuery(new Query_GetGameStateFlag<string>()
            {
                Key = ConfigModel.Flag_PlayerModel_LastSceneName
            });

            string LastRoomName = this.SendQuery(new Query_GetGameStateFlag<string>()
            {
                Key = ConfigModel.Flag_PlayerModel_LastRoomName
            });

            List<cfg.map.Map> data = Game.Interface.GetModel<ConfigModel>().GetTable().TbMap.DataList;
            // The "Room" scene must match both RoomName and SceneName. Any other scene takes the
            // first row whose SceneName matches.
            cfg.map.Map mapData = LastSceneName == "Room" ? data.Find(x => x.RoomName == LastRoomName && x.SceneName == LastSceneName) : data.Find(x => x.SceneName == LastSceneName);

            if (mapData != null)
            {
                return mapData.Id;
            }

            // When no row matches, 10000 is returned instead of an error.
            return 10000;
        }
    }
}
