/*
 * Tracks one pet's progress through the ordered phases of a farm config row. Each phase has a
 * workload target and a countdown. UpProgress adds work and DoCountdownTime subtracts time, and
 * either one reaching its limit calls NextPhase. After the last phase, the products are computed,
 * the state returns to phase 0 and a completion event is sent. Every phase change also sends a
 * status event for the pet.
 */
using System.Collections.Generic;
using UnityEngine;
using QFramework;

namespace Torvibex
{
public class FarmData
{
	public string PetID;
	public int FarmID;
	public int CurPhaseIndex;
	public float CurrentWorkLoad;
	public float TargetWorkLoad;
	public float CountdownTime;
	public float ProductCountCorrection;
	public bool HasForage;
	public float SpawnPositionX;
	public float SpawnPositionY;

	/// <summary>
	/// Work beyond the target is not carried over, because NextPhase sets the workload to 0.
	/// Example: target 10, current 8, add 5 gives 13, and the next phase starts at 0.
	/// </summary>
	public void UpProgress(float value)
	{
		CurrentWorkLoad += value;
		if (CurrentWorkLoad >= TargetWorkLoad)
		{
			NextPhase();
		}
	}

	// 重置工作进度
	public void Reset()
	{
		// Phase 0's target and wait time are reloaded from the config, and the production
		// correction goes back to 1.
		CurPhaseIndex = 0;
		CurrentWorkLoad = 0;
		ProductCountCorrection = 1;
		HasForage = false;
		TargetWorkLoad = this.GetInfoData().Phase[CurPhaseIndex].TargetWorkload;
		CountdownTime = this.GetInfoData().Phase[CurPhaseIndex].WaitTime;
	}

	private void NextPhase()
	{
		CurrentWorkLoad = 0;
		CurPhaseIndex++;
		var data = Game.Interface.GetModel<ConfigModel>().GetTable().TBFarm.DataMap[FarmID];
		// The phase count decides the branch. With 3 phases, moving from index 1 to 2 loads phase
		// 2's values; moving to index 3 takes the else branch.
		if (data.Phase.Count > CurPhaseIndex)
		{
			TargetWorkLoad = data.Phase[CurPhaseIndex].TargetWorkload;
			CountdownTime = data.Phase[CurPhaseIndex].WaitTime;
			HasForage = false;
		}
		else
		{
			GetProduct();
			// 进度归0重新开始
			Reset();
			// 全部流程完毕发送生产完成事件
			var evt = new FarmPhaseCompleteEvent()
			{
				FarmPetId = PetID,
				Items = GetProduct(),
				ItemPosition = new Vector3(SpawnPositionX, SpawnPositionY)
			};
			TypeEventSystem.Global.Send(evt);
		}
		// Sent after both branches, so every phase change, including the return to phase 0, raises
		// a status change for this pet ID.
		var evt2 = new FarmPetStatusChangeEvent();
		evt2.FarmPetId = PetID;
		TypeEventSystem.Global.Send(evt2);
		}

	// 获取需要的管理技能信息
	public cfg.pet.ManageSkill GetNeedManageSkillInfo()
	{
		var id = Game.Interface.GetModel<ConfigModel>().GetTable().TBFarm.DataMap[FarmID].Phase[CurPhaseIndex].NeedManageSkill;
		return Game.Interface.GetModel<ConfigModel>().GetTable().TBManageSkill.DataMap[id];
	}

	// 获取需要的工具信息
	public cfg.tool.ToolType GetNeedToolInfo()
	{
		return Game.Interface.GetModel<ConfigModel>().GetTable().TBFarm.DataMap[FarmID].Phase[CurPhaseIndex].NeedTool;
	}

	// 获取当前配置信息
	public cfg.farm.Farm GetInfoData()
	{
		return Game.Interface.GetModel<ConfigModel>().GetTable().TBFarm.DataMap[FarmID];
	}

	// 获取当前生产Item
	public List<(int,int)> GetProduct()
	{
		List<(int,int)> items = new List<(int,int)>();
		foreach (var e in GetInfoData().Targets)
		{
			// Each target count is scaled by (1 + correction) and rounded up. Example: count 3
			// with correction 0.5 gives ceil(4.5) = 5.
			items.Add((e.TargetId, Mathf.CeilToInt(e.Count * (1 + ProductCountCorrection))));
		}
		return items;
	}

	// 倒计时 
	public void DoCountdownTime(float value)
	{
		// A countdown at 0 or below does nothing, so a phase whose wait time is 0 advances only
		// through UpProgress.
		if (CountdownTime > 0)
		{
			CountdownTime -= value;
			if (CountdownTime <= 0)
			{
				NextPhase();
			}
		}
	}
	
}
}
