/*
 * Builds a map from each character customization key in the menu table to the string saved for it
 * in game state.
 */
using QFramework;
using System.Collections.Generic;

namespace Torvibex
{
    public class Query_GetCharacterCustomData : AbstractQuery<Dictionary<string, string>>
    {
        protected override Dictionary<string, string> OnDo()
        {
            return GetCharacterCustomData();
        }

        /// <summary>
        /// 获取角色自定义参数
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> GetCharacterCustomData()
        {
            cfg.ui.TBCharacterCustomMenu menuTab = this.GetModel<ConfigModel>().GetTable().TBCharacterCustomMenu;
            this.GetSystem<GameStateSystem>();

            List<string> keys = new List<string>();
            // An Image entry adds its Path as one key. A Color entry holds a comma-separated list,
            // so "a,b" adds a and b as separate keys. Any other type adds nothing.
            foreach (var Menu in menuTab.DataMap)
                foreach (var Custom in Menu.Value.CharacterCustom)
                {
                    if (Custom.Type == cfg.ui.CharacterCustomType.Image)
                    {
                        keys.Add(Custom.Path);
                    }
                    // 色阶 
                    else if (Custom.Type == cfg.ui.CharacterCustomType.Color)
                    {
                        // 图片Key + 色调
                        string[] tone = Custom.Path.Split(',');
                        foreach (var key in tone)
                        {
                            keys.Add(key);
                        }
                    }
                }

            Dictionary<string, string> menuKeyValuePairs = new Dictionary<string, string>();
            foreach (var key in keys)
            {
                // 生成每种外观的路径
                string path = ConfigModel.Flag_PlayerModel_CustomParameter + "_" + key;
                // "角色自定义参数_路径名",值
                string value = this.SendQuery(new Query_GetGameStateFlag<string>()
                {
                    Key = path
                });
                // Dictionary.Add throws ArgumentException if two menu entries produce the same
                // key, so keys must be unique across the whole table.
                menuKeyValuePairs.Add(key, value);
            }

            return menuKeyValuePairs;
        }
    }
}
