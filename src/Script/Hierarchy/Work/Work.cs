/*
 * Models one job staffed by pets. Pets join and leave through a list, and UpdateProductivity sums
 * each pet's rate from the manage skill's speed, the pet's mood ratio and its skill level. Called
 * each frame, DoWork drains the pets' mood and passes Productivity*deltaTime to WorkAction until
 * WorkAction returns true. Each recompute drops pets that are missing or not ON_TRIP.
 */
namespace Torvibex
{
    using cfg.pet;
    using System.Collections.Generic;
    using UnityEngine;
    using QFramework;

    public class Work
    {
        public string KeyName;
        public ManageSkillType ManageSkill; // 工作所需管理技能
        public int NeedSkillLevel;
        public System.Func<float, bool> WorkAction; // 委托事件，工作一次的逻辑，逻辑完成时返回true
        public float Productivity; //总体效率，等于管理技能总和
        public bool IsFinish; // 工作是否完成
        public List<Vector3> WorkInPositions; //该工作生成宠物的指定位置集合
        public int MaxWorkerCount; // 最大助手数量
        public List<string> Pets; // 助手宠物
        public System.Action<List<string>> PetTeamChange; // 委托事件，有宠物加入时触发
        /// <summary>
        /// Mood lost per second by each pet, since DoWork scales it by Time.deltaTime.
        /// </summary>
        public float PetExpendMoodWorking;
        public float MoodThresholdOfPetBeLazy; // 心情低于这个值讲：我不高兴
        public float MoodThresholdOfPetGoSleep; // 心情低于这个值讲：我要睡觉啦

        

        /// <summary>
        /// Mood falls only while it is above zero, and one step can take it below zero.
        /// Productivity is not recomputed here, so falling mood does not slow the work until
        /// UpdateProductivity runs again.
        /// </summary>
        public void DoWork()
        {
            if (IsFinish)
                return;
            
            for (int i = Pets.Count - 1; i >= 0; i--)
            {
                PetData petData;
                Architecture<Game>.Interface.GetSystem<PetSystem>().GetPetData(Pets[i] , out petData);
                if (petData.CurrentMood > 0)
                {
                    petData.CurrentMood -= PetExpendMoodWorking * Time.deltaTime;
                }
            }
            
            // A null WorkAction gives null, so the work never finishes.
            bool? isFinish = WorkAction?.Invoke(Productivity  * Time.deltaTime);
            if (isFinish == true)
            {
                IsFinish = true;
            }
        }

        public bool PetJoin(string petID)
        {
            // The check uses >, so with MaxWorkerCount 3 a fourth pet is still accepted and a
            // fifth is refused.
            if (Pets.Count > MaxWorkerCount)
            {
                return false;
            }
            
            Pets.Add(petID);
            // The recompute can drop the new pet straight away if it is not ON_TRIP, even though
            // true is still returned and the event is sent.
            UpdateProductivity();
            PetTeamChange?.Invoke(Pets);
            TypeEventSystem.Global.Send(new PetJoinWorkEvent
            {
                PetID = petID,
                Type = ManageSkill
            });
            return true;
        }

        public void PetLeave(string petID)
        {
            int index = Pets.FindIndex(d => d == petID);
            if (index == -1)
            {
                return;
            }
            
            Pets.RemoveAt(index);
            UpdateProductivity();
            PetTeamChange?.Invoke(Pets);
        }

        public void UpdateProductivity()
        {
            // The loop runs backwards so that RemoveAt does not skip the next entry.
            for (int i = Pets.Count - 1; i >= 0; i--)
            {
                PetData currentPetData;
                Architecture<Game>.Interface.GetSystem<PetSystem>().GetPetData(Pets[i] , out currentPetData);
                if (currentPetData == null || currentPetData.Status != (int)PetState.ON_TRIP)
                {
                    Pets.RemoveAt(i);
                }
            }

            float tempProductivity = 0f;
            foreach (var id in Pets)
            {
                cfg.pet.ManageSkill tempManageSkill = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBManageSkill.DataMap[ManageSkill];
                PetData petData;
                Architecture<Game>.Interface.GetSystem<PetSystem>().GetPetData(id , out petData);
                if (petData == null)
                {
                    continue;
                }
                int index = petData.ManageSkills.FindIndex(d => d.skillId == (int)tempManageSkill.ManageSkillType);
                if (index == -1)
                {
                    continue;
                }
                
                // For example, WorkSpeed 2, mood 30 of 100 (0.3), a level-2 table entry of 0.5 and
                // a correction of 1 give 2*0.3*1.5*1 = 0.9. The mood factor never drops below 0.1,
                // and the level indexes the table at level-1.
                float currentProductivity = tempManageSkill.WorkSpeed *
                                            Mathf.Max(petData.CurrentMood / petData.GetMoodMax(), 0.1f) *
                                            (1 + tempManageSkill.SkillLevelAndEfficiencyUp[petData.ManageSkills[index].level - 1])*petData.WorkSpeedCorrection;
                tempProductivity += currentProductivity;
            }

            Productivity = tempProductivity;
        }
    }
}
