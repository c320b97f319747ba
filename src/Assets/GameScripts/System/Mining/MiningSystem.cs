/*
 * Maps building IDs to their MiningData. AddMiningData always builds a fresh record and replaces
 * any existing one for that ID. GetMiningData yields null when the ID is absent, and Init empties
 * the map.
 */
using System.Collections.Generic;
using QFramework;

namespace Torvibex
{
public class MiningSystem : AbstractSystem
{
    /// <summary>
    /// 建筑ID -> 采集数据（MiningSystemCollector 存档）
    /// </summary>
    public Dictionary<string, MiningData> mMiningDataDic = new Dictionary<string, MiningData>();

    protected override void OnInit()
    {
    }

    public void Init()
    {
        mMiningDataDic.Clear();
    }

    public void GetMiningData(string constructionID, out MiningData data)
    {
        mMiningDataDic.TryGetValue(constructionID, out data);
    }

    public void AddMiningData(string constructionID, int miningID, out MiningData data)
    {
        data = new MiningData() { Key = constructionID, Config = miningID };
        mMiningDataDic[constructionID] = data;
    }

    public void RemoveMiningData(string constructionID)
    {
        // Removing an unknown ID does nothing.
        mMiningDataDic.Remove(constructionID);
    }
}
}
