/*
 * Runs the management loop each frame and, outside simulate mode, turns dropped items in the scene
 * into Moving work for pets. In simulate mode, ManageSystem is told to set up, update and clear
 * its simulated work and decorations. Otherwise this class makes sure the current map's container
 * exists. It registers one Moving work per stored item, plus one for each later positive change to
 * a fixed scene container. A TimeSwitchChangeEvent can pause the whole Update.
 */
using System.Collections.Generic;
using cfg.pet;
using QFramework;
using UnityEngine;

namespace Torvibex
{
    public class ManageMgr : ViewController,IController,ICanSendCommand,ICanGetSystem
    {
        /// <summary>
        /// true由ManageMgr管理,false由Creat等管理
        /// </summary>
        public bool IsSimulate;

        public static ManageMgr Instance { get; private set; }

        private ResLoader mResLoader;

        private ManageSystem mManageSystem;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Cleared by a TimeSwitchChangeEvent whose On is false. While it is false, Update does
        /// nothing at all.
        /// </summary>
        private bool mTimeSwitch = true;

        // Start is called before the first frame update
        void Start()
        {
            mResLoader = ResLoader.Allocate();

            mManageSystem = this.GetSystem<ManageSystem>();

            if (IsSimulate)
            {
                mManageSystem.InitSimulateWork();
            }

            if (IsSimulate)
            {
                mManageSystem.InitSimulateDecoration();
            }

            TypeEventSystem.Global.Register<TimeSwitchChangeEvent>((e =>
            {
                mTimeSwitch = e.On;
            })).UnRegisterWhenGameObjectDestroyed(gameObject);
            
            if (!IsSimulate)
            {
                TypeEventSystem.Global.Register<ContainerChangeEvent>((e) =>
                {
                    // This listener matches only the scene container with the _10000 suffix,
                    // whatever the current map is.
                    if (e.ContainerID == ConfigModel.ContainerDataID_Scene + "_10000" && e.Count > 0 && e.ItemData != null)
                    {
                        AddMoveingWork(e.ItemData);
                    }
                }).UnRegisterWhenGameObjectDestroyed(gameObject);

                var curMapID = this.SendQuery(new Query_CurrentSceneMapID());
                //创建容器
                var sceneContainerID = $"{ConfigModel.ContainerDataID_Scene}_{curMapID}";
                var system = this.GetSystem<InventorySystem>();
                system.GetContainer(sceneContainerID,out var data);

                if (data == null)
                {
                    system.CreateContainer(sceneContainerID,ContainerType.Wild,99999,out var d);
                }
                
                //获得容器中全部数据
                system.GetContainerInventory(sceneContainerID,out var list);
            
                for (int i = 0; i < list.Count; i++)
                {
                    AddMoveingWork(list[i]);
                }
            }
        }

        private void Update()
        {
            if (!mTimeSwitch)
            {
                return;
            }
            
            // Order each frame: simulated assignment, the shared ManageUpdate, then simulated
            // moving, sleeping and decoration.
            if (IsSimulate)
            {
                mManageSystem.SimulateAssignmentProcessUpdate();
            }
            
            mManageSystem.ManageUpdate();
            
            if (IsSimulate)
            {
                mManageSystem.SimulateMovingItemUpdate();
            }

            if (IsSimulate)
            {
                mManageSystem.SimulateSleepingUpdate();
            }
            
            if (IsSimulate)
            {
                mManageSystem.SimulateDecorationUpdate();
            }
        }

        private void OnDestroy()
        {
            if (IsSimulate)
            {
                mManageSystem.ClearSimulateWork();
            }

            if (IsSimulate)
            {
                mManageSystem.ClearSimulateDecoration();
            }
            
            mResLoader.Recycle2Cache();
            mResLoader = null;
            mManageSystem = null;
            Instance = null;
        }

        /// <summary>
        /// Registers a Moving work keyed by the entry's counterfoil, costing 1 AP and targeting the
        /// item's position. Its completion callback decides, when it runs, how much the assigned
        /// pet carries.
        /// </summary>
        private void AddMoveingWork(InventoryItemData itemData)
        {
            var id = itemData.ContainerID;

            var cf = itemData.Counterfoil;
            // The callback captures work, and work is passed by ref, so the callback sees whatever
            // object AddWork leaves in this variable.
            Work work = new Work();
            var manageSystem = this.GetSystem<ManageSystem>();
            var workID = itemData.Counterfoil;
            ManageSkillType skillType = ManageSkillType.Moving;
            int consumeAP = 1;
                         
            //完成任务逻辑
            bool fishHandle(float f)
            {
                // The entry is looked up again because its count may have changed since the work
                // was queued. A missing or empty entry ends the work.
                this.GetSystem<InventorySystem>().GetInventory(id, cf, out var t);
                            
                if (t == null || t.Count <= 0)
                {
                    return true;
                }
                                
                // Returning false leaves the work unfinished. This happens when no pet is
                // assigned, or while the first pet is already carrying items.
                if (work.Pets.Count <= 0)
                {
                    return false;
                }
                                
                var petID = work.Pets[0];
                                
                var petSystem = this.GetSystem<PetSystem>();
                                
                petSystem.GetPetData(petID, out var p);
                // The level from the skill tuple with Item1 == 9 is 1-based: level 1 reads element
                // 0 of the capacity table.
                var level = p.ManageSkills.Find(d=>d.Item1 == 9).Item2;

                var count = Game.Interface.GetModel<ConfigModel>().GetTable().TBManageSkill.DataMap[ManageSkillType.Moving].MovingLevelAndItemCount[level - 1];
                if (p.MovingItemIDs.Count > 0)
                {
                    return false;
                }
                                
                // Example: a stack of 25 with capacity 10 gives the pet 10 and leaves 15. A new
                // Moving work is then queued for the remainder under the same counterfoil.
                if (t.Count <= count)
                {
                    p.MovingItemIDs.Add(t.ItemID);
                    p.MovingItemCounts.Add(t.Count);
                    Game.Interface.GetSystem<InventorySystem>().ChangeItemCount(t,-t.Count);
                }
                else
                {
                    p.MovingItemIDs.Add(t.ItemID);
                    p.MovingItemCounts.Add(count);
                    Game.Interface.GetSystem<InventorySystem>().ChangeItemCount(t,-count);
                    AddMoveingWork(t);
                }
                                             
                return true;
            }
            
            
            var target = new List<Vector3>();

            target.Add(new Vector3(itemData.PositionX, itemData.PositionY));
            
            manageSystem.AddWork(workID, skillType, consumeAP, fishHandle, target, 1, ref work);
        }
        

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
