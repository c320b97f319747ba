/*
 * Runs a placeable building through preview, construction and finished phases, using a state
 * machine keyed by BuildState. PreviewInit builds a preview-only machine for placement, in which
 * the footprint sprite turns green or red each frame from CheckBuild. BuildInit loads the
 * construction data by ID, rebuilds the machine with all three states, and starts it at the state
 * number stored in that data. While in Buiding, progress builds up in the shared construction data
 * from two sources: the player's Work calls and a callback registered with ManageSystem. Update
 * and LateUpdate forward to the machine, which moves to Finish once progress divided by workload
 * reaches 1.
 */
using System.Collections.Generic;
using cfg.pet;
using QF.GraphDesigner;
using QFramework;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Vector2 = UnityEngine.Vector2;
using Slider = UnityEngine.UI.Slider;
using Text = UnityEngine.UI.Text;
namespace Torvibex
{
	public class House : ViewController, ICanBuiding, ICanInteract
	{
		 // 状态机
		private FSM<BuildState> mFsm = new FSM<BuildState>();
		
		/// <summary>
		/// Flags for the interactions currently offered; each state's OnEnter or OnExit resets
		/// them, and GetInteractType reads them.
		/// </summary>
		private InteractionOptions mInteractionOptions;
		/// <summary>
		/// Non-null only while the work panel is open; every close path sets it back to null so it
		/// is never closed twice.
		/// </summary>
		private UIWorkProgressPanel mWorkProgressPanel;
		private string mIconName;
		private string mTitleText;
		/// <summary>
		/// Created and registered with ManageSystem when Buiding is entered; marked finished and
		/// dropped on exit.
		/// </summary>
		private Work mWork;
	
		

        [LabelText("配置表ID")]
        public int ConfigInfoID; // 配置信息

        [LabelText("编辑建造尺寸")]
        public Vector2 ConstructionSize; // 编辑建造物体的尺寸
        private ConstructionData mConstructionData; // 建造物信息
        /// <summary>
        /// Read from the TBConstruction table on entering Buiding and used as the denominator of
        /// every progress ratio; it stays 0 until then.
        /// </summary>
        private float mWorkload;
        /// <summary>
        /// Progress as seen on the previous Buiding update, used to tell whether anyone worked this
        /// frame.
        /// </summary>
        private float mLastBuildingProgress;
        public Transform InteractTrigger;
	    [FormerlySerializedAs("ObjID")] public SpriteRenderer OccupiedArea; // 占用面积
	    public Transform img_Facade; // 实际等级贴图
	    public RectTransform ProgressBar; // 建造时的进度条
	    public Slider WeightBarSlider; // 建造时的进度条
        public Text text_Percent; // 进度值
        public Transform Transfer;
        public Transform BuildEffect; // 建造时的特效
        public Transform NightEffect;
        
	    private void Start()
	    {
		    
	    }
        
		void Update()
		{
			// Null-conditional because OnDestroy clears the machine.
			mFsm?.Update();
		}

		private void OnDestroy()
		{
			mFsm = null;
		}

		private void LateUpdate()
		{
			mFsm?.LateUpdate();
		}

		public void Cancel(GameObject gameObject)
		{
		}
		public List<InteractTips> GetInteractType()
        {
        	// Existing tips are cleared first, so only the flags set now produce tips.
        	UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
        	var lis = new List<InteractTips>();
        	// Bit test, so Work is found even when combined with other flags.
        	if ((mInteractionOptions & InteractionOptions.Work) != 0)
        	{
        		lis.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Work, ConfigModel.InteractTipsIcon_Interact,
		  "[" + "Hold".Localized() + "] " + "Build".Localized()));
        	}
        	
        	// Forces the tips list to lay out in this same frame, so its size matches the new
        	// entries.
        	LayoutRebuilder.ForceRebuildLayoutImmediate(UIKit.GetPanel<UITipsPop>().InteractTipsList.GetComponent<RectTransform>());
        	return lis;
        }

        public string GetInteractAnimationName(InteractionOptions interactionOption)
        {
        	var str = "";
        	// Only Work maps to an animation name; every other option returns the empty string.
        	switch (interactionOption)
        	{
        		case InteractionOptions.Work:
        			str = "Work";
        			break;
        		case InteractionOptions.Interact:
        			break;
        		case InteractionOptions.Cancel:
        			break;
        		case InteractionOptions.Interact | InteractionOptions.Cancel:
        			break;
        		case InteractionOptions.Collect:
        			break;
        		case InteractionOptions.Details:
        			break;
        	}
        	return str;
        }

        public void SwitchInteractEffect(bool on, InteractTrigger trigger)
        {
        	// Acts only during Buiding; after that, the Buiding OnExit closes any open panel.
        	if (mFsm.CurrentStateId==BuildState.Buiding)
        	{
        		if (on)
        		{
        			mWorkProgressPanel = UIKit.OpenPanel<UIWorkProgressPanel>(new UIWorkProgressPanelData()
        			{
        			 AtlasName = ConfigModel.SpriteAtlas_Icon,
					 IconName = mIconName,
					 TitleKey = "Building"
        			  
        			});
        			// Seeds the panel with the pets already on the work; later changes arrive
        			// through PetTeamChange.
        			mWorkProgressPanel.UpdateWorker(mWork.Pets);
        		}
        		else
        		{
        			if (mWorkProgressPanel != null)
        			{
        				mWorkProgressPanel.ClosePanel();
        				mWorkProgressPanel = null;
        			}
        		}
        	}
        }
        public void Interact(GameObject gameObject)
		{
			
		}

		public void Work(GameObject gameObject)
		{
			// Only the player can contribute, and only while the building is under construction.
			if (mFsm.CurrentStateId==BuildState.Buiding&&gameObject.tag== "Player")
			{
				var player = gameObject.GetComponent<Player>();

				if (player.PlayerState.HandheldItem!=null)
				{
				 // Any handheld item is unloaded before working starts.
				 this.SendCommand<Command_UnLoadItem>();
				}
				if (player.PlayerState.PlayerStatusFsm.CurrentStateId!=PlayerStatus.Work)
				{
				 player.PlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Work);
				}
				
				// Stamina drops by cost per second times frame time, so holding for one second
				// costs one second's worth.
				this.SendCommand(new  Command_SetPlayerCurSTM()
				{ 
					Value = -player.PlayerState.GetExpendStaminaPerSecond() * Time.deltaTime
				});	//每帧扣体力
				
				// For example, a work speed of 2 at deltaTime 0.02 adds 0.04 progress in that
				// frame.
				mConstructionData.BuildingProgress += player.PlayerState.GetWorkSpeed() * Time.deltaTime;
				
			}
		}
		
		
		public void Collect(GameObject gameObject)
		{
		}

		public void Details(GameObject gameObject)
		{
		} 
		
        /// <summary>
        /// 配置坐标
        /// </summary>
        public void UpdatePosition()
        {
	        // Stores the cell coordinates, not world coordinates, in the construction data.
	        var xy = TilemapMgr.Instance.WorldToCell(transform.position);
	        this.GetSystem<ConstructionSystem>().UpdateConstructionPosition(mConstructionData.ID, xy.x, xy.y);
        }

        public void DestroySelf()
        {
        }


        public void UpBuildingProgress()
        {
	        // For example, progress 30 against a workload of 120 sets the slider to 0.25.
	        WeightBarSlider.value = mConstructionData.BuildingProgress / mWorkload;
	        if (mWorkProgressPanel!=null)
	        {
		        mWorkProgressPanel.ProgressUpdate(mConstructionData.BuildingProgress,mWorkload);
	        }
        }

        public void ShowOccupiedArea(bool on, Color color)
        {
	        OccupiedArea.enabled = (on);
	        OccupiedArea.color= color;
        }

        public bool CheckBuild()
        {
	        // The box is centred half a size from the transform and shrunk to 90%, so neighbours
	        // that only touch an edge do not count. Layer mask 1 checks only layer 0, which leaves
	        // out this object while it sits on layer 2. For size (2,3), the centre offset is
	        // (1,1.5) and the box is (1.8,2.7).
	        var block = Physics2D.OverlapBox(transform.position.ToVector2() + ConstructionSize * 0.5f,
			        ConstructionSize* 0.9f, 0, 1);
	        return block == null;
        }
        
        // 状态机预览状态初始化
        public GameObject PreviewInit()
        {
        	// Replaces any previous machine, so earlier states and callbacks are discarded.
        	mFsm = new FSM<BuildState>();
        	mFsm.State(BuildState.Preview)
        		.OnCondition(() => true)
        		.OnEnter(() =>
        		{
        			// Layer 2 keeps the preview out of its own CheckBuild overlap test.
        			gameObject.layer = 2;
        			InteractTrigger.Layer(2);
        			Transfer.Layer(2);
        			OccupiedArea.Show();
        			// Faces are made half transparent to mark them as a preview.
        			foreach (var render in img_Facade.GetComponentsInChildren<SpriteRenderer>())
        			{
        				var col = render.color;
        				col.a = 0.5f;
        				render.color = col;
        			}
        			mInteractionOptions = InteractionOptions.None;
        		})
        		.OnExit(() =>
        		{
        			OccupiedArea.Hide();
        		})
        		.OnUpdate(() =>{
		      OccupiedArea.color  = CheckBuild()?Color.green:Color.red;
	      });
        	mFsm.StartState(BuildState.Preview);
        	
        	return gameObject;
        }
        
        public void BuildInit(string constructionID)
        {
	        // Fills mConstructionData through the out parameter; every state below reads it.
	        this.GetSystem<ConstructionSystem>().GetConstructionData(constructionID, out mConstructionData);
	        
        	mInteractionOptions = InteractionOptions.None;
        	mFsm = new FSM<BuildState>();
        	// Any transition broadcasts an interaction update so prompts refresh.
        	mFsm.OnStateChanged((p, p1) =>
	        {
		        TypeEventSystem.Global.Send<UpdateInteractTypeEvent>();
	        });
        	// 预览状态
        	mFsm.State(BuildState.Preview)
        		.OnCondition(() => true)
        		.OnEnter(() =>
        		{
			        gameObject.Layer(2);
			        InteractTrigger.Layer(2);
			        Transfer.Layer(2);
			        OccupiedArea.Show();
			        mInteractionOptions = InteractionOptions.None;
        		})
        		.OnExit(() =>
        		{
			        // Leaving preview restores the placed layers: 0 for the object and Transfer, 8
			        // for the interact trigger.
			        gameObject.Layer(0);
			        InteractTrigger.Layer(8);
			        Transfer.Layer(0);
			        OccupiedArea.Hide();
		        })
        		.OnUpdate(() =>{
			        OccupiedArea.color =CheckBuild()?Color.green:Color.red;
        		});
	        // 建造状态
        	mFsm.State(BuildState.Buiding)
        		.OnCondition(() => true)
        		.OnEnter(() =>
		        {
			        // The stored number is cast back to BuildState when BuildInit starts the
			        // machine, so a reloaded building resumes from it.
			        mConstructionData.State = 1;
			        mInteractionOptions = InteractionOptions.Work;
			        TypeEventSystem.Global.Send<UpdateInteractTypeEvent>(new UpdateInteractTypeEvent(){canInteract = this});
			        mWorkload = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataMap[mConstructionData.ConfigID].Workload;
			        ProgressBar.Show();
       		
			        foreach (var render in img_Facade.GetComponentsInChildren<SpriteRenderer>())
			        {
				        var col = render.color;
				        col.a = 0.5f;
				        render.color = col;
			        }
			        mWork = new Work();
			        // The callback adds pet progress and returns false while in Buiding. It
			        // returns true once the machine has left that state, which is its only true
			        // result.
			        this.GetSystem<ManageSystem>().AddWork(mConstructionData.ID, ManageSkillType.Building, 1,f =>
			        {
				        if (mFsm.CurrentStateId == BuildState.Buiding)
				        {
					        mConstructionData.BuildingProgress += f;
					        return false;
				        }
				        return true;
			        },new List<Vector3>{gameObject.transform.position}, mConstructionData.GetInfoData().MaxWorkerCount,ref mWork);
			        mIconName = mConstructionData.GetInfoData().Icon;
			        // Keeps an open panel's worker list in step with team changes.
			        mWork.PetTeamChange += pets =>
			        {
				        if (mWorkProgressPanel!=null)
				        {
					        mWorkProgressPanel.UpdateWorker(pets);
				        }
			        };
		        })
		        .OnExit(() =>
		        {
			        mInteractionOptions = InteractionOptions.None;
			        TypeEventSystem.Global.Send<UpdateInteractTypeEvent>(new UpdateInteractTypeEvent(){canInteract = this});
			        ProgressBar.Hide();
			        BuildEffect.Hide();
			        if (mWorkProgressPanel!=null)
			        {
				        mWorkProgressPanel.ClosePanel();
				        mWorkProgressPanel = null;
			        }
			        foreach (var render in img_Facade.GetComponentsInChildren<SpriteRenderer>())
			        {
				        var col = render.color;
				        col.a = 1;
				        render.color = col;
			        }
			        // Marks the registered work finished so the pet work stops pointing at this
			        // building.
			        if (mWork!=null)
			        {
				        mWork.IsFinish = (true);
				        mWork = null;
			        }
		        })
		        .OnUpdate(() =>
		        {
			        // 如果发生改变,启用特效,否则关闭
			        if (mLastBuildingProgress!=mConstructionData.BuildingProgress)
			        {
				        // The effect shows only while progress changed since the last frame, from
				        // either the player or pets.
				        if (!BuildEffect.gameObject.activeSelf)
				        {
					        BuildEffect.Show();
				        }
			        }
			        else
			        {
				        BuildEffect.Hide();
			        }
			        mLastBuildingProgress = mConstructionData.BuildingProgress;
			        
			        // For example, a workload of 120 moves to Finish as soon as progress reaches
			        // 120 or more.
			        if (mConstructionData.BuildingProgress / mWorkload >= 1)
			        {
				        mFsm.ChangeState(BuildState.Finish);
			        }
		        })
		        .OnLateUpdate(() =>
		        {
			        // Runs in LateUpdate so the bar includes progress added earlier in the same
			        // frame.
			        UpBuildingProgress();
		        });
        	// 完成状态
        	mFsm.State(BuildState.Finish)
        		.OnCondition(() => true)
        		.OnEnter(() =>
		        {
			        // Stores 2 so a reload starts in Finish and does not rebuild.
			        mConstructionData.State = 2;
			        mInteractionOptions = InteractionOptions.None;
			        TypeEventSystem.Global.Send<UpdateInteractTypeEvent>(new UpdateInteractTypeEvent(){canInteract = this});
			        
			        // 如果玩家房屋等级不小于2,动态加载转移触发
			        if (this.SendQuery(new Query_GetGameStateFlag<int>(){Key = ConfigModel.Flag_PlayerModel_PlayerHouseLevel})>=2)
			        {
				        Transfer.Show();
				      // A house level of at least 2 gives the finished building an entry trigger
				      // under Transfer, leading to the room with the values set below.
				      var area  = ResLoader.Allocate().LoadSync<GameObject>("Env_Trigger_Encounter_Transfer_ConstructionIn").InstantiateWithParent(Transfer)
					      .Self(s =>
				       {
					       var trans = s.GetComponent<Env_Trigger_Encounter_Transfer_ConstructionIn>();
					       trans.SceneName = "Room";
					       trans.RoomName = "PlayerHouse";
					       trans.TransferPositionX = 0.5f;
					       trans.TransferPositionY = -2.25f;
					       trans.ConstructionID = mConstructionData.ID;
					       trans.AudioID = 10021;
				       });
			        }
        		})
		        .OnExit(() =>
		        {
			     
		        });
        	// Starting state comes from the saved data, so new and loaded buildings share this
        	// path.
        	mFsm.StartState((BuildState)mConstructionData.State);
        }

        public int GetConfigInfoID()
        {
        	return ConfigInfoID;
        }
        public FSM<BuildState> GetBuildFsm()
        {
        	return mFsm;
        }
        public IArchitecture GetArchitecture()
        {
        	// Gives GetSystem, GetModel, SendCommand and SendQuery their shared game architecture.
        	return Game.Interface;
        }
    }
    /// <summary>
    /// 编辑模式进入事件
    /// </summary>
    public class EditModeEnterEvent {};
    /// <summary>
    /// 编辑模式结束事件
    /// </summary>
    public class EditModeExitEvent {};
	
}
