/*
 * Turns SimpleJSON rows of pet config into immutable objects built on Luban.BeanBase: pets, their
 * battle and management skills, element matchup rows, battle environment boosts and the small
 * records these hold. Each class fills its readonly fields in its constructor, checks the JSON
 * kind of every value and throws Luban.SerializationException at the first mismatch. Parent
 * classes build their nested lists by calling the child type's static Deserialize method on each
 * array element. Once objects exist, ResolveRef(Tables) walks down from BattleSkill,
 * EnvironmentEnhancement and Pet into their children. GetTypeId and ToString give a fixed integer
 * and a text dump per object.
 */
#pragma warning disable 105
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using Luban;
using SimpleJSON;
namespace cfg.pet
{
/// <summary>
/// One battle skill row. It holds an id and texts, an Element and a list of further Element values,
/// float power, spend, accuracy and priority, a list of action types, a SkillUseConditions object,
/// an integer hit-count range, and five separate KeyChange lists plus a round count and a critical
/// flag.
/// </summary>
public sealed class BattleSkill :  Luban.BeanBase 
{
    /// <summary>
    /// Reads 23 keys in a fixed order, one readonly field each. If a key is absent or holds another
    /// JSON kind, its Is check fails and Luban.SerializationException is thrown, so a partly filled
    /// BattleSkill is never returned. A JSON null where a string is expected also fails IsString,
    /// so Name, NameOriginal and Desc are never null afterwards. Enum fields read the number
    /// through AsInt and cast it, and C# does not check that the result is a defined member. For
    /// example, "type": 3 gives (BattleSkillType)3 whatever names that enum has.
    /// </summary>
    public BattleSkill(JSONNode _buf) 
    {
        { if(!_buf["id"].IsNumber) { throw new Luban.SerializationException(); }  Id = (int)_buf["id"];  }
        { if(!_buf["name"].IsString) { throw new Luban.SerializationException(); }  Name = (string)_buf["name"];  }
        { if(!_buf["name_original"].IsString) { throw new Luban.SerializationException(); }  NameOriginal = (string)_buf["name_original"];  }
        { if(!_buf["desc"].IsString) { throw new Luban.SerializationException(); }  Desc = (string)_buf["desc"];  }
        { if(!_buf["type"].IsNumber) { throw new Luban.SerializationException(); }  Type = (BattleSkillType)_buf["type"].AsInt; }
        { if(!_buf["element"].IsNumber) { throw new Luban.SerializationException(); }  Element = (Element)_buf["element"].AsInt; }
        { var _json0 = _buf["nullity_element"]; if(!_json0.IsArray) { throw new SerializationException(); } NullityElement = new System.Collections.Generic.List<Element>(_json0.Count); foreach(JSONNode __e in _json0.Children) { Element __v;  if(!__e.IsNumber) { throw new Luban.SerializationException(); }  __v = (Element)__e.AsInt; NullityElement.Add(__v); }   }
        { if(!_buf["power"].IsNumber) { throw new Luban.SerializationException(); }  Power = (float)_buf["power"];  }
        { if(!_buf["spend"].IsNumber) { throw new Luban.SerializationException(); }  Spend = (float)_buf["spend"];  }
        { if(!_buf["accuracy"].IsNumber) { throw new Luban.SerializationException(); }  Accuracy = (float)_buf["accuracy"];  }
        { if(!_buf["priority"].IsNumber) { throw new Luban.SerializationException(); }  Priority = (float)_buf["priority"];  }
        { var _json0 = _buf["action_type_list"]; if(!_json0.IsArray) { throw new SerializationException(); } ActionTypeList = new System.Collections.Generic.List<BattleSkillActionType>(_json0.Count); foreach(JSONNode __e in _json0.Children) { BattleSkillActionType __v;  if(!__e.IsNumber) { throw new Luban.SerializationException(); }  __v = (BattleSkillActionType)__e.AsInt; ActionTypeList.Add(__v); }   }
        { if(!_buf["skill_use_conditions"].IsObject) { throw new Luban.SerializationException(); }  SkillUseConditions = cfg.pet.SkillUseConditions.DeserializeSkillUseConditions(_buf["skill_use_conditions"]); }
        { if(!_buf["atk_count_min"].IsNumber) { throw new Luban.SerializationException(); }  AtkCountMin = (int)_buf["atk_count_min"];  }
        { if(!_buf["atk_count_max"].IsNumber) { throw new Luban.SerializationException(); }  AtkCountMax = (int)_buf["atk_count_max"];  }
        { if(!_buf["add_attack_probability"].IsNumber) { throw new Luban.SerializationException(); }  AddAttackProbability = (float)_buf["add_attack_probability"];  }
        { var _json0 = _buf["conditions_change"]; if(!_json0.IsArray) { throw new SerializationException(); } ConditionsChange = new System.Collections.Generic.List<KeyChange>(_json0.Count); foreach(JSONNode __e in _json0.Children) { KeyChange __v;  if(!__e.IsObject) { throw new Luban.SerializationException(); }  __v = cfg.pet.KeyChange.DeserializeKeyChange(__e); ConditionsChange.Add(__v); }   }
        { if(!_buf["condition_round"].IsNumber) { throw new Luban.SerializationException(); }  ConditionRound = (int)_buf["condition_round"];  }
        { var _json0 = _buf["temp_ability_change"]; if(!_json0.IsArray) { throw new SerializationException(); } TempAbilityChange = new System.Collections.Generic.List<KeyChange>(_json0.Count); foreach(JSONNode __e in _json0.Children) { KeyChange __v;  if(!__e.IsObject) { throw new Luban.SerializationException(); }  __v = cfg.pet.KeyChange.DeserializeKeyChange(__e); TempAbilityChange.Add(__v); }   }
        { var _json0 = _buf["ability_change"]; if(!_json0.IsArray) { throw new SerializationException(); } AbilityChange = new System.Collections.Generic.List<KeyChange>(_json0.Count); foreach(JSONNode __e in _json0.Children) { KeyChange __v;  if(!__e.IsObject) { throw new Luban.SerializationException(); }  __v = cfg.pet.KeyChange.DeserializeKeyChange(__e); AbilityChange.Add(__v); }   }
        { var _json0 = _buf["attr_change"]; if(!_json0.IsArray) { throw new SerializationException(); } AttrChange = new System.Collections.Generic.List<KeyChange>(_json0.Count); foreach(JSONNode __e in _json0.Children) { KeyChange __v;  if(!__e.IsObject) { throw new Luban.SerializationException(); }  __v = cfg.pet.KeyChange.DeserializeKeyChange(__e); AttrChange.Add(__v); }   }
        { var _json0 = _buf["hp_change"]; if(!_json0.IsArray) { throw new SerializationException(); } HpChange = new System.Collections.Generic.List<KeyChange>(_json0.Count); foreach(JSONNode __e in _json0.Children) { KeyChange __v;  if(!__e.IsObject) { throw new Luban.SerializationException(); }  __v = cfg.pet.KeyChange.DeserializeKeyChange(__e); HpChange.Add(__v); }   }
        { if(!_buf["can_critical"].IsBoolean) { throw new Luban.SerializationException(); }  CanCritical = (bool)_buf["can_critical"];  }
    }

    /// <summary>
    /// Static entry point used by callers that hold a JSON node. It only wraps the constructor, so
    /// it throws exactly when the constructor throws. It mirrors the Deserialize methods that the
    /// constructors here call for nested objects such as KeyChange.
    /// </summary>
    public static BattleSkill DeserializeBattleSkill(JSONNode _buf)
    {
        return new cfg.pet.BattleSkill(_buf);
    }

    /// <summary>
    /// ID
    /// </summary>
    public readonly int Id;
    /// <summary>
    /// 名称
    /// </summary>
    public readonly string Name;
    /// <summary>
    /// 原名
    /// </summary>
    public readonly string NameOriginal;
    /// <summary>
    /// 描述
    /// </summary>
    public readonly string Desc;
    /// <summary>
    /// 技能效果类型
    /// </summary>
    public readonly BattleSkillType Type;
    /// <summary>
    /// 技能属性
    /// </summary>
    public readonly Element Element;
    /// <summary>
    /// 技能它属性免疫
    /// </summary>
    public readonly System.Collections.Generic.List<Element> NullityElement;
    /// <summary>
    /// 威力
    /// </summary>
    public readonly float Power;
    /// <summary>
    /// 消耗
    /// </summary>
    public readonly float Spend;
    /// <summary>
    /// 命中率
    /// </summary>
    public readonly float Accuracy;
    /// <summary>
    /// 优先度
    /// </summary>
    public readonly float Priority;
    /// <summary>
    /// 技能行为集合
    /// </summary>
    public readonly System.Collections.Generic.List<BattleSkillActionType> ActionTypeList;
    /// <summary>
    /// 技能使用条件
    /// </summary>
    public readonly cfg.pet.SkillUseConditions SkillUseConditions;
    /// <summary>
    /// 攻击起手后命中次数的随机区间的最小值
    /// </summary>
    public readonly int AtkCountMin;
    /// <summary>
    /// 攻击起手后命中次数的随机区间的最大值
    /// </summary>
    public readonly int AtkCountMax;
    /// <summary>
    /// 攻击起手后增加一下攻击的概率 书写0.3 等于 30
    /// </summary>
    public readonly float AddAttackProbability;
    /// <summary>
    /// 条件变化
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.pet.KeyChange> ConditionsChange;
    /// <summary>
    /// 条件持续回合数
    /// </summary>
    public readonly int ConditionRound;
    /// <summary>
    /// 临时属性变化
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.pet.KeyChange> TempAbilityChange;
    /// <summary>
    /// 永久属性变化
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.pet.KeyChange> AbilityChange;
    /// <summary>
    /// 属性变化
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.pet.KeyChange> AttrChange;
    /// <summary>
    /// 生命值变化
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.pet.KeyChange> HpChange;
    /// <summary>
    /// 是否可以暴击
    /// </summary>
    public readonly bool CanCritical;
    
    /// <summary>
    /// Fixed integer for this class, returned by GetTypeId. A caller holding a BeanBase can compare
    /// against BattleSkill.__ID__ to tell the concrete class apart without a type test. Changing it
    /// changes what those comparisons match.
    /// </summary>
    public const int __ID__ = 400332298;
    /// <summary>
    /// Returns the class constant, not a per-instance value, so every BattleSkill reports the same
    /// number.
    /// </summary>
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Passes the shared Tables object down to each nested bean, so any cross-table links inside
    /// them are filled from the same Tables instance. The lists need no null check because the
    /// constructor either assigns each one or throws. Elements are still guarded with ?. so a null
    /// entry is skipped instead of stopping the walk.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
        // SkillUseConditions comes from a factory whose result is not checked in this class, so
        // the null-conditional call is what keeps a null there from throwing.
        SkillUseConditions?.ResolveRef(tables);
        // The five KeyChange lists are walked one after another in declaration order.
        // KeyChange.ResolveRef has an empty body, so these loops perform no lookups.
        foreach(var _e in ConditionsChange) { _e?.ResolveRef(tables); }
        foreach(var _e in TempAbilityChange) { _e?.ResolveRef(tables); }
        foreach(var _e in AbilityChange) { _e?.ResolveRef(tables); }
        foreach(var _e in AttrChange) { _e?.ResolveRef(tables); }
        foreach(var _e in HpChange) { _e?.ResolveRef(tables); }
    }

    /// <summary>
    /// Builds a one-line dump of all fields in declaration order. Each field ends with a comma, the
    /// last one too, and list fields go through Luban.StringUtil.CollectionToString. For example, a
    /// skill with id 5 prints as "{ id:5,name:...,canCritical:True,}". Enums print by member name
    /// when defined and as a number otherwise, and floats use the current culture's number format.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "name:" + Name + ","
        + "nameOriginal:" + NameOriginal + ","
        + "desc:" + Desc + ","
        + "type:" + Type + ","
        + "element:" + Element + ","
        + "nullityElement:" + Luban.StringUtil.CollectionToString(NullityElement) + ","
        + "power:" + Power + ","
        + "spend:" + Spend + ","
        + "accuracy:" + Accuracy + ","
        + "priority:" + Priority + ","
        + "actionTypeList:" + Luban.StringUtil.CollectionToString(ActionTypeList) + ","
        + "skillUseConditions:" + SkillUseConditions + ","
        + "atkCountMin:" + AtkCountMin + ","
        + "atkCountMax:" + AtkCountMax + ","
        + "addAttackProbability:" + AddAttackProbability + ","
        + "conditionsChange:" + Luban.StringUtil.CollectionToString(ConditionsChange) + ","
        + "conditionRound:" + ConditionRound + ","
        + "tempAbilityChange:" + Luban.StringUtil.CollectionToString(TempAbilityChange) + ","
        + "abilityChange:" + Luban.StringUtil.CollectionToString(AbilityChange) + ","
        + "attrChange:" + Luban.StringUtil.CollectionToString(AttrChange) + ","
        + "hpChange:" + Luban.StringUtil.CollectionToString(HpChange) + ","
        + "canCritical:" + CanCritical + ","
        + "}";
    }
}

}
namespace cfg.pet
{
/// <summary>
/// Ties one BattleSkillActionType to two strings for the user's and the target's effect. It has no
/// nested beans, so its ResolveRef is empty.
/// </summary>
public sealed class BattleSkillAction :  Luban.BeanBase 
{
    /// <summary>
    /// Reads "type" as a number cast to the enum, then "user_effect" and "target_effect", which
    /// must be JSON strings. An empty string passes the check, but a null or absent value throws
    /// Luban.SerializationException.
    /// </summary>
    public BattleSkillAction(JSONNode _buf) 
    {
        { if(!_buf["type"].IsNumber) { throw new Luban.SerializationException(); }  Type = (BattleSkillActionType)_buf["type"].AsInt; }
        { if(!_buf["user_effect"].IsString) { throw new Luban.SerializationException(); }  UserEffect = (string)_buf["user_effect"];  }
        { if(!_buf["target_effect"].IsString) { throw new Luban.SerializationException(); }  TargetEffect = (string)_buf["target_effect"];  }
    }

    /// <summary>
    /// Wraps the constructor with the same throwing behaviour. No class shown here calls it:
    /// BattleSkill keeps only a list of BattleSkillActionType values, not BattleSkillAction
    /// objects.
    /// </summary>
    public static BattleSkillAction DeserializeBattleSkillAction(JSONNode _buf)
    {
        return new cfg.pet.BattleSkillAction(_buf);
    }

    /// <summary>
    /// 技能行为类型
    /// </summary>
    public readonly BattleSkillActionType Type;
    /// <summary>
    /// 使用者的动作特效
    /// </summary>
    public readonly string UserEffect;
    /// <summary>
    /// 目标的动作特效
    /// </summary>
    public readonly string TargetEffect;
    
    /// <summary>
    /// Class constant behind GetTypeId. Like every __ID__ here, it differs from the constants of
    /// the other shown classes.
    /// </summary>
    public const int __ID__ = 791072992;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Empty because all three fields are plain values with nothing to link against Tables.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Prints type, userEffect and targetEffect in that order, each followed by a comma. For
    /// example, empty effect strings print as "{ type:X,userEffect:,targetEffect:,}".
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "type:" + Type + ","
        + "userEffect:" + UserEffect + ","
        + "targetEffect:" + TargetEffect + ","
        + "}";
    }
}

}
namespace cfg.pet
{
/// <summary>
/// Pairs a ConditionsType value with a description string. No list or field elsewhere in this file
/// holds Conditions.
/// </summary>
public sealed class Conditions :  Luban.BeanBase 
{
    /// <summary>
    /// Both keys are required. "type" must be a JSON number and is cast to ConditionsType without a
    /// range check, and "desc" must be a JSON string, null not accepted.
    /// </summary>
    public Conditions(JSONNode _buf) 
    {
        { if(!_buf["type"].IsNumber) { throw new Luban.SerializationException(); }  Type = (ConditionsType)_buf["type"].AsInt; }
        { if(!_buf["desc"].IsString) { throw new Luban.SerializationException(); }  Desc = (string)_buf["desc"];  }
    }

    /// <summary>
    /// Thin wrapper over the constructor, kept in the same shape as the other Deserialize methods.
    /// </summary>
    public static Conditions DeserializeConditions(JSONNode _buf)
    {
        return new cfg.pet.Conditions(_buf);
    }

    /// <summary>
    /// 状态类型
    /// </summary>
    public readonly ConditionsType Type;
    /// <summary>
    /// 描述
    /// </summary>
    public readonly string Desc;
    
    /// <summary>
    /// Constant returned by GetTypeId for every Conditions instance.
    /// </summary>
    public const int __ID__ = 1738991367;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// No nested beans or references, so there is nothing to resolve.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Outputs "{ type:...,desc:...,}" with a trailing comma after desc.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "type:" + Type + ","
        + "desc:" + Desc + ","
        + "}";
    }
}

}
namespace cfg.pet
{
/// <summary>
/// One row of an element matchup table. Key names the element this row belongs to, and each of the
/// twelve float fields holds the value for one named element column. A lookup for a pair means
/// finding the row by Key and then reading the field for the other element.
/// </summary>
public sealed class ElementalRestrictionRelationship :  Luban.BeanBase 
{
    /// <summary>
    /// Reads "key" as an Element and then twelve floats whose JSON keys are capitalised ("Normal",
    /// "Water", ... "Insect"), unlike the lower-case keys of the other classes. The lookup is case
    /// sensitive, so "water" would count as absent and throw. For example,
    /// {"key":1,"Normal":1,"Water":0.5,...} gives Key=(Element)1, Normal=1 and Water=0.5. All
    /// thirteen keys must be present.
    /// </summary>
    public ElementalRestrictionRelationship(JSONNode _buf) 
    {
        { if(!_buf["key"].IsNumber) { throw new Luban.SerializationException(); }  Key = (Element)_buf["key"].AsInt; }
        { if(!_buf["Normal"].IsNumber) { throw new Luban.SerializationException(); }  Normal = (float)_buf["Normal"];  }
        { if(!_buf["Water"].IsNumber) { throw new Luban.SerializationException(); }  Water = (float)_buf["Water"];  }
        { if(!_buf["Fire"].IsNumber) { throw new Luban.SerializationException(); }  Fire = (float)_buf["Fire"];  }
        { if(!_buf["Nature"].IsNumber) { throw new Luban.SerializationException(); }  Nature = (float)_buf["Nature"];  }
        { if(!_buf["Wind"].IsNumber) { throw new Luban.SerializationException(); }  Wind = (float)_buf["Wind"];  }
        { if(!_buf["Mineral"].IsNumber) { throw new Luban.SerializationException(); }  Mineral = (float)_buf["Mineral"];  }
        { if(!_buf["Electric"].IsNumber) { throw new Luban.SerializationException(); }  Electric = (float)_buf["Electric"];  }
        { if(!_buf["Dark"].IsNumber) { throw new Luban.SerializationException(); }  Dark = (float)_buf["Dark"];  }
        { if(!_buf["Mystery"].IsNumber) { throw new Luban.SerializationException(); }  Mystery = (float)_buf["Mystery"];  }
        { if(!_buf["Poison"].IsNumber) { throw new Luban.SerializationException(); }  Poison = (float)_buf["Poison"];  }
        { if(!_buf["Insect"].IsNumber) { throw new Luban.SerializationException(); }  Insect = (float)_buf["Insect"];  }
    }

    /// <summary>
    /// Builds one matchup row from its JSON node and throws like the constructor on a missing or
    /// mistyped column.
    /// </summary>
    public static ElementalRestrictionRelationship DeserializeElementalRestrictionRelationship(JSONNode _buf)
    {
        return new cfg.pet.ElementalRestrictionRelationship(_buf);
    }

    /// <summary>
    /// 所属属性
    /// </summary>
    public readonly Element Key;
    /// <summary>
    /// 普通
    /// </summary>
    public readonly float Normal;
    /// <summary>
    /// 水
    /// </summary>
    public readonly float Water;
    /// <summary>
    /// 火
    /// </summary>
    public readonly float Fire;
    /// <summary>
    /// 自然
    /// </summary>
    public readonly float Nature;
    /// <summary>
    /// 风
    /// </summary>
    public readonly float Wind;
    /// <summary>
    /// 矿物
    /// </summary>
    public readonly float Mineral;
    /// <summary>
    /// 电
    /// </summary>
    public readonly float Electric;
    /// <summary>
    /// 暗
    /// </summary>
    public readonly float Dark;
    /// <summary>
    /// 神秘
    /// </summary>
    public readonly float Mystery;
    /// <summary>
    /// 毒
    /// </summary>
    public readonly float Poison;
    /// <summary>
    /// 虫
    /// </summary>
    public readonly float Insect;
    
    /// <summary>
    /// Class constant returned by GetTypeId.
    /// </summary>
    public const int __ID__ = 1413498636;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// All fields are an enum and floats, so nothing needs resolving.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Prints key and then the twelve columns in the same order the constructor reads them, using
    /// the capitalised names, each followed by a comma.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "key:" + Key + ","
        + "Normal:" + Normal + ","
        + "Water:" + Water + ","
        + "Fire:" + Fire + ","
        + "Nature:" + Nature + ","
        + "Wind:" + Wind + ","
        + "Mineral:" + Mineral + ","
        + "Electric:" + Electric + ","
        + "Dark:" + Dark + ","
        + "Mystery:" + Mystery + ","
        + "Poison:" + Poison + ","
        + "Insect:" + Insect + ","
        + "}";
    }
}

}
namespace cfg.pet
{
/// <summary>
/// Describes one battle environment. It holds a BattleEnvironmentType, a text and a list of
/// per-element boosts held as EnvironmentValue objects.
/// </summary>
public sealed class EnvironmentEnhancement :  Luban.BeanBase 
{
    /// <summary>
    /// "battle_environment" must be a number and is cast to the enum. "desc" must be a string.
    /// "environment_value_list" must be a JSON array whose every element is a JSON object, and each
    /// element is handed to EnvironmentValue.DeserializeEnvironmentValue. An empty array yields an
    /// empty list, while a non-object element throws before the list is finished.
    /// </summary>
    public EnvironmentEnhancement(JSONNode _buf) 
    {
        { if(!_buf["battle_environment"].IsNumber) { throw new Luban.SerializationException(); }  BattleEnvironment = (BattleEnvironmentType)_buf["battle_environment"].AsInt; }
        { if(!_buf["desc"].IsString) { throw new Luban.SerializationException(); }  Desc = (string)_buf["desc"];  }
        { var _json0 = _buf["environment_value_list"]; if(!_json0.IsArray) { throw new SerializationException(); } EnvironmentValueList = new System.Collections.Generic.List<EnvironmentValue>(_json0.Count); foreach(JSONNode __e in _json0.Children) { EnvironmentValue __v;  if(!__e.IsObject) { throw new Luban.SerializationException(); }  __v = cfg.pet.EnvironmentValue.DeserializeEnvironmentValue(__e); EnvironmentValueList.Add(__v); }   }
    }

    /// <summary>
    /// Builds one environment row. Any failure inside a nested EnvironmentValue also comes out of
    /// this call as a Luban.SerializationException.
    /// </summary>
    public static EnvironmentEnhancement DeserializeEnvironmentEnhancement(JSONNode _buf)
    {
        return new cfg.pet.EnvironmentEnhancement(_buf);
    }

    /// <summary>
    /// 战斗环境类型
    /// </summary>
    public readonly BattleEnvironmentType BattleEnvironment;
    /// <summary>
    /// 环境说明
    /// </summary>
    public readonly string Desc;
    /// <summary>
    /// 增幅环境的属性
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.pet.EnvironmentValue> EnvironmentValueList;
    
    public const int __ID__ = 687210184;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Forwards ResolveRef to each EnvironmentValue and skips null entries.
    /// EnvironmentValue.ResolveRef is empty, so this walk currently changes nothing.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
        foreach(var _e in EnvironmentValueList) { _e?.ResolveRef(tables); }
    }

    /// <summary>
    /// The boost list is printed through Luban.StringUtil.CollectionToString, so each
    /// EnvironmentValue contributes its own ToString text.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "battleEnvironment:" + BattleEnvironment + ","
        + "desc:" + Desc + ","
        + "environmentValueList:" + Luban.StringUtil.CollectionToString(EnvironmentValueList) + ","
        + "}";
    }
}

}
namespace cfg.pet
{
/// <summary>
/// One per-element boost inside an EnvironmentEnhancement: an Element and a float value.
/// </summary>
public sealed class EnvironmentValue :  Luban.BeanBase 
{
    /// <summary>
    /// Both keys must be JSON numbers. "element" goes through AsInt and an enum cast, and "value"
    /// is read as a float. For example, {"element":2,"value":0.2} gives Element=(Element)2 and
    /// Value=0.2f.
    /// </summary>
    public EnvironmentValue(JSONNode _buf) 
    {
        { if(!_buf["element"].IsNumber) { throw new Luban.SerializationException(); }  Element = (Element)_buf["element"].AsInt; }
        { if(!_buf["value"].IsNumber) { throw new Luban.SerializationException(); }  Value = (float)_buf["value"];  }
    }

    /// <summary>
    /// Called by EnvironmentEnhancement once per array element that passed the IsObject check.
    /// </summary>
    public static EnvironmentValue DeserializeEnvironmentValue(JSONNode _buf)
    {
        return new cfg.pet.EnvironmentValue(_buf);
    }

    /// <summary>
    /// 增幅环境的属性
    /// </summary>
    public readonly Element Element;
    /// <summary>
    /// 增幅百分比
    /// </summary>
    public readonly float Value;
    
    public const int __ID__ = -87114707;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Nothing to resolve, and the parent's walk relies on this being harmless to call.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Prints "{ element:...,value:...,}", and the float uses the current culture's format.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "element:" + Element + ","
        + "value:" + Value + ","
        + "}";
    }
}

}
namespace cfg.pet
{
/// <summary>
/// Shared record for one change entry. It has a string key, a chance, an amount and a
/// BattleActionTargetType. BattleSkill uses it for its ConditionsChange, TempAbilityChange,
/// AbilityChange, AttrChange and HpChange lists.
/// </summary>
public sealed class KeyChange :  Luban.BeanBase 
{
    /// <summary>
    /// Requires "key" as a string and "probability" and "value" as numbers read into floats.
    /// "action_target_type" is a number cast to BattleActionTargetType. With the scale in the field
    /// comments, {"probability":0.5,"value":0.25} means a 50% chance of a 25% increase. Nothing
    /// here limits either value to 0..1.
    /// </summary>
    public KeyChange(JSONNode _buf) 
    {
        { if(!_buf["key"].IsString) { throw new Luban.SerializationException(); }  Key = (string)_buf["key"];  }
        { if(!_buf["probability"].IsNumber) { throw new Luban.SerializationException(); }  Probability = (float)_buf["probability"];  }
        { if(!_buf["value"].IsNumber) { throw new Luban.SerializationException(); }  Value = (float)_buf["value"];  }
        { if(!_buf["action_target_type"].IsNumber) { throw new Luban.SerializationException(); }  ActionTargetType = (BattleActionTargetType)_buf["action_target_type"].AsInt; }
    }

    /// <summary>
    /// Used by BattleSkill's constructor for every element of its five KeyChange arrays, after the
    /// element passes IsObject.
    /// </summary>
    public static KeyChange DeserializeKeyChange(JSONNode _buf)
    {
        return new cfg.pet.KeyChange(_buf);
    }

    /// <summary>
    /// 增益键
    /// </summary>
    public readonly string Key;
    /// <summary>
    /// 条件概率 1为100%
    /// </summary>
    public readonly float Probability;
    /// <summary>
    /// 变化值 1为增加100%
    /// </summary>
    public readonly float Value;
    /// <summary>
    /// 作用类型
    /// </summary>
    public readonly BattleActionTargetType ActionTargetType;
    
    public const int __ID__ = -1540512576;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Empty. The string Key is kept as plain text and not looked up in Tables here.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Prints key, probability, value and actionTargetType, each followed by a comma. Since
    /// BattleSkill prints its KeyChange lists through CollectionToString, this text shows up inside
    /// the BattleSkill dump.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "key:" + Key + ","
        + "probability:" + Probability + ","
        + "value:" + Value + ","
        + "actionTargetType:" + ActionTargetType + ","
        + "}";
    }
}

}
namespace cfg.pet
{
/// <summary>
/// One management skill definition. It holds a ManageSkillType, a description, icon and emoji
/// prefab names, a work speed, and two number lists.
/// </summary>
public sealed class ManageSkill :  Luban.BeanBase 
{
    /// <summary>
    /// The JSON key for the icon is "Icon" with a capital I, while the other keys are lower case,
    /// and the lookup must match it exactly. "moving_level_and_item_count" must be an array of
    /// numbers read as ints. "skill_level_and_efficiency_up" must be an array of numbers read as
    /// floats. A string inside either array throws, and an empty array gives an empty list.
    /// </summary>
    public ManageSkill(JSONNode _buf) 
    {
        { if(!_buf["manage_skill_type"].IsNumber) { throw new Luban.SerializationException(); }  ManageSkillType = (ManageSkillType)_buf["manage_skill_type"].AsInt; }
        { if(!_buf["desc"].IsString) { throw new Luban.SerializationException(); }  Desc = (string)_buf["desc"];  }
        { if(!_buf["Icon"].IsString) { throw new Luban.SerializationException(); }  Icon = (string)_buf["Icon"];  }
        { if(!_buf["emoji_prefab"].IsString) { throw new Luban.SerializationException(); }  EmojiPrefab = (string)_buf["emoji_prefab"];  }
        { if(!_buf["work_speed"].IsNumber) { throw new Luban.SerializationException(); }  WorkSpeed = (float)_buf["work_speed"];  }
        { var _json0 = _buf["moving_level_and_item_count"]; if(!_json0.IsArray) { throw new SerializationException(); } MovingLevelAndItemCount = new System.Collections.Generic.List<int>(_json0.Count); foreach(JSONNode __e in _json0.Children) { int __v;  if(!__e.IsNumber) { throw new Luban.SerializationException(); }  __v = (int)__e; MovingLevelAndItemCount.Add(__v); }   }
        { var _json0 = _buf["skill_level_and_efficiency_up"]; if(!_json0.IsArray) { throw new SerializationException(); } SkillLevelAndEfficiencyUp = new System.Collections.Generic.List<float>(_json0.Count); foreach(JSONNode __e in _json0.Children) { float __v;  if(!__e.IsNumber) { throw new Luban.SerializationException(); }  __v = (float)__e; SkillLevelAndEfficiencyUp.Add(__v); }   }
    }

    /// <summary>
    /// Builds one management skill definition from its JSON node. Pet does not call it: its
    /// manage_skill list holds ManageSkills, not ManageSkill.
    /// </summary>
    public static ManageSkill DeserializeManageSkill(JSONNode _buf)
    {
        return new cfg.pet.ManageSkill(_buf);
    }

    /// <summary>
    /// 技能类型
    /// </summary>
    public readonly ManageSkillType ManageSkillType;
    /// <summary>
    /// 描述
    /// </summary>
    public readonly string Desc;
    /// <summary>
    /// 图标
    /// </summary>
    public readonly string Icon;
    /// <summary>
    /// 表情预制体
    /// </summary>
    public readonly string EmojiPrefab;
    /// <summary>
    /// 工作速度
    /// </summary>
    public readonly float WorkSpeed;
    /// <summary>
    /// 移动的技能等级 和消耗的道具数量
    /// </summary>
    public readonly System.Collections.Generic.List<int> MovingLevelAndItemCount;
    /// <summary>
    /// 技能等级效率UP表
    /// </summary>
    public readonly System.Collections.Generic.List<float> SkillLevelAndEfficiencyUp;
    
    public const int __ID__ = 1172319613;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Only values, strings and int or float lists, so there is nothing to resolve.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Prints the seven fields in read order. Both number lists go through
    /// Luban.StringUtil.CollectionToString, and the key label "Icon" keeps its capital I.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "manageSkillType:" + ManageSkillType + ","
        + "desc:" + Desc + ","
        + "Icon:" + Icon + ","
        + "emojiPrefab:" + EmojiPrefab + ","
        + "workSpeed:" + WorkSpeed + ","
        + "movingLevelAndItemCount:" + Luban.StringUtil.CollectionToString(MovingLevelAndItemCount) + ","
        + "skillLevelAndEfficiencyUp:" + Luban.StringUtil.CollectionToString(SkillLevelAndEfficiencyUp) + ","
        + "}";
    }
}

}
namespace cfg.pet
{
/// <summary>
/// One weighted entry in a pet's management skill list. It holds a ManageSkillType and an integer
/// Weight.
/// </summary>
public sealed class ManageSkills :  Luban.BeanBase 
{
    /// <summary>
    /// The JSON keys are "Type" and "Weight" with capital letters, and lower-case keys would count
    /// as absent and throw. Weight is read as an int, and nothing here checks its sign or its sum
    /// across a pet's list.
    /// </summary>
    public ManageSkills(JSONNode _buf) 
    {
        { if(!_buf["Type"].IsNumber) { throw new Luban.SerializationException(); }  Type = (ManageSkillType)_buf["Type"].AsInt; }
        { if(!_buf["Weight"].IsNumber) { throw new Luban.SerializationException(); }  Weight = (int)_buf["Weight"];  }
    }

    /// <summary>
    /// Called by Pet's constructor for each element of "manage_skill" that passed IsObject.
    /// </summary>
    public static ManageSkills DeserializeManageSkills(JSONNode _buf)
    {
        return new cfg.pet.ManageSkills(_buf);
    }

    /// <summary>
    /// 技能类型
    /// </summary>
    public readonly ManageSkillType Type;
    /// <summary>
    /// 权重
    /// </summary>
    public readonly int Weight;
    
    public const int __ID__ = 1982169750;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Nothing to resolve, so Pet's walk over ManageSkill does no lookups.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Prints "{ Type:...,Weight:...,}" using the capitalised labels.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "Type:" + Type + ","
        + "Weight:" + Weight + ","
        + "}";
    }
}

}
namespace cfg.pet
{
/// <summary>
/// One pet row. It holds identity, display texts and asset names, a rarity int, six float stats, an
/// Element, mood and move speed, management skill entries with count and level caps, battle skill
/// entries, ability skill names, a capture multiplier and a reward id.
/// </summary>
public sealed class Pet :  Luban.BeanBase 
{
    /// <summary>
    /// Reads 24 keys in order and throws Luban.SerializationException at the first missing or
    /// mistyped one. "manage_skill_Level_max" has a capital L and must be written that way in the
    /// JSON. "manage_skill" elements become ManageSkills and "battle_skill" elements become Skills
    /// (name plus level), not full BattleSkill objects. "ability_skill" must be an array of
    /// strings, and a number or null inside it throws.
    /// </summary>
    public Pet(JSONNode _buf) 
    {
        { if(!_buf["id"].IsNumber) { throw new Luban.SerializationException(); }  Id = (int)_buf["id"];  }
        { if(!_buf["show"].IsBoolean) { throw new Luban.SerializationException(); }  Show = (bool)_buf["show"];  }
        { if(!_buf["name"].IsString) { throw new Luban.SerializationException(); }  Name = (string)_buf["name"];  }
        { if(!_buf["desc"].IsString) { throw new Luban.SerializationException(); }  Desc = (string)_buf["desc"];  }
        { if(!_buf["icon"].IsString) { throw new Luban.SerializationException(); }  Icon = (string)_buf["icon"];  }
        { if(!_buf["ui_spine"].IsString) { throw new Luban.SerializationException(); }  UiSpine = (string)_buf["ui_spine"];  }
        { if(!_buf["scene_spine"].IsString) { throw new Luban.SerializationException(); }  SceneSpine = (string)_buf["scene_spine"];  }
        { if(!_buf["rarity"].IsNumber) { throw new Luban.SerializationException(); }  Rarity = (int)_buf["rarity"];  }
        { if(!_buf["hp"].IsNumber) { throw new Luban.SerializationException(); }  Hp = (float)_buf["hp"];  }
        { if(!_buf["atk"].IsNumber) { throw new Luban.SerializationException(); }  Atk = (float)_buf["atk"];  }
        { if(!_buf["def"].IsNumber) { throw new Luban.SerializationException(); }  Def = (float)_buf["def"];  }
        { if(!_buf["satk"].IsNumber) { throw new Luban.SerializationException(); }  Satk = (float)_buf["satk"];  }
        { if(!_buf["sdef"].IsNumber) { throw new Luban.SerializationException(); }  Sdef = (float)_buf["sdef"];  }
        { if(!_buf["spe"].IsNumber) { throw new Luban.SerializationException(); }  Spe = (float)_buf["spe"];  }
        { if(!_buf["elements"].IsNumber) { throw new Luban.SerializationException(); }  Elements = (Element)_buf["elements"].AsInt; }
        { if(!_buf["base_mood"].IsNumber) { throw new Luban.SerializationException(); }  BaseMood = (float)_buf["base_mood"];  }
        { if(!_buf["move_speed"].IsNumber) { throw new Luban.SerializationException(); }  MoveSpeed = (float)_buf["move_speed"];  }
        { var _json0 = _buf["manage_skill"]; if(!_json0.IsArray) { throw new SerializationException(); } ManageSkill = new System.Collections.Generic.List<ManageSkills>(_json0.Count); foreach(JSONNode __e in _json0.Children) { ManageSkills __v;  if(!__e.IsObject) { throw new Luban.SerializationException(); }  __v = cfg.pet.ManageSkills.DeserializeManageSkills(__e); ManageSkill.Add(__v); }   }
        { if(!_buf["manage_skill_count_max"].IsNumber) { throw new Luban.SerializationException(); }  ManageSkillCountMax = (int)_buf["manage_skill_count_max"];  }
        { if(!_buf["manage_skill_Level_max"].IsNumber) { throw new Luban.SerializationException(); }  ManageSkillLevelMax = (int)_buf["manage_skill_Level_max"];  }
        { var _json0 = _buf["battle_skill"]; if(!_json0.IsArray) { throw new SerializationException(); } BattleSkill = new System.Collections.Generic.List<Skills>(_json0.Count); foreach(JSONNode __e in _json0.Children) { Skills __v;  if(!__e.IsObject) { throw new Luban.SerializationException(); }  __v = cfg.pet.Skills.DeserializeSkills(__e); BattleSkill.Add(__v); }   }
        { var _json0 = _buf["ability_skill"]; if(!_json0.IsArray) { throw new SerializationException(); } AbilitySkill = new System.Collections.Generic.List<string>(_json0.Count); foreach(JSONNode __e in _json0.Children) { string __v;  if(!__e.IsString) { throw new Luban.SerializationException(); }  __v = (string)__e; AbilitySkill.Add(__v); }   }
        { if(!_buf["capture_correction"].IsNumber) { throw new Luban.SerializationException(); }  CaptureCorrection = (float)_buf["capture_correction"];  }
        { if(!_buf["reward_id"].IsNumber) { throw new Luban.SerializationException(); }  RewardId = (int)_buf["reward_id"];  }
    }

    /// <summary>
    /// Builds one Pet and everything nested in it. A bad nested ManageSkills or Skills element
    /// makes the whole call throw.
    /// </summary>
    public static Pet DeserializePet(JSONNode _buf)
    {
        return new cfg.pet.Pet(_buf);
    }

    /// <summary>
    /// ID
    /// </summary>
    public readonly int Id;
    /// <summary>
    /// 是否展示
    /// </summary>
    public readonly bool Show;
    /// <summary>
    /// 名称
    /// </summary>
    public readonly string Name;
    /// <summary>
    /// 描述
    /// </summary>
    public readonly string Desc;
    /// <summary>
    /// 头像 名称
    /// </summary>
    public readonly string Icon;
    /// <summary>
    /// 精灵资源
    /// </summary>
    public readonly string UiSpine;
    /// <summary>
    /// 精灵资源
    /// </summary>
    public readonly string SceneSpine;
    /// <summary>
    /// 品质
    /// </summary>
    public readonly int Rarity;
    /// <summary>
    /// 生命值
    /// </summary>
    public readonly float Hp;
    /// <summary>
    /// 攻击
    /// </summary>
    public readonly float Atk;
    /// <summary>
    /// 防御
    /// </summary>
    public readonly float Def;
    /// <summary>
    /// 特攻
    /// </summary>
    public readonly float Satk;
    /// <summary>
    /// 特防
    /// </summary>
    public readonly float Sdef;
    /// <summary>
    /// 速度
    /// </summary>
    public readonly float Spe;
    /// <summary>
    /// 属性类型
    /// </summary>
    public readonly Element Elements;
    /// <summary>
    /// 基础心情
    /// </summary>
    public readonly float BaseMood;
    /// <summary>
    /// 移动速度
    /// </summary>
    public readonly float MoveSpeed;
    /// <summary>
    /// 管理技能
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.pet.ManageSkills> ManageSkill;
    /// <summary>
    /// 可拥有管理技能的数量上限
    /// </summary>
    public readonly int ManageSkillCountMax;
    /// <summary>
    /// 管理技能的等级上限
    /// </summary>
    public readonly int ManageSkillLevelMax;
    /// <summary>
    /// 战斗技能
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.pet.Skills> BattleSkill;
    /// <summary>
    /// 天赋技能
    /// </summary>
    public readonly System.Collections.Generic.List<string> AbilitySkill;
    /// <summary>
    /// 捕获时的乘数
    /// </summary>
    public readonly float CaptureCorrection;
    /// <summary>
    /// 捕获奖励
    /// </summary>
    public readonly int RewardId;
    
    /// <summary>
    /// Class constant returned by GetTypeId.
    /// </summary>
    public const int __ID__ = -678679632;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Walks the two bean lists in order: management entries first, then battle skill entries.
    /// AbilitySkill holds plain strings and is not walked. Both lists are set by the constructor,
    /// so the foreach never sees a null list.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
        // ManageSkills.ResolveRef is empty, so this loop does no lookups.
        foreach(var _e in ManageSkill) { _e?.ResolveRef(tables); }
        // Skills.ResolveRef is also empty. A Skills entry keeps its skill name as text and does
        // not link it to a BattleSkill here.
        foreach(var _e in BattleSkill) { _e?.ResolveRef(tables); }
    }

    /// <summary>
    /// Prints all 24 fields in constructor order, with the three lists through
    /// Luban.StringUtil.CollectionToString. Show prints as True or False, and stats use the current
    /// culture's float format.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "show:" + Show + ","
        + "name:" + Name + ","
        + "desc:" + Desc + ","
        + "icon:" + Icon + ","
        + "uiSpine:" + UiSpine + ","
        + "sceneSpine:" + SceneSpine + ","
        + "rarity:" + Rarity + ","
        + "hp:" + Hp + ","
        + "atk:" + Atk + ","
        + "def:" + Def + ","
        + "satk:" + Satk + ","
        + "sdef:" + Sdef + ","
        + "spe:" + Spe + ","
        + "elements:" + Elements + ","
        + "baseMood:" + BaseMood + ","
        + "moveSpeed:" + MoveSpeed + ","
        + "manageSkill:" + Luban.StringUtil.CollectionToString(ManageSkill) + ","
        + "manageSkillCountMax:" + ManageSkillCountMax + ","
        + "manageSkillLevelMax:" + ManageSkillLevelMax + ","
        + "battleSkill:" + Luban.StringUtil.CollectionToString(BattleSkill) + ","
        + "abilitySkill:" + Luban.StringUtil.CollectionToString(AbilitySkill) + ","
        + "captureCorrection:" + CaptureCorrection + ","
        + "rewardId:" + RewardId + ","
        + "}";
    }
}

}
namespace cfg.pet
{
/// <summary>
/// Names one battle skill a pet can have, together with an int level. Pet.BattleSkill is a list of
/// these.
/// </summary>
public sealed class Skills :  Luban.BeanBase 
{
    /// <summary>
    /// "name" must be a JSON string and "level" a JSON number read as an int. For example,
    /// {"name":"Bite","level":3} gives Name="Bite" and Level=3, and leaving out "level" throws.
    /// </summary>
    public Skills(JSONNode _buf) 
    {
        { if(!_buf["name"].IsString) { throw new Luban.SerializationException(); }  Name = (string)_buf["name"];  }
        { if(!_buf["level"].IsNumber) { throw new Luban.SerializationException(); }  Level = (int)_buf["level"];  }
    }

    /// <summary>
    /// Called by Pet's constructor for each "battle_skill" element that passed IsObject.
    /// </summary>
    public static Skills DeserializeSkills(JSONNode _buf)
    {
        return new cfg.pet.Skills(_buf);
    }

    /// <summary>
    /// 技能名称
    /// </summary>
    public readonly string Name;
    /// <summary>
    /// 技能等级
    /// </summary>
    public readonly int Level;
    
    public const int __ID__ = -2042646511;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Empty. The skill name is not resolved against any table here.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Prints "{ name:...,level:...,}", and Pet's dump includes this text for each of its battle
    /// skills.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "name:" + Name + ","
        + "level:" + Level + ","
        + "}";
    }
}

}
