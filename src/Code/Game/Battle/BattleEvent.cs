// ==================== 战斗事件定义 ====================
using System.Collections.Generic;
using UnityEngine;

namespace Torvibex
{
    // ==================== 战斗系统核心事件 ====================
    // 继续下一个战斗动作
    public class ContinueEvent
    {
        public string Keyword;
    }

    // 战斗开始 -> 准备战场
    public class BattleStartEvent
    {
    }

    // ==================== 战斗系统 <-> 表现层 表现层事件 ====================

    // 表现层 宝可梦体力变化事件
    public class PetStaminaUpdateEvent
    {
        public string PetId;
        public float UpdateValue;
    }

    // 表现层 宝可梦生命值变化事件
    public class PetHpUpdateEvent
    {
        public string PetId;
        public float UpdateValue;
    }

    // 表现层 宝可梦动作动画事件
    public class PetActionAnimationEvent
    {
        // 宝可梦id
        public string PetId;
        // 动画名称
        public string AnimationName;
    }

    // 表现层 伤害文本事件
    public class DamageTextEffectEvent
    {
        // 宝可梦id
        public string PetId;
        // 文本框文本
        public string Text;
        // 文本框颜色
        public Color Color;
        // 文本框大小
        public float Size;
    }

    // 表现层 宝可梦动作特效
    public class PetActionEffectEvent
    {
        // 宝可梦id
        public string PetId;
        // 特效名称
        public string EffectName;
    }

    // 表现层 宝可梦登场事件
    public class SummonPetEvent
    {
        public TeamType Team;
        public int Index;
    }

    // 表现层 宝可梦捕捉事件
    public class CapturePetEvent
    {
        public bool[] CaptureResult;
    }

    // 表现层 宝可梦收回事件
    public class CallBackPetEvent
    {
        public TeamType Team;
    }

    // 表现层 显示战斗描述信息
    public class ShowBattleMsgEvent
    {
        public string Str;
    }

    // 表现层 宝可梦获取经验事件
    public class PetGetExpEvent
    {
        // ( 宝可梦, 获取经验, 与升级所需经验差之成功 )
        public List<(BattlePetData Pet, int oldExp, int Level)> Infos;
    }

    // 表现层 宝可梦升级事件
    public class PetLevelUpEvent
    {
        // 升级的宝可梦
        public BattlePetData Pet;
        // 升级的级数 -1为一级也没有升
        public int LevelUpCount;
    }

    // 玩家回合事件
    public class PlayerTurnEvent
    {
    }

    // 新回合 -> 开始回合
    public class NextRoundStartEvent
    {
    }

    // 逃离事件
    public class FleeEvent
    {
    }
}
