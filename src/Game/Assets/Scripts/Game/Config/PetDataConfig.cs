/*
 * Editor-side ScriptableObject that lists test pet entries and refills their derived fields from
 * the JSON config tables. Unity calls OnValidate when the asset is edited in the inspector, and
 * OnValidate passes every entry and each of its battle skills to FieldWatcher.HandleChanges. The
 * Watch attributes pair each field with the update method named in them. For an entry,
 * ConfigIDUpdate copies base stats, then rebuilds the skill list and recomputes attributes;
 * LevelUpdate does only the last two. Every update builds a new cfg.Tables from the JSON files
 * under the relative path Assets/Art/Table, so each update reads from disk relative to the working
 * directory.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

namespace Torvibex
{
    [CreateAssetMenu(fileName = "PetDataConfig", menuName = "Config/PetData")]
    public class PetDataConfig : ScriptableObject
    {
        [SerializeField]
        public List<SerializableEntry> entries = new List<SerializableEntry>();
        /// <summary>
        /// Each entry's BattleSkills must be non-null here, because a foreach over a null list
        /// throws.
        /// </summary>
        private void OnValidate()
        {
            foreach (SerializableEntry entry in entries)
            {
                FieldWatcher.HandleChanges(entry);

                foreach (var carInfo in entry.BattleSkills)
                {
                    FieldWatcher.HandleChanges(carInfo);
                }
            }
        }
        [System.Serializable]
        public class BattleSkillTestInfo
        {
            [Watch(nameof(SkillUpdate))]
            public int Id;
            public string Name;
            public string Type;
            public string Element;
            /// <summary>
            /// Fills Name, Type and Element from the TBBattleSkill row for Id. An Id that is not in
            /// the table leaves all three as they were.
            /// </summary>
            void SkillUpdate()
            {
                string gameConfDir = "Assets/Art/Table";
                var configData = new cfg.Tables(file => SimpleJSON.JSON.Parse(File.ReadAllText($"{gameConfDir}/{file}.json")));
                if (!configData.TBBattleSkill.DataMap.ContainsKey(Id))
                    return;
                var info = configData.TBBattleSkill.DataMap[Id];
                Name = info.Name;
                Type = info.Type.ToString();
                Element = info.Element.ToString(); ;
            }
        }
        [System.Serializable]
        public class SerializableEntry
        {
            [Watch(nameof(ConfigIDUpdate))]
            public int ConfigID; //没有指定 == 0 ,宠物模板可以各个用一个（） 
            public string NickName;
            public cfg.enemy.BattleAIType BattleAIType;
            [Watch(nameof(LevelUpdate))]
            public int Level;
            public int Exp;
            public int Gender;
            [Watch(nameof(AttrUpdate))]
            public int ATKQuality;
            [Watch(nameof(AttrUpdate))]
            public int DEFQuality;
            [Watch(nameof(AttrUpdate))]
            public int SATKQuality;
            [Watch(nameof(AttrUpdate))]
            public int SDEFQuality;
            [Watch(nameof(AttrUpdate))]
            public int SPEQuality;
            [Watch(nameof(AttrUpdate))]
            public int HPQuality;
            [Watch(nameof(AttrUpdate))]
            public Vector2 ATK; //x== 种族值，y== 实际值
            [Watch(nameof(AttrUpdate))]
            public Vector2 DEF;
            [Watch(nameof(AttrUpdate))]
            public Vector2 SATK;
            [Watch(nameof(AttrUpdate))]
            public Vector2 SDEF;
            [Watch(nameof(AttrUpdate))]
            public Vector2 SPE;
            [Watch(nameof(AttrUpdate))]
            public Vector2 HP;
            /// <summary>
            /// AttrUpdate resets both of these, so any hand edit is overwritten whenever a watched
            /// stat, the level or ConfigID changes.
            /// </summary>
            public float CurrentHP;
            public float CurrentSTM;
            public List<BattleSkillTestInfo> BattleSkills;


            /// <summary>
            /// Runs only when ConfigID is in TBPet; otherwise every field keeps its value. Level is
            /// raised to at least 1 before SkillUpdate and AttrUpdate, which both read it, so 0 or
            /// a negative level becomes 1 while 7 stays 7. Only the x components are copied here,
            /// and AttrUpdate then derives y from them.
            /// </summary>
            void ConfigIDUpdate()
            {
                string gameConfDir = "Assets/Art/Table";
                var configData = new cfg.Tables(file => SimpleJSON.JSON.Parse(File.ReadAllText($"{gameConfDir}/{file}.json")));
                if (!configData.TBPet.DataMap.ContainsKey(ConfigID))
                    return;
                var configInfo = configData.TBPet.DataMap[ConfigID];
                NickName = "";

                Level = Level <= 1 ? 1 : Level;

                ATK.x = configInfo.Atk;
                DEF.x = configInfo.Def;
                SATK.x = configInfo.Satk;
                SDEF.x = configInfo.Sdef;
                SPE.x = configInfo.Spe;
                HP.x = configInfo.Hp;
                SkillUpdate();
                AttrUpdate();
            }
            /// <summary>
            /// Each stat is 5 + (base + quality) × Level / 48, computed in float because the
            /// Vector2 components are float. For example, ATK.x 50, ATKQuality 10 and Level 48 give
            /// 5 + 60 = 65. HP uses Level + 10 instead of 5 and is rounded, so HP.x 50, quality 10
            /// and Level 48 give 118. CurrentHP is refilled to that maximum, and stamina is a
            /// quadratic in Level: Level 10 gives round(23.188) = 23.
            /// </summary>
            void AttrUpdate()
            {
                ATK.y = 5 + (ATK.x + ATKQuality) * Level / 48;
                DEF.y = 5 + (DEF.x + DEFQuality) * Level / 48;
                SATK.y = 5 + (SATK.x + SATKQuality) * Level / 48;
                SDEF.y = 5 + (SDEF.x + SDEFQuality) * Level / 48;
                SPE.y = 5 + (SPE.x + SPEQuality) * Level / 48;
                HP.y = Mathf.Round(Level + 10 + (HP.x + HPQuality) * Level / 48);
                CurrentHP = HP.y;
                CurrentSTM = Mathf.Round(0.00078f * Level * Level + 0.491f * Level + 18.2f);
            }
            /// <summary>
            /// A level change can unlock skills, so the skill list is rebuilt before the stats are
            /// recomputed.
            /// </summary>
            void LevelUpdate()
            {
                SkillUpdate();
                AttrUpdate();
            }
            /// <summary>
            /// Replaces BattleSkills with a new list of every TBPet skill whose unlock level is at
            /// most Level, matched to TBBattleSkill by NameOriginal. Any skills added by hand are
            /// dropped. At Level 5, skills unlocking at 1 and 5 are kept and one unlocking at 6 is
            /// not.
            /// </summary>
            void SkillUpdate()
            {
                string gameConfDir = "Assets/Art/Table";
                var configData = new cfg.Tables(file => SimpleJSON.JSON.Parse(File.ReadAllText($"{gameConfDir}/{file}.json")));
                if (!configData.TBPet.DataMap.ContainsKey(ConfigID))
                    return;
                var configInfo = configData.TBPet.DataMap[ConfigID];
                BattleSkills = new List<BattleSkillTestInfo>();
                for (int i = 0; i < configInfo.BattleSkill.Count; i++)
                {
                    if (configInfo.BattleSkill[i].Level <= Level)
                    {
                        var tmpSkillInfo = configData.TBBattleSkill.DataList.Find((d) => d.NameOriginal == configInfo.BattleSkill[i].Name);
                        BattleSkills.Add(new BattleSkillTestInfo()
                        {
                            Id = tmpSkillInfo.Id,
                            Name = tmpSkillInfo.Name,
                            Type = tmpSkillInfo.Type.ToString(),
                            Element = tmpSkillInfo.Element.ToString(),
                        });
                    }
                }
            }
        }
    }
}
