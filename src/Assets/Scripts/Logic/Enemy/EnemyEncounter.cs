/*
 * Reads one enemy encounter record from a SimpleJSON object: identity and team name, battle and AI
 * enums, a nested list of team entries, enemy pet ids, a level range, reward and audio ids, scene
 * names and timing, permission flags and numeric corrections. Each value's JSON kind is checked
 * before conversion, and the first mismatch throws Luban.SerializationException. TBEnemyEncounter
 * builds one per row. ResolveRef then passes the shared Tables on to each nested TeamData.
 */
namespace cfg.enemy {
using System;
using Luban;
using System.Collections.Generic;


public sealed class EnemyEncounter :  Luban.BeanBase 
{
    public EnemyEncounter(SimpleJSON.JSONNode _buf) 
    {
        // The id must be a JSON number and becomes TBEnemyEncounter's dictionary key, so it must
        // be unique within the table.
        if(!_buf["id"].IsNumber) { throw new Luban.SerializationException(); }  Id = (int)_buf["id"];
        if(!_buf["enemy_team_name"].IsString) { throw new Luban.SerializationException(); }  EnemyTeamName = (string)_buf["enemy_team_name"];
        // The battle_type and battle_AI_type integers are cast to enums without being checked
        // against their defined members.
        if(!_buf["battle_type"].IsNumber) { throw new Luban.SerializationException(); }  BattleType = (cfg.enemy.BattleType)_buf["battle_type"].AsInt; 
        if(!_buf["battle_AI_type"].IsNumber) { throw new Luban.SerializationException(); }  BattleAIType = (cfg.enemy.BattleAIType)_buf["battle_AI_type"].AsInt; 
        { var __json0 = _buf["team_list"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } TeamList = new System.Collections.Generic.List<cfg.pet.TeamData>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { cfg.pet.TeamData __v0;  if(!__e0.IsObject) { throw new Luban.SerializationException(); }  __v0 = cfg.pet.TeamData.DeserializeTeamData(__e0);  TeamList.Add(__v0); }   }
        { var __json0 = _buf["enemy_pet_id"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } EnemyPetId = new System.Collections.Generic.List<int>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { int __v0;  if(!__e0.IsNumber) { throw new Luban.SerializationException(); }  __v0 = (int)__e0;  EnemyPetId.Add(__v0); }   }
        // min_Level and max_Level are read as independent integers, and no ordering between them
        // is enforced here.
        if(!_buf["min_Level"].IsNumber) { throw new Luban.SerializationException(); }  MinLevel = (int)_buf["min_Level"];
        if(!_buf["max_Level"].IsNumber) { throw new Luban.SerializationException(); }  MaxLevel = (int)_buf["max_Level"];
        // The boolean fields must be JSON true or false; a number such as 1 or a string such as
        // "true" fails IsBoolean and throws.
        if(!_buf["is_repeat"].IsBoolean) { throw new Luban.SerializationException(); }  IsRepeat = (bool)_buf["is_repeat"];
        if(!_buf["game_over"].IsBoolean) { throw new Luban.SerializationException(); }  GameOver = (bool)_buf["game_over"];
        if(!_buf["loss_punishment"].IsBoolean) { throw new Luban.SerializationException(); }  LossPunishment = (bool)_buf["loss_punishment"];
        if(!_buf["reward_id"].IsNumber) { throw new Luban.SerializationException(); }  RewardId = (int)_buf["reward_id"];
        if(!_buf["trigger_audio_id"].IsNumber) { throw new Luban.SerializationException(); }  TriggerAudioId = (int)_buf["trigger_audio_id"];
        if(!_buf["battle_loop_audio_id"].IsNumber) { throw new Luban.SerializationException(); }  BattleLoopAudioId = (int)_buf["battle_loop_audio_id"];
        if(!_buf["loading_animation_name"].IsString) { throw new Luban.SerializationException(); }  LoadingAnimationName = (string)_buf["loading_animation_name"];
        if(!_buf["battle_scene_bg_name"].IsString) { throw new Luban.SerializationException(); }  BattleSceneBgName = (string)_buf["battle_scene_bg_name"];
        // The float fields narrow the JSON number to float, so a value like 0.1 is stored as the
        // nearest float.
        if(!_buf["battle_scene_bg_time"].IsNumber) { throw new Luban.SerializationException(); }  BattleSceneBgTime = (float)_buf["battle_scene_bg_time"];
        if(!_buf["has_summon"].IsBoolean) { throw new Luban.SerializationException(); }  HasSummon = (bool)_buf["has_summon"];
        if(!_buf["npc_id"].IsNumber) { throw new Luban.SerializationException(); }  NpcId = (int)_buf["npc_id"];
        if(!_buf["capture_allow"].IsBoolean) { throw new Luban.SerializationException(); }  CaptureAllow = (bool)_buf["capture_allow"];
        // Keys are case-sensitive and must match exactly: this one is "Run_allow", and the level
        // keys are "min_Level" and "max_Level".
        if(!_buf["Run_allow"].IsBoolean) { throw new Luban.SerializationException(); }  RunAllow = (bool)_buf["Run_allow"];
        if(!_buf["back_groud_ani"].IsBoolean) { throw new Luban.SerializationException(); }  BackGroudAni = (bool)_buf["back_groud_ani"];
        if(!_buf["dynamic_level"].IsBoolean) { throw new Luban.SerializationException(); }  DynamicLevel = (bool)_buf["dynamic_level"];
        if(!_buf["exp_correction"].IsNumber) { throw new Luban.SerializationException(); }  ExpCorrection = (float)_buf["exp_correction"];
        if(!_buf["recovery_hp"].IsNumber) { throw new Luban.SerializationException(); }  RecoveryHp = (float)_buf["recovery_hp"];
    }

    /// <summary>
    /// TBEnemyEncounter calls this for each row. It only wraps the constructor, so it throws the
    /// same exceptions.
    /// </summary>
    public static EnemyEncounter DeserializeEnemyEncounter(SimpleJSON.JSONNode _buf)
    {
        return new cfg.enemy.EnemyEncounter(_buf);
    }

    public readonly int Id;
    public readonly string EnemyTeamName;
    public readonly cfg.enemy.BattleType BattleType;
    public readonly cfg.enemy.BattleAIType BattleAIType;
    /// <summary>
    /// The field is readonly, but the list itself can still be changed by callers.
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.pet.TeamData> TeamList;
    public readonly System.Collections.Generic.List<int> EnemyPetId;
    public readonly int MinLevel;
    public readonly int MaxLevel;
    public readonly bool IsRepeat;
    public readonly bool GameOver;
    public readonly bool LossPunishment;
    public readonly int RewardId;
    public readonly int TriggerAudioId;
    public readonly int BattleLoopAudioId;
    public readonly string LoadingAnimationName;
    public readonly string BattleSceneBgName;
    public readonly float BattleSceneBgTime;
    public readonly bool HasSummon;
    public readonly int NpcId;
    public readonly bool CaptureAllow;
    public readonly bool RunAllow;
    public readonly bool BackGroudAni;
    public readonly bool DynamicLevel;
    public readonly float ExpCorrection;
    public readonly float RecoveryHp;
   
    public const int __ID__ = 2145109457;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Forwards the Tables to every TeamData so they can resolve their own references. The ?. skips
    /// null entries, and an empty TeamList makes this a no-op.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var _e in TeamList) { _e?.ResolveRef(tables); }
    }
    
    public override string ToString()
    {
        // Every field, the last included, ends with a comma. The RunAllow label keeps its capital
        // R, unlike the other labels.
        return "{ "
        + "id:" + Id + ","
        + "enemyTeamName:" + EnemyTeamName + ","
        + "battleType:" + BattleType + ","
        + "battleAIType:" + BattleAIType + ","
        + "teamList:" + Luban.StringUtil.CollectionToString(TeamList) + ","
        + "enemyPetId:" + Luban.StringUtil.CollectionToString(EnemyPetId) + ","
        + "minLevel:" + MinLevel + ","
        + "maxLevel:" + MaxLevel + ","
        + "isRepeat:" + IsRepeat + ","
        + "gameOver:" + GameOver + ","
        + "lossPunishment:" + LossPunishment + ","
        + "rewardId:" + RewardId + ","
        + "triggerAudioId:" + TriggerAudioId + ","
        + "battleLoopAudioId:" + BattleLoopAudioId + ","
        + "loadingAnimationName:" + LoadingAnimationName + ","
        + "battleSceneBgName:" + BattleSceneBgName + ","
        + "battleSceneBgTime:" + BattleSceneBgTime + ","
        + "hasSummon:" + HasSummon + ","
        + "npcId:" + NpcId + ","
        + "captureAllow:" + CaptureAllow + ","
        + "RunAllow:" + RunAllow + ","
        + "backGroudAni:" + BackGroudAni + ","
        + "dynamicLevel:" + DynamicLevel + ","
        + "expCorrection:" + ExpCorrection + ","
        + "recoveryHp:" + RecoveryHp + ","
        + "}";
    }
}
}
