/*
 * Event classes for pet changes. The pet code here sends GetPetEvent with a config ID and
 * PetLocationStatusChangeEvent with a pet instance ID. The two unlock events carry no data.
 */
namespace Torvibex
{
    // 获得宠物（PetID 为宠物配置ID）
    public class GetPetEvent
    {
        public int PetID;
    }

    // 宠物位置状态（队伍/宠物盒/工作/养殖/指针）改变
    public class PetLocationStatusChangeEvent
    {
        public string PetID;
    }

    // 首次获得某种宠物（图鉴解锁）
    public class UnLockPetEvent
    {
    }

    // 首次学会某个战斗技能（技能图鉴解锁）
    public class UnLockSkillEvent
    {
    }

    // 可同时工作的宠物数量上限改变（床被拆除等）
    public class MaxWorkingCountChangeEvent
    {
    }
}
