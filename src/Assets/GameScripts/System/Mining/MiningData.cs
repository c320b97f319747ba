/*
 * Keeps one mining building's work progress and the items it has produced but not yet handed over.
 * UpProgress adds work against the configured Workload. Each completed round resets progress, adds
 * every target item and may add one weighted extra. TakeAllItem later drains the counts and key
 * values in one go.
 */
using System;
using System.Collections.Generic;
using QFramework;

namespace Torvibex
{
/// <summary>
/// 采集点数据（每个采集建筑一份）：工作进度与已产出的物品
/// </summary>
[Serializable]
public class MiningData
{
	public string Key;     // 建筑ID
	public int Config;     // cfg.mining.Mining 的ID
	public float Progress;
	public Dictionary<int, int> ItemCounts = new Dictionary<int, int>();
	public Dictionary<int, string> ItemKeyValues = new Dictionary<int, string>();

	public float Workload => GetInfoData().Workload;

	public cfg.mining.Mining GetInfoData()
	{
		return Game.Interface.GetModel<ConfigModel>().GetTable().TBMining.DataMap[Config];
	}

	/// <summary>
	/// 增加进度，满一轮时按权重产出物品并返回 true
	/// </summary>
	public bool UpProgress(float value)
	{
		Progress += value;
		if (Progress < Workload)
			return false;
		// Resetting to zero drops any overflow: with Workload 10, progress 9 plus 3 ends the round
		// at 0, not 2.
		Progress = 0;
		// 每轮产出全部目标物品，并按概率额外产出一个（按权重抽取，权重全为0时等概率）
		var info = GetInfoData();
		info.ItemTargetList.ForEach(AddItem);
		var extras = info.ExtraItemTargetList;
		if (extras.Count > 0 && UnityEngine.Random.value < info.ExtraProbability)
		{
			int total = 0;
			extras.ForEach(d => total += d.Weight);
			int index = 0;
			if (total <= 0)
				index = UnityEngine.Random.Range(0, extras.Count);
			else
				for (int roll = UnityEngine.Random.Range(0, total); roll >= extras[index].Weight; index++)
					roll -= extras[index].Weight;
			AddItem(extras[index]);
		}
		return true;
	}

	private void AddItem(cfg.item.ItemExchange item)
	{
		ItemCounts[item.Id] = (ItemCounts.TryGetValue(item.Id, out var count) ? count : 0) + item.Num;
		// Only the latest KeyValues for each item ID is kept.
		ItemKeyValues[item.Id] = item.KeyValues;
		TypeEventSystem.Global.Send(new CreateMiningItemEvent() { ItemID = item.Id, Count = item.Num });
	}

	public int GetAllItemCount()
	{
		int count = 0;
		foreach (var pair in ItemCounts)
			count += pair.Value;
		return count;
	}

	/// <summary>
	/// 取出全部产出 (物品ID, 数量, KeyValues)
	/// </summary>
	public List<(int, int, string)> TakeAllItem()
	{
		var items = new List<(int, int, string)>();
		foreach (var pair in ItemCounts)
			items.Add((pair.Key, pair.Value, ItemKeyValues.TryGetValue(pair.Key, out var keyValues) ? keyValues : null));
		ItemCounts.Clear();
		ItemKeyValues.Clear();
		return items;
	}
}
}
