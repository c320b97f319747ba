using System.Collections.Generic;
using UnityEngine;

namespace Torvibex
{
    [System.Serializable]
    public class PlotActionData
    {
        [Header("基础设置")] public ActionType Type;
        public float WaitDuration; //停顿等待时间
        public string EmojiName;
        public Vector3 TargetPosition; //移动目标位置
        public float MoveSpeed; //移动速度
        public string SpeakText; //说话内容
        public string TipsText; //Tips文本
        public bool IsWaitAction = true;
        public bool IsActive; //激活状态
        public bool IsFade; //是否淡入淡出
        public GameObject GameObject; //GameObject
        public int ItemID; //物品ID
        public int Count; //数量
        public string Flag; //Flag
        public string Key; //Key
        public string StateValue_String; //状态值_字符串
        public bool StateValue_Bool; //状态值_布尔
        public int StateValue_Int; //状态值_整数
        public float StateValue_Float; //状态值_小数
        [Header("对话配置")] public int DialogueID; //对话ID

        [Header("触发战斗")] public int BattleID; //战斗ID

        [Header("Npc控制配置")] public NPC Npc; //Npc
        public List<NPC> Npcs; //NpcS
        public string Name; //动画名称
        public bool Loop; //是否循环

        [Header("宠物控制配置")] public Pet Pet; //Pet

        public int PetID; //宠物ID
        public int Level; //动物等级

        [Header("UI控制配置")] public string UIName; //UI名称

        [Header("时间控制配置")] public float Time;

        [Header("场景控制配置")] public string SceneName; //传送的场景名称
        public string RoomName; //传送的房间名称

        public enum ActionType
        {
            None, //无
            Dialogue, //播放对话
            Battle, //触发战斗
            NpcControl_Move, //NPC控制（移动）
            NpcControl_Speak, //NPC控制（说话）
            NpcControl_Emoji, //NPC控制（显示表情）
            NpcControl_Active, //NPC控制（激活状态）
            PetControl_Move, //宠物控制（移动）
            PetControl_Emoji, //宠物控制（显示表情）
            PetControl_Active, //宠物控制（激活状态）
            PlayerControl_Move, //玩家控制（移动）
            PlayerControl_Speak, //玩家控制（说话）
            PlayerControl_Emoji, //玩家控制（显示表情）
            UIControl_Open, //UI控制（打开UI）
            UIControl_Close, //UI控制（关闭UI）
            Black_Screen_Transition, //黑屏过渡
            TimeControl, //时间控制
            PlayerControl_Transfer, //玩家传送
            SceneControl_Refresh, //场景控制（刷新场景）
            PlayerControl_Sleep, //玩家睡眠
            Transfer, //传送
            Active, //激活状态
            DropItem, //掉落物品
            SetFlagState_String, //修改Flag状态（字符串）
            SetFlagState_Bool, //修改Flag状态（布尔）
            SetFlagState_Int, //修改Flag状态（整数）
            SetFlagState_Float, //修改Flag状态（小数）
            PetControl_Animation,//宠物控制（播放动画）
            PetControl_Skin,//宠物控制（切换皮肤）
            PlayerControl_Animation,//玩家控制（播放动画）
            PlayerControl_Skin,//玩家控制（切换皮肤）
            Add_Item,//添加物品
            Add_Pet,//添加宠物
            NpcControl_Active_Batch,//NPC控制（批量激活状态）
            NpcControl_Animation,//NPC控制（播放动画）
            SceneControl_Change,//场景控制（切换场景）
            PlayerControl_Display,//玩家显示控制 
        }
    }
}
