/*
 * Holds one pet's saved state and derives its stats from the pet's config row, its quality values
 * and its level. Experience is a running total measured against cube thresholds. LevelUp raises
 * the level while the total passes the next cube. ResetData rebuilds the pet from config at a
 * given level, draws management skills and refills HP, stamina and mood. Both rely on LearnSkills,
 * and CopyForm overwrites every public field from another pet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QFramework;
using cfg.pet;

namespace Torvibex
{
/// <summary>
/// 玩家的宠物数据（存档）：属性公式与 BattlePetData / PetDataConfig 相同
/// </summary>
[Serializable]
public class PetData
{
	public string ID;
	public int ConfigID;
	public string NickName = "";
	public int Level = 1;
	public int Exp;
	public int Gender;
	public int HPQuality;
	public int ATKQuality;
	public int DEFQuality;
	public int SATKQuality;
	public int SDEFQuality;
	public int SPEQuality;
	public int CurrentHP;
	public int CurrentSTM;
	public float CurrentMood;
	// 异常状态（ConditionsType）及持续回合
	public int Condition;
	public int ConditionRoundCount;
	// 位置：Status 为 LocationStatus，Tag 为宠物盒标签，FarmKeyID 为所在农场/建筑，SlotIndex 为格子
	public int Status;
	public string Tag = "";
	public string FarmKeyID = "";
	public int SlotIndex;
	public List<int> BattleSkills = new List<int>();
	// (管理技能类型, 技能等级)
	public List<(int skillId, int level)> ManageSkills = new List<(int skillId, int level)>();
	public List<int> MovingItemIDs = new List<int>();
	public List<int> MovingItemCounts = new List<int>();
	// 搬运物品的来源位置
	public int MovingItemOriginPositionX;
	public int MovingItemOriginPositionY;
	public float WorkSpeedCorrection = 1;
	public float ProductCountCorrection;

	public cfg.pet.Pet GetInfoData()
	{
		return Game.Interface.GetModel<ConfigModel>().GetTable().TBPet.DataMap[ConfigID];
	}

	/// <summary>
	/// Example: base Hp 40, quality 8 and level 5 give 5 + 10 + 48·5/48 = 20.
	/// </summary>
	public int GetAttr_HP() => Mathf.RoundToInt(Level + 10 + (GetInfoData().Hp + HPQuality) * Level / 48f);
	public float GetAttr_ATK() => 5 + (GetInfoData().Atk + ATKQuality) * Level / 48f;
	public float GetAttr_DEF() => 5 + (GetInfoData().Def + DEFQuality) * Level / 48f;
	public float GetAttr_SATK() => 5 + (GetInfoData().Satk + SATKQuality) * Level / 48f;
	public float GetAttr_SDEF() => 5 + (GetInfoData().Sdef + SDEFQuality) * Level / 48f;
	public float GetAttr_SPE() => 5 + (GetInfoData().Spe + SPEQuality) * Level / 48f;
	/// <summary>
	/// Depends only on level: level 1 gives 18.69, rounded to 19, and level 10 gives 23.188,
	/// rounded to 23.
	/// </summary>
	public int GetAttr_STM() => Mathf.RoundToInt(0.00078f * Level * Level + 0.491f * Level + 18.2f);
	public float GetMoodMax() => GetInfoData().BaseMood;

	// 当前等级所需经验与下一级所需经验
	public int GetCurLevelThresholdExp() => (int)Mathf.Pow(Level, 3);
	public int GetNextLevelExp() => (int)Mathf.Pow(Level + 1, 3);

	public void LevelUp(int exp)
	{
		if (exp <= 0 || Level >= ConfigModel.Pet_MaxLevel)
			return;
		Exp += exp;
		// One call can pass several thresholds. HP and stamina rise by the gain in their maximum,
		// so damage already taken is kept.
		while (Exp >= GetNextLevelExp() && Level < ConfigModel.Pet_MaxLevel)
		{
			int oldHp = GetAttr_HP(), oldStm = GetAttr_STM();
			Level++;
			CurrentHP += GetAttr_HP() - oldHp;
			CurrentSTM += GetAttr_STM() - oldStm;
			LearnSkills();
		}
	}

	/// <summary>
	/// 按配置重置为指定等级的新宠物（技能、管理技能、满状态）
	/// </summary>
	public void ResetData(int configID, int level)
	{
		ConfigID = configID;
		Level = Mathf.Clamp(level, 1, ConfigModel.Pet_MaxLevel);
		// Starts the pet at the bottom of its level's experience range.
		Exp = GetCurLevelThresholdExp();
		BattleSkills.Clear();
		LearnSkills();
		var info = GetInfoData();
		var pool = new List<cfg.pet.ManageSkills>(info.ManageSkill);
		ManageSkills.Clear();
		while (pool.Count > 0 && ManageSkills.Count < info.ManageSkillCountMax)
		{
			// 按权重抽取管理技能
			int total = 0;
			pool.ForEach(d => total += d.Weight);
			// The roll is drawn below the summed weight, or below 1 when the sum is zero. The walk
			// stops at the last entry, so when all weights are zero the last remaining skill is
			// chosen.
			int roll = UnityEngine.Random.Range(0, Mathf.Max(total, 1));
			int index = 0;
			while (index < pool.Count - 1 && roll >= pool[index].Weight)
				roll -= pool[index++].Weight;
			// The skill level is random from 1 to ManageSkillLevelMax inclusive, with at least 1.
			// Removing the drawn entry means no type repeats.
			ManageSkills.Add(((int)pool[index].Type, UnityEngine.Random.Range(1, Mathf.Max(info.ManageSkillLevelMax, 1) + 1)));
			pool.RemoveAt(index);
		}
		Condition = 0;
		ConditionRoundCount = 0;
		CurrentHP = GetAttr_HP();
		CurrentSTM = GetAttr_STM();
		CurrentMood = GetMoodMax();
	}

	// 学会当前等级及以下的战斗技能
	private void LearnSkills()
	{
		var skills = Game.Interface.GetModel<ConfigModel>().GetTable().TBBattleSkill.DataList;
		foreach (var s in GetInfoData().BattleSkill)
		{
			// Takes the first battle-skill row whose NameOriginal equals the config entry's name;
			// AddSkillToPet runs only when the earlier conditions hold.
			var skill = skills.Find(d => d.NameOriginal == s.Name);
			// 玩家的宠物经 PetSystem 学习（记录解锁），其他宠物（敌方）直接学会
			if (s.Level <= Level && skill != null && !BattleSkills.Contains(skill.Id)
				&& !Game.Interface.GetSystem<PetSystem>().AddSkillToPet(ID, skill.Id))
				BattleSkills.Add(skill.Id);
		}
	}

	public void SetConditions(int conditions)
	{
		Condition = conditions;
	}

	public void SetLocationStatus(LocationStatus status, string tag, string farmKeyID, int slotIndex)
	{
		Status = (int)status;
		Tag = tag;
		FarmKeyID = farmKeyID;
		SlotIndex = slotIndex;
		TypeEventSystem.Global.Send(new PetLocationStatusChangeEvent() { PetID = ID });
	}

	/// <summary>
	/// 属性（主属性在前，同 BattlePetData.GetElement）
	/// </summary>
	public void GetElement(out List<Element> elements)
	{
		elements = new List<Element>();
		var element = GetInfoData().Elements;
		foreach (Element item in Enum.GetValues(typeof(Element)))
		{
			if ((element & item) == item)
				elements.Add(item);
		}
		if (elements.Count > 1)
		{
			// Moves the last flag found, in Enum.GetValues order, to the front, and the others
			// keep their order.
			elements.Insert(0, elements[elements.Count - 1]);
			elements.RemoveAt(elements.Count - 1);
		}
	}

	public void CopyForm(PetData data)
	{
		// The clone first gets its own list copies, so after the field copy this pet shares no
		// list with the source. ID is copied too.
		var copy = (PetData)data.MemberwiseClone();
		copy.BattleSkills = new List<int>(data.BattleSkills);
		copy.ManageSkills = new List<(int skillId, int level)>(data.ManageSkills);
		copy.MovingItemIDs = new List<int>(data.MovingItemIDs);
		copy.MovingItemCounts = new List<int>(data.MovingItemCounts);
		foreach (var field in typeof(PetData).GetFields())
			field.SetValue(this, field.GetValue(copy));
	}
}
}
