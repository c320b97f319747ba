/*
 * Owns the list of the player's pets and the lookups over it, by instance ID or by location:
 * status, box tag, farm ID and slot. AddPetData creates a pet with random gender and qualities,
 * stores it, resets it to level 1 and records the first-time unlock of its species. An unlock is a
 * game-state flag keyed '<flag>_<id>' plus a counter, set through commands and read through
 * queries. A newly learned battle skill is counted the same way.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using QFramework;
using cfg.pet;

namespace Torvibex
{
public class PetSystem : AbstractSystem
{
    /// <summary>
    /// 玩家拥有的全部宠物（PetSystemCollector 存档）
    /// </summary>
    public List<PetData> PetData = new List<PetData>();

    protected override void OnInit()
    {
    }

    public void Init()
    {
        PetData.Clear();
    }

    /// <summary>
    /// 按配置添加一只1级宠物（随机性别与资质），首次获得时解锁图鉴
    /// </summary>
    public void AddPetData(int configID, out PetData data)
    {
        var info = this.GetModel<ConfigModel>().GetTable().TBPet.DataMap[configID];
        data = new PetData();
        data.ID = this.GetUtility<GuidUtility>().GetGuid(ConfigModel.GuidTitle_Pet);
        // Range with int bounds excludes the top value, so gender is 0 or 1 and each quality is 0
        // to 31.
        data.Gender = Random.Range(0, 2);
        data.HPQuality = Random.Range(0, 32);
        data.ATKQuality = Random.Range(0, 32);
        data.DEFQuality = Random.Range(0, 32);
        data.SATKQuality = Random.Range(0, 32);
        data.SDEFQuality = Random.Range(0, 32);
        data.SPEQuality = Random.Range(0, 32);
        // The pet is stored with an empty tag and slot 0 until something places it.
        data.Status = (int)LocationStatus.Stored;
        // Adding it to the list before ResetData lets LearnSkills find the pet through
        // AddSkillToPet and record skill unlocks for it.
        PetData.Add(data);
        data.ResetData(configID, 1);

        UnLockPet(info);
        // Sent on every gain, not only the first.
        TypeEventSystem.Global.Send(new GetPetEvent() { PetID = configID });
    }

    /// <summary>
    /// 控制台：添加指定等级的宠物，放入队伍空位，否则放入宠物盒
    /// </summary>
    public void AddPetFromHelp(int id, int level)
    {
        AddPetData(id, out var data);
        // The second reset rebuilds the level-1 pet at the requested level and draws its
        // management skills again.
        data.ResetData(id, level);
        for (int i = 0; i < ConfigModel.Pet_MaxTeamCount; i++)
        {
            // A team slot counts as free when no pet has WithPlayer status at that index with an
            // empty tag and farm ID.
            GetPetData(LocationStatus.WithPlayer, "", "", i, out var pet);
            if (pet == null)
            {
                data.SetLocationStatus(LocationStatus.WithPlayer, "", "", i);
                return;
            }
        }
        // If every team slot and box slot is taken, the pet keeps the Stored status, empty tag and
        // slot 0 from creation, and no location event is sent.
        GetAllTag(out var tags);
        foreach (var tag in tags)
        {
            for (int i = 0; i < ConfigModel.Pet_MaxBoxCount; i++)
            {
                GetPetData(LocationStatus.Stored, tag, "", i, out var pet);
                if (pet == null)
                {
                    data.SetLocationStatus(LocationStatus.Stored, tag, "", i);
                    return;
                }
            }
        }
    }

    public void RemovePetData(string petID)
    {
        PetData.RemoveAll(d => d.ID == petID);
    }

    public void GetPetData(string petID, out PetData data)
    {
        data = PetData.Find(d => d.ID == petID);
    }

    public void GetPetData(LocationStatus status, string tag, string farmConstructionID, int slotIndex, out PetData data)
    {
        // Returns the first match, or null; nothing here stops two pets from holding the same
        // location.
        data = PetData.Find(d => d.Status == (int)status && d.Tag == tag && d.FarmKeyID == farmConstructionID && d.SlotIndex == slotIndex);
    }

    public void GetAllPetData(LocationStatus status, string tag, string farmConstructionID, out List<PetData> datas)
    {
        datas = PetData.Where(d => d.Status == (int)status && d.Tag == tag && d.FarmKeyID == farmConstructionID)
            .OrderBy(d => d.SlotIndex).ToList();
    }

    public void GetAllPetData(LocationStatus status, out List<PetData> datas)
    {
        datas = PetData.Where(d => d.Status == (int)status).OrderBy(d => d.SlotIndex).ToList();
    }

    /// <summary>
    /// 宠物盒标签 box1..box5
    /// </summary>
    public void GetAllTag(out List<string> tags)
    {
        tags = new List<string>();
        // Starting at 1 yields Pet_MaxBoxTagCount − 1 tags.
        for (int i = 1; i < ConfigModel.Pet_MaxBoxTagCount; i++)
        {
            tags.Add($"box{i}");
        }
    }

    public int GetPetCount(int configID)
    {
        return PetData.Count(d => d.ConfigID == configID);
    }

    /// <summary>
    /// 玩家宠物学会战斗技能（已会则返回 false），首次学会时解锁技能图鉴
    /// </summary>
    public bool AddSkillToPet(string petID, int skillID)
    {
        GetPetData(petID, out var data);
        // Returns false for an unknown pet, a skill the pet already has, or an ID missing from the
        // battle-skill table. PetData.LearnSkills then adds the skill itself.
        if (data == null || data.BattleSkills.Contains(skillID)
            || !this.GetModel<ConfigModel>().GetTable().TBBattleSkill.DataMap.ContainsKey(skillID))
            return false;

        data.BattleSkills.Add(skillID);
        if (UnLock(ConfigModel.Flag_PlayerModel_SkillLock, ConfigModel.Flag_PlayerModel_SkillLock_Count, skillID))
            TypeEventSystem.Global.Send(new UnLockSkillEvent());
        return true;
    }

    private void UnLockPet(cfg.pet.Pet info)
    {
        if (!UnLock(ConfigModel.Flag_PlayerModel_PetLock, ConfigModel.Flag_PlayerModel_PetLock_Count, info.Id))
            return;
        // Sets one flag for each element flag contained in the species' Elements.
        foreach (Element element in System.Enum.GetValues(typeof(Element)))
        {
            if ((info.Elements & element) == element)
                this.SendCommand(new Command_SetGameStateFlag<bool>()
                {
                    Flag = ConfigModel.Flag_PlayerModel_PetLock_ElementType,
                    Key = $"{ConfigModel.Flag_PlayerModel_PetLock_ElementType}_{element}",
                    DefaultValue = true
                });
        }
        TypeEventSystem.Global.Send(new UnLockPetEvent());
    }

    // 设置解锁标记并计数，已解锁返回 false
    private bool UnLock(string flag, string countFlag, int id)
    {
        // A set '<flag>_<id>' flag means the item is already unlocked, so nothing changes and the
        // counter is not bumped.
        if (this.SendQuery(new Query_GetGameStateFlag<bool>() { Key = $"{flag}_{id}" }))
            return false;
        this.SendCommand(new Command_SetGameStateFlag<bool>() { Flag = flag, Key = $"{flag}_{id}", DefaultValue = true });
        this.SendCommand(new Command_IncrementStateFlag<int>() { Flag = countFlag, Key = countFlag, DefaultValue = 1 });
        return true;
    }
}
}
