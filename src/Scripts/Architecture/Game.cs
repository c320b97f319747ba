/*
 * Registers every model, system and utility of the single Game architecture. Other code reaches
 * them through Game.Interface or through GetModel, GetSystem and GetUtility. After this Init
 * returns, the framework initializes the registered models before the systems, so a system can
 * read models during its own initialization.
 */
using QFramework;

namespace Torvibex
{
    public class Game : Architecture<Game>
    {
        /// <summary>
        /// 初始化架构
        /// </summary>
        protected override void Init()
        {
            // Model
            this.RegisterModel(new ConfigModel());
            this.RegisterModel(new PlayerModel());
            this.RegisterModel(new VersionModel());

            // System
            this.RegisterSystem(new DateSystem());
            this.RegisterSystem(new TilemapSystem());
            this.RegisterSystem(new SceneSystem());
            this.RegisterSystem(new ConstructionSystem());
            this.RegisterSystem(new InventorySystem());
            this.RegisterSystem(new CraftSystem());
            this.RegisterSystem(new CollectionSystem());
            this.RegisterSystem(new PetSystem());
            this.RegisterSystem(new FarmSystem());
            this.RegisterSystem(new ManageSystem());
            this.RegisterSystem(new BattleSystem());
            this.RegisterSystem(new MiningSystem());
            this.RegisterSystem(new HelpSystem());
            this.RegisterSystem(new QuestSystem());
            this.RegisterSystem(new ScoreSystem());
            this.RegisterSystem(new FeelSystem());
            this.RegisterSystem(new DecorationSystem());
            this.RegisterSystem(new BuffSystem());
            this.RegisterSystem(new GameStateSystem());
            this.RegisterSystem(new ShopSystem());

            this.RegisterSystem(new SaveSystem());

            // Utility
            this.RegisterUtility(new GuidUtility());
            this.RegisterUtility(new LocalizationUtility());
        }
    }
}
