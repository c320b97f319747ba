/*
 * Sets up and tears down a battle scene. EnterScene creates the shared context, presentation and
 * condition services, then opens the battle panel. BattleInit fills both teams and picks the enemy
 * AI. Only after that is the flow controller built from those parts and its coroutine started.
 * ExitScene drops every reference and resets the context.
 */
using System.Collections.Generic;
using System.Linq;
using QFramework;
using UnityEngine;

namespace Torvibex
{
    public class BattleSceneMgr : ViewController,ISceneMgr,IController
    {
        public static BattleSceneMgr Instance { get; private set; }

        public BattleDataContext DataContext { get; private set; }
        public BattleFlowController FlowController{ get; private set; }
        public ConditionService ConditionService { get; private set; }
        public IEnemyBehavior EnemyBehavior { get; private set; }
        public IBattlePresentation PresentationHandler { get; private set; }

        public void EnterScene()
        {
            Instance = this;
            
            DataContext = new BattleDataContext();
            PresentationHandler = new BattlePresentationHandler();
            ConditionService = new ConditionService();
            
            UIKit.OpenPanel<UIBattlePanel>();
            
            // BattleInit must come before the flow controller is built, because it sets the
            // EnemyBehavior that the constructor receives.
            BattleInit();
            
            FlowController = new BattleFlowController(DataContext,ConditionService,PresentationHandler,EnemyBehavior);
            
            StartCoroutine(FlowController.StartBattle());
        }

        public void UpdateScene()
        {
            
        }

        public void ExitScene()
        {
            FlowController = null;
            PresentationHandler = null;
            // Null-conditional, so ExitScene still works when EnterScene never ran.
            DataContext?.Reset();
            DataContext = null;
            ConditionService = null;
            EnemyBehavior = null;

            Instance = null;
        }
        
        private void BattleInit()
        {
            DataContext.Reset();

            // The player pet level, main adversary ID and encounter config ID come from a query
            // and game-state flags. The encounter ID must exist in TBEnemyEncounter, or the
            // dictionary lookup throws.
            var level = this.SendQuery(new Query_BasePlayerPetLevel());

            var adversaryID = this.SendQuery(new Query_GetGameStateFlag<int>(){Key = ConfigModel.Flag_PlayerModel_MainAdversaryPetID});
            
            var encounterID = this.SendQuery(new Query_GetGameStateFlag<int>() { Key = ConfigModel.Flag_Temp_EnemyEncounterConfigID });

            var data = this.GetModel<ConfigModel>().GetTable().TBEnemyEncounter.DataMap[encounterID];
            
            DataContext.EnemyTeamName = data.EnemyTeamName;
            
            var list = EnemyDataFactory.CreateEnemyTeam(data,level,adversaryID);
            
            var enemyBattlePetList = new List<BattlePetData>();

            foreach (var t in list)
            {
                var battlePetData = new BattlePetData();
                battlePetData.ResetData(t);
                enemyBattlePetList.Add(battlePetData);
            }
            DataContext.SetEnemyTeam(enemyBattlePetList);
            
            //设置行为
            switch (data.BattleAIType)
            {
                case cfg.enemy.BattleAIType.Default:
                    EnemyBehavior = new DefaultEnemyBehavior();
                    break;
                case cfg.enemy.BattleAIType.Rodentitan:
                    EnemyBehavior = new RodentitanEnemyBehavior();
                    break;
            }
            
            //玩家数据
            var system = this.GetSystem<PetSystem>();

            // Pets with the player are sorted by SlotIndex, so team order follows slot order. Each
            // one is built into a fresh PetData through CopyForm before it is wrapped.
            system.GetAllPetData(LocationStatus.WithPlayer, "", "", out var allList);

            var withPlayerList = new List<PetData>();
            
            foreach (var t in allList.OrderBy(d=>d.SlotIndex))
            {
                var p = new PetData();
                
                p.CopyForm(t);
                
                withPlayerList.Add(p);
            }

            var battlePetList = new List<BattlePetData>();
            
            foreach (var t in withPlayerList)
            {
                var battlePetData = new BattlePetData();
                battlePetData.ResetData(t);
                battlePetList.Add(battlePetData);
            }
            
            DataContext.SetPlayerTeam(battlePetList);
        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
