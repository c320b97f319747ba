/*
 * Holds the battle copy of one pet. ResetData fills it from a PetData and its config row. The
 * stats are computed properties built from config base values, per-pet quality, level and flat
 * temporary bonuses, so they change at once when Level or the Temp fields change. During battle
 * the controller and ConditionService change HP, stamina, condition, ability levels, level and
 * skills through these members. CanBattle is the single test used to decide whether the pet can
 * still act or be targeted.
 */
using cfg.pet;
using QFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 战斗中的宝可梦 填入宝可梦信息的地方
    /// </summary>
    [Serializable]
    public class BattlePetData
    {
        #region 基础数据  

        /// <summary>
        /// Matched against PetData.ID when results are synced back after the battle.
        /// </summary>
        public string ID;
        public int ConfigID;
        public string NickName;
        public int Level;
        public int Gender;
        public int Exp;
        public int ATKQuality;
        public int DEFQuality;
        public int SATKQuality;
        public int SDEFQuality;
        public int SPEQuality;
        public int HPQuality;

        /// <summary>
        /// Flat bonuses added to the matching stat; ChangeTempAttrValue changes them, and ResetData
        /// does not reset them.
        /// </summary>
        public float TempATK;
        public float TempDEF;
        public float TempSATK;
        public float TempSDEF;
        public float TempSPE;
        /// <summary>
        /// Filled from the config row in ResetData.
        /// </summary>
        public float BaseATK;
        public float BaseDEF;
        public float BaseSATK;
        public float BaseSDEF;
        public float BaseSPE;
        public float BaseHP;

        // 宝可梦状态值  
        public  BindableProperty<int> Condition = new BindableProperty<int>(0);

        // 宝可梦状态持续回合数
        public BindableProperty<int> ConditionRoundCount = new BindableProperty<int>(0);

        /// <summary>
        /// Current values, kept separate from the computed maximums HP and STM.
        /// </summary>
        public int CurrentHP;
        public int CurrentSTM;

        /// <summary>
        /// 是否成功捕获
        /// </summary>
        public bool IsCapture;

        /// <summary>
        /// 当前守护状态(0:无守护 1 : 守护开始 2 : 守护完成)--控制宝可梦的闪光动画
        /// </summary>
        public int DefenseState;

        /// <summary>
        /// 技能ID列表
        /// </summary>
        public List<int> BattleSkills;

        /// <summary>
        /// 战斗能力等级
        /// </summary>
        public Dictionary<BattleAbilityType, int> AbilityLevels;

        /// <summary>
        /// 战斗中能力临时等级
        /// </summary>
        public Dictionary<BattleAbilityType, int> TempAbilityLevels;

        /// <summary>
        /// 状态首轮参战需要进行锁定---  解决双方宝可梦从一场训练开始，然后首次参与战斗时直接影响第一次战斗的问题
        /// 避免第一轮进行类似外人缓慢去除异常状态但是双方宝可梦进行对战时又换宝可梦又回复异常状态的影响！
        /// </summary>
        public bool FirstRoundConditionLock = false;
        #endregion

        #region 二级属性字段  

        // 每一级提升的经验值 
        public int NextLevelExp => (int)Mathf.Pow((Level + 1), 3);
        /// <summary>
        /// Exp follows a cubic curve: level 10 starts at 1000 exp, and the next level is at 11³ =
        /// 1331.
        /// </summary>
        public int CurLevelThresholdExp => (int)Mathf.Pow((Level), 3);

        // 计算体力 攻击力 防御力 特攻 特防 速度
        public float ATK => Mathf.Clamp(TempATK + 5 + (this.BaseATK + this.ATKQuality) * this.Level / 48f, 1, float.MaxValue);
        /// <summary>
        /// Same formula as ATK: Temp + 5 + (Base + Quality) × Level / 48, never below 1. With base
        /// 100, quality 20 and level 48 this gives 125.
        /// </summary>
        public float DEF => Mathf.Clamp(TempDEF + 5 + (this.BaseDEF + this.DEFQuality) * this.Level / 48f, 1, float.MaxValue);
        public float SATK => Mathf.Clamp(TempSATK + 5 + (this.BaseSATK + this.SATKQuality) * this.Level / 48f, 1, float.MaxValue);
        public float SDEF => Mathf.Clamp(TempSDEF + 5 + (this.BaseSDEF + this.SDEFQuality) * this.Level / 48f, 1, float.MaxValue);
        public float SPE => Mathf.Clamp(TempSPE + 5 + (this.BaseSPE + this.SPEQuality) * this.Level / 48f, 1, float.MaxValue);
        /// <summary>
        /// Maximum HP is Level + 10 + (Base + Quality) × Level / 48, rounded: level 48 with base
        /// 100 and quality 20 gives 178.
        /// </summary>
        public int HP => Mathf.RoundToInt(this.Level + 10 + (this.BaseHP + this.HPQuality) * this.Level / 48f);
        /// <summary>
        /// Maximum stamina depends only on level: level 10 gives 0.078 + 4.91 + 18.2 = 23.188,
        /// which rounds to 23.
        /// </summary>
        public int STM => Mathf.RoundToInt(0.00078f * Level * Level + 0.491f * Level + 18.2f);
        #endregion

        #region 公共方法  

        /// <summary>
        /// 获取宝可梦信息数据（配置表中的方法，在战斗实体类中可以直接访问）
        /// </summary>
        /// <returns></returns>
        public cfg.pet.Pet GetInfoData()
        {
            // Looks up the config row by ConfigID each time it is called.
            return Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBPet.DataMap[ConfigID];
        }

        // 升级（有经验就升级 处理学习技能等操作）
        public void LevelUp(int exp)
        {
            // Zero or negative exp is rejected with a warning and leaves the pet unchanged.
            if (exp <= 0)
            {
                // 使用Unity日志
                Debug.LogWarning("经验值必须为正数");
                return;
            }

            // A pet already at the maximum level does not gain exp at all.
            if (this.Level >= ConfigModel.Pet_MaxLevel)
            {
                Debug.Log("已达到最大等级");
                return;
            }

            this.Exp += exp;

            // Exp must be strictly greater than the next threshold: at level 10, 1331 exp stays at
            // 10 and 1332 reaches 11. One call can pass several levels.
            while (this.Exp > NextLevelExp && this.Level < ConfigModel.Pet_MaxLevel)
            {
                // Current HP and stamina grow by the rise in their maximums, so damage already
                // taken carries over to the new level.
                int oldHp = this.HP;
                int oldStm = this.STM;

                this.Level += 1;

                int newHp = this.HP;
                int newStm = this.STM;

                // 加上增量（新值 - 旧值）
                this.CurrentHP += (newHp - oldHp);
                this.CurrentSTM += (newStm - oldStm);

                // 升级后尝试学习技能
                this.LearnSkill();
            }
        }

        // 学习技能    
        public void LearnSkill()
        {
            // Looks for a skill in the config that is learned at exactly the current level; only
            // the first match counts.
            cfg.pet.Pet info = GetInfoData();

            // 查找当前等级可学习的技能
            int index = info.BattleSkill.FindIndex(d => d.Level == this.Level);

            // 战斗技能最多4个
            if (index != -1 && this.BattleSkills.Count < 4)
            {
                // The skill ID is found by matching the config skill name against NameOriginal.
                BattleSkill data = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBBattleSkill.DataList.Find(d => d.NameOriginal == info.BattleSkill[index].Name);
                // A new skill is added only while the pet knows fewer than 4.
                this.BattleSkills.Add(data.Id);
            }
        }

        /// <summary>
        /// 重置全部信息，用于战斗中PetData与BattlePetData的交互
        /// </summary>
        public void ResetData(PetData petData)
        {
            // Copies the identity, level, exp and qualities, and takes the base stats from the
            // PetData's config row.
            this.ID = petData.ID;
            this.ConfigID = petData.ConfigID;

            this.NickName = petData.NickName;
            this.Level = petData.Level;
            this.Exp = petData.Exp;

            this.Gender = petData.Gender;

            this.ATKQuality = petData.ATKQuality;
            this.DEFQuality = petData.DEFQuality;
            this.SATKQuality = petData.SATKQuality;
            this.SDEFQuality = petData.SDEFQuality;
            this.SPEQuality = petData.SPEQuality;
            this.HPQuality = petData.HPQuality;

            this.BaseATK = petData.GetInfoData().Atk;
            this.BaseDEF = petData.GetInfoData().Def;
            this.BaseSATK = petData.GetInfoData().Satk;
            this.BaseSDEF = petData.GetInfoData().Sdef;
            this.BaseSPE = petData.GetInfoData().Spe;
            this.BaseHP = petData.GetInfoData().Hp;

            this.CurrentHP = petData.CurrentHP;
            this.CurrentSTM = petData.CurrentSTM;

            // This assigns the list reference, so skills learned in battle through LearnSkill also
            // appear in the PetData's list.
            this.BattleSkills = petData.BattleSkills;

            // Both ability dictionaries get one key per enhancement config row, each starting at
            // 0. A repeated AbilityType would make Dictionary.Add throw.
            List<AbilityEnhancement> abilityEnhance =  Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBAbilityEnhancement.DataList;

            // 初始化战斗能力等级
            this.AbilityLevels = new Dictionary<BattleAbilityType, int>();
            for (int i = 0; i < abilityEnhance.Count; i++)
            {
                this.AbilityLevels.Add(abilityEnhance[i].AbilityType, 0);
            } 

            this.TempAbilityLevels = new Dictionary<BattleAbilityType, int>();
            for (int i = 0; i < abilityEnhance.Count; i++)
            {
                this.TempAbilityLevels.Add(abilityEnhance[i].AbilityType, 0);
            }
        }

        /// <summary>
        /// 设置宝可梦的状态
        /// </summary>
        /// <param name="conditions">
        /// 状态码 
        /// 0:None
        /// 1:Posioned
        /// 2:Fatigued
        /// 3:Frozen
        /// 4:Burnt
        /// 5:Paralyzed
        /// 6:Asleep
        /// 7:Dizzy
        /// 8:Flinch
        /// </param>
        public void SetConditions(int conditions)
        {
            // Only sets the condition code; ConditionRoundCount is left unchanged.
            this.Condition.Value = conditions;
        }

        /// <summary>
        /// 修改临时属性值
        /// </summary>
        /// <param name="tempName"></param>
        /// <param name="value"></param>
        public void ChangeTempAttrValue(string tempName, float value)
        {
            // Unknown names match no case and are ignored.
            switch (tempName)
            {
                case "ATK":
                    TempATK += value;
                    break;
                case "DEF":
                    TempDEF += value;
                    break;
                case "SATK":
                    TempSATK += value;
                    break;
                case "SDEF":
                    TempSDEF += value;
                    break;
                case "SPE":
                    TempSPE += value;
                    break;
            }
        }

        /// <summary>
        /// 能力等级的临时提升与降低  changelevel 
        /// </summary>
        /// <param name="type"></param>
        /// <param name="value"></param>
        public void ChangeTempAbilityLevels(BattleAbilityType type, float value)
        {
            // Rounded but not clamped, unlike IncrementAbilityLevels; the type must already be a
            // key.
            this.TempAbilityLevels[type] += Mathf.RoundToInt(value);
        }

        /// <summary>
        /// 能力等级的临时重置
        /// </summary>
        public void ResetTempAbilityLevels()
        {
            // The keys are copied first so the values can be written while looping.
            List<BattleAbilityType> keys = new List<BattleAbilityType>(this.TempAbilityLevels.Keys);

            foreach (BattleAbilityType key in keys)
            {
                this.TempAbilityLevels[key] = 0;
            }
        }

        /// <summary>
        /// 提升能力等级
        /// </summary>
        /// <param name="type"></param>
        /// <param name="value">提升等级值(正值累加，负值减少)</param>
        public void IncrementAbilityLevels(BattleAbilityType type, float value)
        {
            // The config row for the type gives the allowed level range.
            AbilityEnhancement data = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBAbilityEnhancement.DataMap[type];

            // Adds the rounded change and clamps it to the configured range: level 5 plus 3 with a
            // maximum of 6 gives 6.
            this.AbilityLevels[type] = Mathf.Clamp(this.AbilityLevels[type] + Mathf.RoundToInt(value), data.MinLevel, data.MaxLevel);
        }

        public void SetAbilityLevels(BattleAbilityType type, float value)
        {
            AbilityEnhancement data = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBAbilityEnhancement.DataMap[type];

            // Sets an absolute level, also rounded and clamped.
            this.AbilityLevels[type] = Mathf.Clamp(Mathf.RoundToInt(value), data.MinLevel, data.MaxLevel);
        }

        /// <summary>
        /// 重置战斗属性增强的数据
        /// </summary>
        public void ResetAbilityLevels()
        {
            List<BattleAbilityType> keys = new List<BattleAbilityType>(this.AbilityLevels.Keys);

            foreach (BattleAbilityType key in keys)
            {
                this.AbilityLevels[key] = 0;
            }
        }

        /// <summary>
        /// 获取属性
        /// </summary>
        /// <param name="elements"></param>
        public void GetElement(out List<Element> elements)
        {
            // Reads the element flags from the config row and splits them into single flags.
            elements = new List<Element>();

            // 卡比兽----地 幽灵 恶     
            Element _element = this.GetInfoData().Elements;

            // 先找到最高的权重属性类型
            Element _elementMax = Element.Dark;

            // Enum.GetValues returns values in ascending order, so the last match is the set flag
            // with the highest value.
            foreach (Element item in Enum.GetValues(typeof(Element)))
            {
                if ((_element & item) == item)
                {
                    _elementMax = item;
                }
            }

            // 去掉权重符号    
            _element = _element & ~_elementMax;
            // 添加加入    
            elements.Add(_elementMax);

            // After that flag is removed, every remaining set flag is added in ascending order, so
            // the list can hold more than two entries.
            Element _element2 = Element.Dark;
            // 查找第二种属性类型 
            foreach (Element item in Enum.GetValues(typeof(Element)))
            {
                if ((_element & item) == item)
                {
                    _element2 = item;
                    elements.Add(_element2);
                }
            }
        }

        /// <summary>
        /// 是否能战斗
        /// </summary>
        /// <returns></returns>
        public bool CanBattle()
        {
            // A pet at 0 HP or below, or one that has been captured, can no longer battle.
            if (CurrentHP <= 0)
            {
                return false;
            }

            // 已经捕获就不能战斗     
            if (IsCapture) { return false; }

            return true;
        }
        #endregion
    }
}
