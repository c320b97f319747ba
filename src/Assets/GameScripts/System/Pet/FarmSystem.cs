/*
 * Manages the FarmData entries kept in PlayerModel.FarmDatas, keyed by pet ID string. Adding
 * builds an entry from phase 0 of a farm config row, ignores a duplicate pet ID and announces the
 * config pet. Lookup returns null for unknown IDs. Counting matches entries by the config row's
 * PetId. Cleanup removes entries whose pet is known to PetSystem but not on scene, and sends a
 * removal event for each one.
 */
using System.Collections.Generic;
using UnityEngine;
using QFramework;

namespace Torvibex
{
public class FarmSystem : AbstractSystem
{
    protected override void OnInit()
    {
    }

    /// <summary>
    /// 获取生产信息
    /// </summary>
    public void GetFarmData(string petID, out FarmData data)
    {
        // The out value stays null when the pet ID has no entry.
        data = null;
        if (!this.GetModel<PlayerModel>().FarmDatas.ContainsKey(petID))
            return;
        data = this.GetModel<PlayerModel>().FarmDatas[petID];
    }

    /// <summary>
    /// 获取需要指定ID宠物的数量
    /// </summary>
    /// <param name="petID"></param>
    /// <returns></returns>
    public int GetFarmPetCount(int petID)
    {
        int count = 0;
        foreach (var pair in this.GetModel<PlayerModel>().FarmDatas)
        {
            var data = pair.Value;
            // Matches by the farm config row's PetId, not by the instance key. Example: two
            // entries whose farm rows both name pet 7 give a count of 2 for 7.
            if (data.GetInfoData().PetId == petID)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// 添加生产信息
    /// </summary>
    public void AddFarmData(int configID, string petID, float productCountCorrection, Vector3 SpawnPositon, out FarmData data)
    {
        data = null;

        // An existing entry for this pet ID is left untouched, no event is sent and data stays
        // null, so callers can check for null to detect the duplicate.
        if (this.GetModel<PlayerModel>().FarmDatas.ContainsKey(petID))
            return;
        var info = this.GetModel<ConfigModel>().GetTable().TBFarm.DataMap[configID];
        data = new FarmData();
        data.PetID = petID;
        data.FarmID = configID;
        data.CurPhaseIndex = 0;
        data.CurrentWorkLoad = 0;
        // Phase 0 values are copied as in FarmData.Reset, but the production correction comes from
        // the caller instead of being set to 1.
        data.TargetWorkLoad = info.Phase[0].TargetWorkload;
        data.ProductCountCorrection = productCountCorrection;
        data.SpawnPositionX = SpawnPositon.x;
        data.SpawnPositionY = SpawnPositon.y;
        data.CountdownTime = info.Phase[0].WaitTime;
        this.GetModel<PlayerModel>().FarmDatas.Add(petID, data);

        // The event carries the config pet ID from the farm row, not the instance pet ID used as
        // the key.
        var eventArgs = new AddFarmPetEvent();
        eventArgs.PetConfigID = data.GetInfoData().PetId;
        TypeEventSystem.Global.Send(eventArgs);
    }

    /// <summary>
    /// 移除生产信息
    /// </summary>
    /// <param name="petID"></param>
    public void RemoveFarmData(string petID)
    {
        if (!this.GetModel<PlayerModel>().FarmDatas.ContainsKey(petID))
            return;
        this.GetModel<PlayerModel>().FarmDatas.Remove(petID);
    }

    /// <summary>
    /// 清理无效FarmData
    /// </summary>
    public void CleanUpInvalidFarmData()
    {
        // IDs are collected first and removed afterwards, because removing from a Dictionary while
        // enumerating it throws InvalidOperationException.
        List<string> removePetIDs = new List<string>();
        foreach (var pair in this.GetModel<PlayerModel>().FarmDatas)
        {
            // Entries whose pet PetSystem cannot find (info is null) are kept; only known pets
            // whose status is not OnScene are removed.
            this.GetSystem<PetSystem>().GetPetData(pair.Key, out var info);
            // 移除非站场中的宠物生产数据
            if (info != null && info.Status != (int)PetStatus.OnScene)
            {
                removePetIDs.Add(pair.Key);
            }
        }

        for (int i = 0; i < removePetIDs.Count; i++)
        {
            // Each removal sends its own PetRemovedFromTheSceneEvent with the instance pet ID.
            RemoveFarmData(removePetIDs[i]);
            var eventArgs = new PetRemovedFromTheSceneEvent();
            eventArgs.PetID = removePetIDs[i];
            TypeEventSystem.Global.Send(eventArgs);
        }
    }
}
}
