/*
 * Loads game configuration records for score title levels, rewards, quests and pet ability
 * enhancements from SimpleJSON nodes into objects with readonly fields, plus keyed tables for
 * scores, score title levels, rewards and quests. Each record constructor reads its fields one by
 * one, checking each node's JSON kind and throwing SerializationException on the first mismatch.
 * Nested arrays are built element by element through the element type's static Deserialize method.
 * Each table walks the children of a root node, requires every child to be a JSON object, and
 * stores the records both in list order and in a dictionary keyed by Id. After construction, a
 * table's ResolveRef passes a Tables instance down through each record to its nested bean lists.
 */
#pragma warning disable 1591
using Luban;
using System;
using System.Collections.Generic;
using SimpleJSON;


namespace cfg
{
}
namespace cfg.pet
{
}
namespace cfg.score
{
/// <summary>
/// 分数评级
/// </summary>
public sealed class ScoreTitleLevel : Luban.BeanBase
{
    /// <summary>
    /// Type id constant returned by GetTypeId; each record class in this file declares its own
    /// distinct value, so the id tells the classes apart through a BeanBase reference.
    /// </summary>
    public const int __ID__ = 1786264770;

    /// <summary>
    /// Fields are checked and assigned strictly in order, and the first failed check throws, so no
    /// half-filled record escapes. For example, {"id":3,"title":5,...} passes the id check and then
    /// throws at title, because 5 is a number and not a string.
    /// </summary>
    public ScoreTitleLevel(SimpleJSON.JSONNode _buf) 
    {
        if (!_buf["id"].IsNumber) { throw new SerializationException(); } Id = (int)_buf["id"];
        if (!_buf["title"].IsString) { throw new SerializationException(); } Title = (string)_buf["title"];
        if (!_buf["score_value"].IsNumber) { throw new SerializationException(); } ScoreValue = (int)_buf["score_value"];
        if (!_buf["school_year"].IsNumber) { throw new SerializationException(); } SchoolYear = (int)_buf["school_year"];
        if (!_buf["icon"].IsString) { throw new SerializationException(); } Icon = (string)_buf["icon"];
    }

    

    /// <summary>
    /// Id is the key TbScoreTitleLevel uses in its dictionary, so it must be unique across that
    /// table's source array.
    /// </summary>
    public readonly int Id;
    /// <summary>
    /// 标题
    /// </summary>
    public readonly string Title;
    /// <summary>
    /// 阈值
    /// </summary>
    public readonly int ScoreValue;
    /// <summary>
    /// SchoolYear only has to be a JSON number; no range is checked, so zero or negative values are
    /// kept as they are.
    /// </summary>
    public readonly int SchoolYear;
    /// <summary>
    /// Icon only has to be a JSON string, so an empty string is accepted.
    /// </summary>
    public readonly string Icon;

   /// <summary>
   /// Static entry point that the table classes call for each element; it only forwards to the
   /// constructor, which does all the validation.
   /// </summary>
   public static ScoreTitleLevel DeserializeScoreTitleLevel(SimpleJSON.JSONNode _buf)
   {
       return new ScoreTitleLevel(_buf);
   }

    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Has no nested beans to visit, so it is empty, but it exists so TbScoreTitleLevel.ResolveRef
    /// can call it on every row in the same way.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Each field is followed by a comma, including the last. Id 1, Title "A", ScoreValue 100,
    /// SchoolYear 2 and Icon "i" give "{ id:1,title:A,scoreValue:100,schoolYear:2,icon:i,}".
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "title:" + Title + ","
        + "scoreValue:" + ScoreValue + ","
        + "schoolYear:" + SchoolYear + ","
        + "icon:" + Icon + ","
        + "}";
    }
}
}

namespace cfg.score
{

/// <summary>
/// Table of Score records kept twice: in source order in a list and by each record's Id in a
/// dictionary. Both collections hold the same instances.
/// </summary>
public class TbScore
{
    private readonly Dictionary<int, Score> _dataMap;
    private readonly List<Score> _dataList;
    
    public TbScore(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new Dictionary<int, Score>();
        _dataList = new List<Score>();
        
        // Iterates the children of the root node. Each child must have the Object tag, or the
        // constructor throws before reading it.
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(_ele.Tag != SimpleJSON.JSONNodeType.Object) { throw new SerializationException(); }
            Score _v;
            _v = Score.DeserializeScore(_ele);
            _dataList.Add(_v);
            // The record is added to the list before the dictionary. If two rows share an Id,
            // Dictionary.Add throws ArgumentException and the whole table fails to construct.
            _dataMap.Add(_v.Id, _v);
        }
    }

    /// <summary>
    /// Returns the live collections rather than copies, so a caller that changes them changes what
    /// Get and GetOrDefault see.
    /// </summary>
    public Dictionary<int, Score> DataMap => _dataMap;
    public List<Score> DataList => _dataList;

    /// <summary>
    /// Returns null when the key is absent; Get and the indexer below throw KeyNotFoundException
    /// instead.
    /// </summary>
    public Score GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;

    public Score Get(int key) => _dataMap[key];
    public Score this[int key] => _dataMap[key];

    /// <summary>
    /// Visits records in list order, which is the order they appeared in the source array.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

/// <summary>
/// Same list-plus-dictionary layout as TbScore, here for ScoreTitleLevel rows keyed by Id.
/// </summary>
public class TbScoreTitleLevel
{
    private readonly Dictionary<int, ScoreTitleLevel> _dataMap;
    private readonly List<ScoreTitleLevel> _dataList;
    
    public TbScoreTitleLevel(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new Dictionary<int, ScoreTitleLevel>();
        _dataList = new List<ScoreTitleLevel>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(_ele.Tag != SimpleJSON.JSONNodeType.Object) { throw new SerializationException(); }
            ScoreTitleLevel _v;
            _v = ScoreTitleLevel.DeserializeScoreTitleLevel(_ele);
            _dataList.Add(_v);
            // A duplicate Id throws ArgumentException here and stops loading of the table.
            _dataMap.Add(_v.Id, _v);
        }
    }

    public Dictionary<int, ScoreTitleLevel> DataMap => _dataMap;
    public List<ScoreTitleLevel> DataList => _dataList;

    /// <summary>
    /// Null for a missing key; use this when absence is an expected case rather than a data error.
    /// </summary>
    public ScoreTitleLevel GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;

    public ScoreTitleLevel Get(int key) => _dataMap[key];
    public ScoreTitleLevel this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
namespace cfg.quest
{
}
namespace cfg.reward
{

/// <summary>
/// 奖励表
/// </summary>
public sealed class Reward : Luban.BeanBase
{
    /// <summary>
    /// Type id returned by GetTypeId for Reward.
    /// </summary>
    public const int __ID__ = -1290539282;

    /// <summary>
    /// Scalars must match their JSON kind. Each list field must be a JSON array: ItemExchange and
    /// TeamData elements must be objects, int list elements numbers, and string list elements
    /// strings. An empty array yields an empty list, never null, so ResolveRef and ToString can
    /// iterate without checks.
    /// </summary>
    public Reward(SimpleJSON.JSONNode _buf) 
    {
        if (!_buf["id"].IsNumber) { throw new SerializationException(); } Id = (int)_buf["id"];
        if (!_buf["repeat"].IsBoolean) { throw new SerializationException(); } Repeat = (bool)_buf["repeat"];
        { if(!_buf["reward_list"].IsArray) { throw new SerializationException(); } RewardList = new List<cfg.item.ItemExchange>(_buf["reward_list"].Count); foreach(SimpleJSON.JSONNode __e0 in _buf["reward_list"].Children) { cfg.item.ItemExchange __v0;  if(!__e0.IsObject) { throw new SerializationException(); }  __v0 = cfg.item.ItemExchange.DeserializeItemExchange(__e0);  RewardList.Add(__v0); }   }
        { if(!_buf["random_reward_list"].IsArray) { throw new SerializationException(); } RandomRewardList = new List<cfg.item.ItemExchange>(_buf["random_reward_list"].Count); foreach(SimpleJSON.JSONNode __e1 in _buf["random_reward_list"].Children) { cfg.item.ItemExchange __v1;  if(!__e1.IsObject) { throw new SerializationException(); }  __v1 = cfg.item.ItemExchange.DeserializeItemExchange(__e1);  RandomRewardList.Add(__v1); }   }
        { if(!_buf["reward_pet_list"].IsArray) { throw new SerializationException(); } RewardPetList = new List<cfg.pet.TeamData>(_buf["reward_pet_list"].Count); foreach(SimpleJSON.JSONNode __e2 in _buf["reward_pet_list"].Children) { cfg.pet.TeamData __v2;  if(!__e2.IsObject) { throw new SerializationException(); }  __v2 = cfg.pet.TeamData.DeserializeTeamData(__e2);  RewardPetList.Add(__v2); }   }
        // Read after the three bean lists, so a bad element in any of them throws before the coin
        // value is reached.
        if (!_buf["reward_coin"].IsNumber) { throw new SerializationException(); } RewardCoin = (int)_buf["reward_coin"];
        { if(!_buf["un_lock_construction"].IsArray) { throw new SerializationException(); } UnLockConstruction = new List<int>(_buf["un_lock_construction"].Count); foreach(SimpleJSON.JSONNode __e3 in _buf["un_lock_construction"].Children) { int __v3;  if(!__e3.IsNumber) { throw new SerializationException(); }  __v3 = (int)__e3;  UnLockConstruction.Add(__v3); }   }
        { if(!_buf["un_lock_craft"].IsArray) { throw new SerializationException(); } UnLockCraft = new List<int>(_buf["un_lock_craft"].Count); foreach(SimpleJSON.JSONNode __e4 in _buf["un_lock_craft"].Children) { int __v4;  if(!__e4.IsNumber) { throw new SerializationException(); }  __v4 = (int)__e4;  UnLockCraft.Add(__v4); }   }
        { if(!_buf["npc_feel"].IsArray) { throw new SerializationException(); } NpcFeel = new List<string>(_buf["npc_feel"].Count); foreach(SimpleJSON.JSONNode __e5 in _buf["npc_feel"].Children) { string __v5;  if(!__e5.IsString) { throw new SerializationException(); }  __v5 = __e5;  NpcFeel.Add(__v5); }   }
        { if(!_buf["score_target_complete"].IsArray) { throw new SerializationException(); } ScoreTargetComplete = new List<string>(_buf["score_target_complete"].Count); foreach(SimpleJSON.JSONNode __e6 in _buf["score_target_complete"].Children) { string __v6;  if(!__e6.IsString) { throw new SerializationException(); }  __v6 = __e6;  ScoreTargetComplete.Add(__v6); }   }
        // The last field read; a mismatch here discards everything already parsed for this row.
        if (!_buf["point_race_score"].IsNumber) { throw new SerializationException(); } PointRaceScore = (int)_buf["point_race_score"];
    }

    

    /// <summary>
    /// id
    /// </summary>
    public readonly int Id;
    /// <summary>
    /// 是否重复获取
    /// </summary>
    public readonly bool Repeat;
    /// <summary>
    /// 奖励来源列表
    /// </summary>
    public readonly List<cfg.item.ItemExchange> RewardList;
    /// <summary>
    /// 随机奖励列表
    /// </summary>
    public readonly List<cfg.item.ItemExchange> RandomRewardList;
    /// <summary>
    /// 奖励宠物
    /// </summary>
    public readonly List<cfg.pet.TeamData> RewardPetList;
    /// <summary>
    /// 金币奖励
    /// </summary>
    public readonly int RewardCoin;
    /// <summary>
    /// 解锁的家园建造物品
    /// </summary>
    public readonly List<int> UnLockConstruction;
    /// <summary>
    /// 解锁的合成配方
    /// </summary>
    public readonly List<int> UnLockCraft;
    /// <summary>
    /// npc feel
    /// </summary>
    public readonly List<string> NpcFeel;
    /// <summary>
    /// String list that is never null after construction; an empty array gives an empty list.
    /// </summary>
    public readonly List<string> ScoreTargetComplete;
    /// <summary>
    /// Only needs to be a JSON number; no range is checked.
    /// </summary>
    public readonly int PointRaceScore;

   /// <summary>
   /// Static entry point that TbReward calls for each row; it only forwards to the constructor.
   /// </summary>
   public static Reward DeserializeReward(SimpleJSON.JSONNode _buf)
   {
       return new Reward(_buf);
   }

    /// <summary>
    /// Returns the Reward type id declared above.
    /// </summary>
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Forwards only to the three bean lists; the int and string lists hold plain values with
    /// nothing to resolve. The null-conditional call skips null elements.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var _e in RewardList) { _e?.ResolveRef(tables); }
        foreach(var _e in RandomRewardList) { _e?.ResolveRef(tables); }
        foreach(var _e in RewardPetList) { _e?.ResolveRef(tables); }
    }

    /// <summary>
    /// Lists are rendered through Luban.StringUtil.CollectionToString, and scalars are concatenated
    /// directly, with a trailing comma after the last field.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "repeat:" + Repeat + ","
        + "rewardList:" + Luban.StringUtil.CollectionToString(RewardList) + ","
        + "randomRewardList:" + Luban.StringUtil.CollectionToString(RandomRewardList) + ","
        + "rewardPetList:" + Luban.StringUtil.CollectionToString(RewardPetList) + ","
        + "rewardCoin:" + RewardCoin + ","
        + "unLockConstruction:" + Luban.StringUtil.CollectionToString(UnLockConstruction) + ","
        + "unLockCraft:" + Luban.StringUtil.CollectionToString(UnLockCraft) + ","
        + "npcFeel:" + Luban.StringUtil.CollectionToString(NpcFeel) + ","
        + "scoreTargetComplete:" + Luban.StringUtil.CollectionToString(ScoreTargetComplete) + ","
        + "pointRaceScore:" + PointRaceScore + ","
        + "}";
    }
}
}

namespace cfg.reward
{

/// <summary>
/// Table of Reward rows in source order and keyed by Id; it has the same loading rules as the other
/// tables here.
/// </summary>
public class TbReward
{
    private readonly Dictionary<int, Reward> _dataMap;
    private readonly List<Reward> _dataList;
    
    public TbReward(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new Dictionary<int, Reward>();
        _dataList = new List<Reward>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(_ele.Tag != SimpleJSON.JSONNodeType.Object) { throw new SerializationException(); }
            Reward _v;
            _v = Reward.DeserializeReward(_ele);
            _dataList.Add(_v);
            // A repeated Id throws ArgumentException and the table is not built.
            _dataMap.Add(_v.Id, _v);
        }
    }

    public Dictionary<int, Reward> DataMap => _dataMap;
    public List<Reward> DataList => _dataList;

    /// <summary>
    /// Null for an unknown key, while Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public Reward GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;

    public Reward Get(int key) => _dataMap[key];
    public Reward this[int key] => _dataMap[key];

    /// <summary>
    /// Each Reward forwards further into its item and pet lists.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
namespace cfg.item
{
}
namespace cfg.pet
{
}
namespace cfg.score
{
}
namespace cfg.quest
{

/// <summary>
/// 任务目标
/// </summary>
public sealed class Objective : Luban.BeanBase
{
    /// <summary>
    /// Type id returned by GetTypeId for Objective.
    /// </summary>
    public const int __ID__ = -298708211;

    /// <summary>
    /// Objective has no Id, so it is only reached through a Quest's Objectives list.
    /// </summary>
    public Objective(SimpleJSON.JSONNode _buf) 
    {
        // The number is cast straight to ObjectiveType with no check that it names a defined
        // member. An undefined value is stored as is, and ToString then prints it as a number.
        if (!_buf["type"].IsNumber) { throw new SerializationException(); } Type = (ObjectiveType)_buf["type"].AsInt;
        if (!_buf["desc"].IsString) { throw new SerializationException(); } Desc = (string)_buf["desc"];
        // Must be a JSON string even though it is named as an id: "target_id": 101 throws, while
        // "101" passes.
        if (!_buf["target_id"].IsString) { throw new SerializationException(); } TargetId = (string)_buf["target_id"];
        // Any JSON number passes; no check that it is positive.
        if (!_buf["required_amount"].IsNumber) { throw new SerializationException(); } RequiredAmount = (int)_buf["required_amount"];
    }

    

    /// <summary>
    /// 目标类型
    /// </summary>
    public readonly ObjectiveType Type;
    /// <summary>
    /// 任务描述
    /// </summary>
    public readonly string Desc;
    /// <summary>
    /// 目标选项 如掉落等
    /// </summary>
    public readonly string TargetId;
    /// <summary>
    /// 完成次数
    /// </summary>
    public readonly int RequiredAmount;

   public static Objective DeserializeObjective(SimpleJSON.JSONNode _buf)
   {
       return new Objective(_buf);
   }

    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Empty: an Objective has no nested beans, so Quest.ResolveRef reaching it changes nothing.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// An enum field prints its member name, or its number when the value is undefined.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "type:" + Type + ","
        + "desc:" + Desc + ","
        + "targetId:" + TargetId + ","
        + "requiredAmount:" + RequiredAmount + ","
        + "}";
    }
}
}
namespace cfg.quest
{

/// <summary>
/// Record with a type and a required string; it is read only as an element of Quest.Prerequisites.
/// </summary>
public sealed class Prerequisite : Luban.BeanBase
{
    public const int __ID__ = 1914226786;

    public Prerequisite(SimpleJSON.JSONNode _buf) 
    {
        // Same unchecked enum cast as in Objective: any JSON number becomes a PrerequisiteType
        // value.
        if (!_buf["prerequisite_type"].IsNumber) { throw new SerializationException(); } PrerequisiteType = (PrerequisiteType)_buf["prerequisite_type"].AsInt;
        if (!_buf["required_str"].IsString) { throw new SerializationException(); } RequiredStr = (string)_buf["required_str"];
    }

    

    /// <summary>
    /// Holds whatever number the source gave, cast to the enum.
    /// </summary>
    public readonly PrerequisiteType PrerequisiteType;
    /// <summary>
    /// 一定要 唯一类型
    /// </summary>
    public readonly string RequiredStr;

   /// <summary>
   /// Called once per element of a quest's prerequisites array.
   /// </summary>
   public static Prerequisite DeserializePrerequisite(SimpleJSON.JSONNode _buf)
   {
       return new Prerequisite(_buf);
   }

    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Empty, since there are no nested beans to visit.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "prerequisiteType:" + PrerequisiteType + ","
        + "requiredStr:" + RequiredStr + ","
        + "}";
    }
}
}
namespace cfg.quest
{
}
namespace cfg.reward
{
}
namespace cfg.score
{
}
namespace cfg.quest
{

/// <summary>
/// Quest record. Its lock_quest, prev_rewards and rewards arrays are read as plain int lists and
/// are not looked up in any table here.
/// </summary>
public sealed class Quest : Luban.BeanBase
{
    public const int __ID__ = -752321354;

    /// <summary>
    /// Fields are read in the listed order, and any failing check throws before later fields are
    /// assigned.
    /// </summary>
    public Quest(SimpleJSON.JSONNode _buf) 
    {
        // Id is the key TbQuest uses, so it must be unique in that table's source array.
        if (!_buf["id"].IsNumber) { throw new SerializationException(); } Id = (int)_buf["id"];
        // Unchecked cast from AsInt to QuestType, as with the other enum fields.
        if (!_buf["type"].IsNumber) { throw new SerializationException(); } Type = (QuestType)_buf["type"].AsInt;
        if (!_buf["title"].IsString) { throw new SerializationException(); } Title = (string)_buf["title"];
        if (!_buf["desc"].IsString) { throw new SerializationException(); } Desc = (string)_buf["desc"];
        { if(!_buf["lock_quest"].IsArray) { throw new SerializationException(); } LockQuest = new List<int>(_buf["lock_quest"].Count); foreach(SimpleJSON.JSONNode __e0 in _buf["lock_quest"].Children) { int __v0;  if(!__e0.IsNumber) { throw new SerializationException(); }  __v0 = (int)__e0;  LockQuest.Add(__v0); }   }
        { if(!_buf["prerequisites"].IsArray) { throw new SerializationException(); } Prerequisites = new List<Prerequisite>(_buf["prerequisites"].Count); foreach(SimpleJSON.JSONNode __e1 in _buf["prerequisites"].Children) { Prerequisite __v1;  if(!__e1.IsObject) { throw new SerializationException(); }  __v1 = Prerequisite.DeserializePrerequisite(__e1);  Prerequisites.Add(__v1); }   }
        { if(!_buf["objectives"].IsArray) { throw new SerializationException(); } Objectives = new List<Objective>(_buf["objectives"].Count); foreach(SimpleJSON.JSONNode __e2 in _buf["objectives"].Children) { Objective __v2;  if(!__e2.IsObject) { throw new SerializationException(); }  __v2 = Objective.DeserializeObjective(__e2);  Objectives.Add(__v2); }   }
        { if(!_buf["prev_rewards"].IsArray) { throw new SerializationException(); } PrevRewards = new List<int>(_buf["prev_rewards"].Count); foreach(SimpleJSON.JSONNode __e3 in _buf["prev_rewards"].Children) { int __v3;  if(!__e3.IsNumber) { throw new SerializationException(); }  __v3 = (int)__e3;  PrevRewards.Add(__v3); }   }
        { if(!_buf["rewards"].IsArray) { throw new SerializationException(); } Rewards = new List<int>(_buf["rewards"].Count); foreach(SimpleJSON.JSONNode __e4 in _buf["rewards"].Children) { int __v4;  if(!__e4.IsNumber) { throw new SerializationException(); }  __v4 = (int)__e4;  Rewards.Add(__v4); }   }
    }

    

    /// <summary>
    /// 任务id
    /// </summary>
    public readonly int Id;
    /// <summary>
    /// 任务类型
    /// </summary>
    public readonly QuestType Type;
    /// <summary>
    /// 任务标题
    /// </summary>
    public readonly string Title;
    /// <summary>
    /// 任务描述
    /// </summary>
    public readonly string Desc;
    /// <summary>
    /// 锁定对应的任务
    /// </summary>
    public readonly List<int> LockQuest;
    /// <summary>
    /// 任务开启的前置条件
    /// </summary>
    public readonly List<Prerequisite> Prerequisites;
    /// <summary>
    /// 任务目标
    /// </summary>
    public readonly List<Objective> Objectives;
    /// <summary>
    /// 任务完成时的上一个奖励
    /// </summary>
    public readonly List<int> PrevRewards;
    /// <summary>
    /// 任务完成后的奖励 奖励类型
    /// </summary>
    public readonly List<int> Rewards;

   /// <summary>
   /// Entry point that TbQuest calls for each object child.
   /// </summary>
   public static Quest DeserializeQuest(SimpleJSON.JSONNode _buf)
   {
       return new Quest(_buf);
   }

    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Forwards only to Prerequisites and Objectives, whose ResolveRef methods are both empty, so
    /// this call changes no state. The int lists are not visited.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var _e in Prerequisites) { _e?.ResolveRef(tables); }
        foreach(var _e in Objectives) { _e?.ResolveRef(tables); }
    }

    /// <summary>
    /// Nested bean lists are printed through CollectionToString, which formats each element.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "type:" + Type + ","
        + "title:" + Title + ","
        + "desc:" + Desc + ","
        + "lockQuest:" + Luban.StringUtil.CollectionToString(LockQuest) + ","
        + "prerequisites:" + Luban.StringUtil.CollectionToString(Prerequisites) + ","
        + "objectives:" + Luban.StringUtil.CollectionToString(Objectives) + ","
        + "prevRewards:" + Luban.StringUtil.CollectionToString(PrevRewards) + ","
        + "rewards:" + Luban.StringUtil.CollectionToString(Rewards) + ","
        + "}";
    }
}
}

namespace cfg.quest
{

/// <summary>
/// Table of Quest rows kept in source order and by Id.
/// </summary>
public class TbQuest
{
    private readonly Dictionary<int, Quest> _dataMap;
    private readonly List<Quest> _dataList;
    
    public TbQuest(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new Dictionary<int, Quest>();
        _dataList = new List<Quest>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(_ele.Tag != SimpleJSON.JSONNodeType.Object) { throw new SerializationException(); }
            Quest _v;
            _v = Quest.DeserializeQuest(_ele);
            _dataList.Add(_v);
            // Dictionary.Add throws ArgumentException on a repeated quest Id, which aborts
            // loading.
            _dataMap.Add(_v.Id, _v);
        }
    }

    public Dictionary<int, Quest> DataMap => _dataMap;
    public List<Quest> DataList => _dataList;

    /// <summary>
    /// Returns null for a missing quest id rather than throwing.
    /// </summary>
    public Quest GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;

    public Quest Get(int key) => _dataMap[key];
    public Quest this[int key] => _dataMap[key];

    /// <summary>
    /// Visits quests in source order.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
namespace cfg.pet
{

/// <summary>
/// 能力强化
/// </summary>
public sealed class AbilityEnhancement : Luban.BeanBase
{
    /// <summary>
    /// Type id returned by GetTypeId for AbilityEnhancement.
    /// </summary>
    public const int __ID__ = 1770174161;

    /// <summary>
    /// MinLevel and MaxLevel are read independently, with no check that MinLevel is at most
    /// MaxLevel or that the AbilityValue levels fall inside that range.
    /// </summary>
    public AbilityEnhancement(SimpleJSON.JSONNode _buf) 
    {
        if (!_buf["ability_type"].IsNumber) { throw new SerializationException(); } AbilityType = (BattleAbilityType)_buf["ability_type"].AsInt;
        if (!_buf["desc"].IsString) { throw new SerializationException(); } Desc = (string)_buf["desc"];
        if (!_buf["min_level"].IsNumber) { throw new SerializationException(); } MinLevel = (int)_buf["min_level"];
        // Read before the value list, so a bad max_level stops construction before any
        // AbilityValue is built.
        if (!_buf["max_level"].IsNumber) { throw new SerializationException(); } MaxLevel = (int)_buf["max_level"];
        { if(!_buf["ability_value_list"].IsArray) { throw new SerializationException(); } AbilityValueList = new List<AbilityValue>(_buf["ability_value_list"].Count); foreach(SimpleJSON.JSONNode __e0 in _buf["ability_value_list"].Children) { AbilityValue __v0;  if(!__e0.IsObject) { throw new SerializationException(); }  __v0 = AbilityValue.DeserializeAbilityValue(__e0);  AbilityValueList.Add(__v0); }   }
    }

    

    /// <summary>
    /// 属性强化类型
    /// </summary>
    public readonly BattleAbilityType AbilityType;
    /// <summary>
    /// Any JSON string, including an empty one.
    /// </summary>
    public readonly string Desc;
    public readonly int MinLevel;
    public readonly int MaxLevel;
    /// <summary>
    /// Never null after construction; an empty array gives an empty list.
    /// </summary>
    public readonly List<AbilityValue> AbilityValueList;

   public static AbilityEnhancement DeserializeAbilityEnhancement(SimpleJSON.JSONNode _buf)
   {
       return new AbilityEnhancement(_buf);
   }

    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        // Visits each AbilityValue and skips nulls; AbilityValue.ResolveRef is empty, so nothing
        // changes.
        foreach(var _e in AbilityValueList) { _e?.ResolveRef(tables); }
    }

    public override string ToString()
    {
        return "{ "
        + "abilityType:" + AbilityType + ","
        + "desc:" + Desc + ","
        + "minLevel:" + MinLevel + ","
        + "maxLevel:" + MaxLevel + ","
        + "abilityValueList:" + Luban.StringUtil.CollectionToString(AbilityValueList) + ","
        + "}";
    }
}
}

namespace cfg.pet
{

/// <summary>
/// 强化的数值
/// </summary>
public sealed class AbilityValue : Luban.BeanBase
{
    /// <summary>
    /// Type id returned by GetTypeId for AbilityValue.
    /// </summary>
    public const int __ID__ = 1898213110;

    /// <summary>
    /// Both fields must be JSON numbers, or SerializationException is thrown.
    /// </summary>
    public AbilityValue(SimpleJSON.JSONNode _buf) 
    {
        if (!_buf["level"].IsNumber) { throw new SerializationException(); } Level = (int)_buf["level"];
        // The JSON number is narrowed to float, so values keep about seven significant digits; for
        // example, 0.1 is stored as the nearest float.
        if (!_buf["value"].IsNumber) { throw new SerializationException(); } Value = (float)_buf["value"];
    }

    

    /// <summary>
    /// Level is not checked against the owning AbilityEnhancement's MinLevel and MaxLevel.
    /// </summary>
    public readonly int Level;
    public readonly float Value;

   public static AbilityValue DeserializeAbilityValue(SimpleJSON.JSONNode _buf)
   {
       return new AbilityValue(_buf);
   }

    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Value is concatenated through float.ToString, which uses the current culture, so 1.5 may
    /// print as "1,5" where a comma is the decimal separator.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "level:" + Level + ","
        + "value:" + Value + ","
        + "}";
    }
}
}
