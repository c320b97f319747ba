/*
 * Applies a configured item effect to a pet or to the player, and consumes the item only when the
 * effect succeeds. OnExecute looks up the item's effect row by ItemID and checks that the stack
 * holds at least ExpendEach. It then splits FunctionValue on commas and passes the pieces to one
 * handler chosen by FunctionType. Each handler reads its own argument positions and returns
 * whether the use counts. Pet handlers read the Pet field, which must be set before execution.
 * Timed effects become BuffSystem buffs tagged with the ItemID, so using the same item again
 * refreshes the timer instead of stacking.
 */
using cfg.item;
using QFramework;
using UnityEngine;
using System;

namespace Torvibex
{
    public class Command_UseItem : AbstractCommand<bool>
    {
        /// <summary>
        /// Must be set before execution. Its ItemID selects the effect row and tags any buff
        /// created. Its Count must cover the row's ExpendEach.
        /// </summary>
        public InventoryItemData Item;

        /// <summary>
        /// Target for the Pet* handlers, each of which returns false when it is null. Player
        /// effects ignore it.
        /// </summary>
        public PetData Pet;

        /// <summary>
        /// Cached at the start of OnExecute and used only after a successful effect, to take the
        /// expended count off this stack.
        /// </summary>
        InventorySystem mInventorySystem;

        protected override bool OnExecute()
        {
            mInventorySystem = this.GetSystem<InventorySystem>();

            // An item with no effect row cannot be used; returning here leaves the inventory
            // unchanged.
            if (this.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap.ContainsKey(Item.ItemID) == false) { return false; }
            ItemEffect data = this.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap[Item.ItemID];

            // Example: ExpendEach 2 with Count 1 returns false before any handler runs.
            if (Item.Count < data.ExpendEach) { return false; }

            bool Res = false;
            switch (data.FunctionType)
            {
                case FunctionType.PetRecoverHP:
                    {
                        // RemoveEmptyEntries drops blank pieces, so a trailing comma as in
                        // "DefaultValue,50," still yields exactly two arguments. Every case splits
                        // FunctionValue the same way.
                        Res = PetRecoverHP(data.FunctionValue.Split(',', StringSplitOptions.RemoveEmptyEntries));
                        break;
                    }
                case FunctionType.PetRecoverSTM:
                    {
                        Res = PetRecoverSTM(data.FunctionValue.Split(',', StringSplitOptions.RemoveEmptyEntries));
                        break;
                    }
                case FunctionType.PetLevelUP:
                    {
                        Res = PetLevelUP(data.FunctionValue.Split(',', StringSplitOptions.RemoveEmptyEntries));
                        break;
                    }
                case FunctionType.PetConditionChange:
                    {
                        Res = PetConditionChange(data.FunctionValue.Split(',', StringSplitOptions.RemoveEmptyEntries));
                        break;
                    }
                case FunctionType.PetBackToLife:
                    {
                        Res = PetBackToLife(data.FunctionValue.Split(',', StringSplitOptions.RemoveEmptyEntries));
                        break;
                    }
                case FunctionType.PetRecoverMood:
                    {
                        Res = PetRecoverMood(data.FunctionValue.Split(',', StringSplitOptions.RemoveEmptyEntries));
                        break;
                    }
                case FunctionType.PetWorkSpeedUp:
                    {
                        Res = PetWorkSpeedUp(data.FunctionValue.Split(',', StringSplitOptions.RemoveEmptyEntries));
                        break;
                    }
                case FunctionType.PetOutPutUp:
                    {
                        Res = PetOutPutUp(data.FunctionValue.Split(',', StringSplitOptions.RemoveEmptyEntries));
                        break;
                    }
                case FunctionType.PlayerRecoverSTM:
                    {
                        Res = PlayerRecoverSTM(data.FunctionValue.Split(',', StringSplitOptions.RemoveEmptyEntries));
                        break;
                    }
                case FunctionType.PlayerKeepRecoverSTM:
                    {
                        Res = PlayerKeepRecoverSTM(data.FunctionValue.Split(',', StringSplitOptions.RemoveEmptyEntries));
                        break;
                    }
                case FunctionType.PlayerSTMExpendDerate:
                    {
                        Res = PlayerSTMExpendDerate(data.FunctionValue.Split(',', StringSplitOptions.RemoveEmptyEntries));
                        break;
                    }
                case FunctionType.PlayerEncounterBattleChange:
                    {
                        Res = PlayerEncounterBattleChange(data.FunctionValue.Split(',', StringSplitOptions.RemoveEmptyEntries));
                        break;
                    }
                case FunctionType.PlayerMoveSpeedUp:
                    {
                        Res = PlayerMoveSpeedUp(data.FunctionValue.Split(',', StringSplitOptions.RemoveEmptyEntries));
                        break;
                    }
                case FunctionType.PlayerWorkSpeedUp:
                    {
                        Res = PlayerWorkSpeedUp(data.FunctionValue.Split(',', StringSplitOptions.RemoveEmptyEntries));
                        break;
                    }
                case FunctionType.UnLockCraft:
                    {
                        Res = UnLockCraft(data.FunctionValue.Split(',', StringSplitOptions.RemoveEmptyEntries));
                        break;
                    }
                case FunctionType.Conversion:
                    {
                        Res = Conversion(data.FunctionValue.Split(',', StringSplitOptions.RemoveEmptyEntries));
                        break;
                    }
                case FunctionType.AcceptQuest:
                    {
                        Res = AcceptQuest(data.FunctionValue.Split(',', StringSplitOptions.RemoveEmptyEntries));

                        break;
                    }
                // FunctionType values with no handler count as failure, so the item is kept.
                default:
                    Res = false;
                    break;
            }

            // Sound, UseItemEvent and the count change happen only on success. The event is sent
            // before the count is lowered.
            if (Res)
            {
                AudioKit.PlaySound(this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[10042].AudioName);
                TypeEventSystem.Global.Send(new UseItemEvent { ItemID = Item.ItemID });
                // Passes a negative delta, so a successful use removes exactly ExpendEach units.
                mInventorySystem.ChangeItemCount(Item, -data.ExpendEach);
            }
            return Res;
        }


        #region 道具可触发的事件

        public bool PetRecoverHP(string[] args)
        {
            //不能使用道具的条件
            if (Pet == null || Pet.CurrentHP <= 0) { return false; }

            // args[0] must be a ValueSourceComposeType name, or Enum.Parse throws. args[1] is
            // divided by 100.
            cfg.pet.ValueSourceComposeType Type = Enum.Parse<cfg.pet.ValueSourceComposeType>(args[0]);
            float Value = float.Parse(args[1]) / 100;

            // DefaultValue adds Value as is, so "DefaultValue,500" heals 5. SelfHpPercentValue
            // scales by max HP, so "SelfHpPercentValue,30" on max HP 200 gives 60. Any other type
            // leaves 0, yet the method still returns true.
            float AddU = 0;
            switch (Type)
            {
                case cfg.pet.ValueSourceComposeType.DefaultValue:
                    {
                        AddU = AddU + Value;
                        break;
                    }
                case cfg.pet.ValueSourceComposeType.SelfHpPercentValue:
                    {
                        AddU = AddU + Value * Pet.GetAttr_HP();
                        break;
                    }
            }

            // The gain is rounded and then clamped to the missing HP. Example: max 200, current
            // 180, gain 60 clamps to 20 and ends at 200.
            Pet.CurrentHP += Mathf.Clamp(Mathf.RoundToInt(AddU), 0, Pet.GetAttr_HP() - Pet.CurrentHP);

            return true;
        }

        public bool PetRecoverSTM(string[] args)
        {
            //不能使用道具的条件
            if (Pet == null || Pet.CurrentHP <= 0) { return false; }

            cfg.pet.ValueSourceComposeType Type = Enum.Parse<cfg.pet.ValueSourceComposeType>(args[0]);
            float Value = float.Parse(args[1]) / 100;

            float AddU = 0;
            switch (Type)
            {
                case cfg.pet.ValueSourceComposeType.DefaultValue:
                    {
                        AddU = AddU + Value;
                        break;
                    }
                case cfg.pet.ValueSourceComposeType.SelfStmPercentValue:
                    {
                        // Same formula as the HP version, but scaled by max STM. Example:
                        // "SelfStmPercentValue,50" with max STM 80 adds 40, then clamps to the
                        // room left below max.
                        AddU = AddU + Value * Pet.GetAttr_STM();
                        break;
                    }
            }

            Pet.CurrentSTM += Mathf.Clamp(Mathf.RoundToInt(AddU), 0, Pet.GetAttr_STM() - Pet.CurrentSTM);

            return true;
        }


        /// <summary>
        /// 参数1 等级差
        /// </summary>
        public bool PetLevelUP(string[] args)
        {
            Debug.Log(1);
            //不能使用道具的条件
            if (Pet == null) { return false; }
            Debug.Log(2);
            // args[0] is a signed level delta added with no range check. Example: "3" takes level
            // 10 to 13. Only a null pet is rejected, so a fainted pet can still gain levels.
            int Value = int.Parse(args[0]);

            Pet.Level += Value;

            return true;
        }


        /// <summary>
        /// 参数1：异常状态
        /// 参数2：概率，负数为解除，正数为附加
        /// 参数3：生效回合
        /// </summary>
        public bool PetConditionChange(string[] args)
        {
            //不能使用道具的条件
            if (Pet == null || Pet.CurrentHP <= 0) { return false; }

            // args[0] names a ConditionsType, args[1] is a probability in [-1, 1] whose sign picks
            // cure or inflict, and args[2] is the number of rounds.
            cfg.pet.ConditionsType Condition = Enum.Parse<cfg.pet.ConditionsType>(args[0]);
            float Correction = float.Parse(args[1]);
            int BuffRound = int.Parse(args[2]);



            // A cure applies only when the pet has that exact condition. Random.Range(-1, 0)
            // exceeds Correction with probability equal to its magnitude; -0.3 cures about 30% of
            // the time. A failed roll still returns true, so the item is consumed.
            if (Correction < 0 && Pet.Condition == (int)Condition)
            {
                if (UnityEngine.Random.Range(-1f, 0) > Correction)
                {
                    Pet.SetConditions(0);
                    Pet.ConditionRoundCount = 0;
                }
            }
            else if (Correction > 0 && UnityEngine.Random.Range(0f, 1f) <= Correction)
            {
                // A positive Correction of 0.6 passes the roll about 60% of the time. A pet that
                // already has a condition can only be given Asleep on top of it.
                if (Pet.Condition != 0 && Condition != cfg.pet.ConditionsType.Asleep) { return false; }
            
                // A pet whose Condition is 6 cannot be put to sleep.
                if (Pet.Condition == 6 && Condition == cfg.pet.ConditionsType.Asleep){ return false; }

                Pet.GetElement(out var elements);

                if (Condition == cfg.pet.ConditionsType.Paralyzed)
                {
                    // Paralyzed is refused if any of the pet's elements has the Electric flag bit
                    // set.
                    if (elements.FindIndex(d => (d & cfg.pet.Element.Electric) != 0) != -1) { return false; }
                }
            

                // The new condition replaces the old one, and the round counter restarts at
                // args[2].
                Pet.SetConditions((int)Condition);
                Pet.ConditionRoundCount = BuffRound;
            }
            // Reached after any failed roll, and also when Correction is 0, so the item is
            // consumed without a change.
            return true;
        }


        /// <summary>
        /// 参数1：计算方式
        /// 参数2：回复数值
        /// </summary>
        public bool PetBackToLife(string[] args)
        {
            //不能使用道具的条件
            if (Pet == null || Pet.CurrentHP > 0) { return false; }

            // Only pets at 0 HP or below qualify. The amount uses the same rules as PetRecoverHP.
            // Example: "SelfHpPercentValue,50" with max HP 150 revives at 75.
            cfg.pet.ValueSourceComposeType Type =Enum.Parse<cfg.pet.ValueSourceComposeType>(args[0]);
            float Value = float.Parse(args[1]) / 100;

            float AddU = 0;
            switch (Type)
            {
                case cfg.pet.ValueSourceComposeType.DefaultValue:
                    {
                        AddU = AddU + Value;
                        break;
                    }
                case cfg.pet.ValueSourceComposeType.SelfHpPercentValue:
                    {
                        AddU = AddU + Value * Pet.GetAttr_HP();
                        break;
                    }
            }

            // With an unhandled compose type the gain is 0, so the pet stays at 0 HP while the
            // item is still consumed.
            Pet.CurrentHP += Mathf.Clamp(Mathf.RoundToInt(AddU), 0, Pet.GetAttr_HP() - Pet.CurrentHP);
            return true;
        }

        /// <summary>
        /// 按心情上限的百分比恢复目标宠物心情值
        /// </summary>
        public bool PetRecoverMood(string[] args)
        {
            //不能使用道具的条件
            if (Pet == null || Pet.CurrentHP < 0) { return false; }

            // args[0] is a percent of the mood cap. Example: cap 80 and "25" add 20, clamped to
            // the room left below the cap. Mood is a float, so no rounding is done.
            float Value = float.Parse(args[0]) / 100;
            float Add = Mathf.Clamp(Pet.GetMoodMax() * Value, 0, Pet.GetMoodMax() - Pet.CurrentMood);

            Pet.CurrentMood += Add;

            return true;
        }

        /// <summary>
        /// 参数1 : 加成系数 
        /// 参数2 : 加成持续时间
        /// </summary>
        public bool PetWorkSpeedUp(string[] args)
        {
            //不能使用道具的条件
            if (Pet == null || Pet.CurrentHP < 0) { return false; }

            // args[0] percent becomes a fraction ("20" gives 0.2). args[1] is stored as the buff's
            // RemainingTime.
            float Correction = float.Parse(args[0]) / 100;
            float time = float.Parse(args[1]);

            //如果是同id的buff 则重置buff持续时间
            foreach (var item in this.GetSystem<BuffSystem>().Buffs)
            {
                if (item is PetWorkSpeedUpBuff _buff)
                {
                    // A matching ItemID only refreshes RemainingTime. The existing Correction and
                    // PetID are kept even when this use targets another pet.
                    if (_buff.ItemID == Item.ItemID)
                    {
                        _buff.RemainingTime = time;
                        return true;
                    }
                }
            }

            PetWorkSpeedUpBuff buff = new PetWorkSpeedUpBuff();
            // A new buff records the target pet's ID.
            buff.PetID = Pet.ID;
            buff.RemainingTime = time;
            buff.Correction = Correction;
            buff.ItemID = Item.ItemID;

            this.GetSystem<BuffSystem>().AddBuff(buff);


            return true;
        }



        /// <summary>
        /// 参数1 : 加成系数 
        /// 参数2 : 加成持续时间
        /// </summary>
        public bool PetOutPutUp(string[] args)
        {
            //不能使用道具的条件
            if (Pet == null || Pet.CurrentHP < 0) { return false; }

            // Same parsing as PetWorkSpeedUp: percent to fraction, then duration.
            float Correction = float.Parse(args[0]) / 100;
            float time = float.Parse(args[1]);

            //如果是同id的buff 则重置buff持续时间
            foreach (var item in this.GetSystem<BuffSystem>().Buffs)
            {
                if (item is PetOutPutUpBuff _buff)
                {
                    // Reusing the item while its buff exists only resets the timer.
                    if (_buff.ItemID == Item.ItemID)
                    {
                        _buff.RemainingTime = time;
                        return true;
                    }
                }
            }

            PetOutPutUpBuff buff = new PetOutPutUpBuff();
            buff.PetID = Pet.ID;
            buff.RemainingTime = time;
            buff.Correction = Correction;
            buff.ItemID = Item.ItemID;

            this.GetSystem<BuffSystem>().AddBuff(buff);

            return true;
        }

        /// <summary>
        /// 参数1： 计算方式
        /// 参数2：加成数值
        /// </summary>
        public bool PlayerRecoverSTM(string[] args)
        {
            // Player handlers take no pet, so they fail only by throwing on bad arguments.
            PlayerModel playerModel = this.GetModel<PlayerModel>();

            cfg.pet.ValueSourceComposeType Type = Enum.Parse<cfg.pet.ValueSourceComposeType>(args[0]);
            float Value = float.Parse(args[1]) / 100;

            float AddU = 0;
            switch (Type)
            {
                case cfg.pet.ValueSourceComposeType.DefaultValue:
                    {
                        AddU = AddU + Value;
                        break;
                    }
                case cfg.pet.ValueSourceComposeType.SelfStmPercentValue:
                    {
                        // SelfStmPercentValue scales by PlayerMaxSTM. Example:
                        // "SelfStmPercentValue,25" with max 120 gives 30.
                        AddU = AddU + Value * playerModel.PlayerMaxSTM;
                        break;
                    }
            }

            // The computed amount goes to Command_SetPlayerCurSTM with no capping done here.
            this.SendCommand(new Command_SetPlayerCurSTM { Value = AddU});

            return true;
        }

        /// <summary>
        /// 参数1： 总回复量
        /// 参数2：持续时间
        /// </summary>
        public bool PlayerKeepRecoverSTM(string[] args)
        {
            // Unlike the other buff handlers, args[0] is used as is, not divided by 100.
            float correction = float.Parse(args[0]);
            float time = float.Parse(args[1]);


            //如果是同id的buff 则重置buff
            foreach (var item in this.GetSystem<BuffSystem>().Buffs)
            {
                if (item is PlayerKeepRecoverSTMBuff _buff)
                {
                    if (_buff.ItemID == Item.ItemID)
                    {
                        _buff.RemainingTime = time;
                        return true;
                    }
                }
            }

            // Player buffs carry no PetID, only the ItemID used for refreshing.
            PlayerKeepRecoverSTMBuff buff = new PlayerKeepRecoverSTMBuff();

            buff.RemainingTime = time;
            buff.Correction = correction;
            buff.ItemID = Item.ItemID;

            this.GetSystem<BuffSystem>().AddBuff(buff);

            return true;
        }

        /// <summary>
        /// 参数1 ： 体力消耗修正，百分比
        /// 参数2 :  持续时间
        /// </summary>
        public bool PlayerSTMExpendDerate(string[] args)
        {
            // args[0] percent becomes a fraction ("15" gives 0.15), stored as the buff's
            // Correction.
            float correction = float.Parse(args[0]) / 100;
            float time = float.Parse(args[1]);

            //如果是同id的buff 则重置buff
            foreach (var item in this.GetSystem<BuffSystem>().Buffs)
            {
                if (item is PlayerSTMExpendDerateBuff _buff)
                {
                    if (_buff.ItemID == Item.ItemID)
                    {
                        _buff.RemainingTime = time;
                        return true;
                    }
                }
            }

            PlayerSTMExpendDerateBuff buff = new PlayerSTMExpendDerateBuff();

            buff.RemainingTime = time;
            buff.Correction = correction;
            buff.ItemID = Item.ItemID;

            this.GetSystem<BuffSystem>().AddBuff(buff);

            return true;
        }

        /// <summary>
        /// 参数1 ： 野生对战率修正，百分比
        /// 参数2 :  持续时间
        /// </summary>
        public bool PlayerEncounterBattleChange(string[] args)
        {
            // args[0] percent becomes a fraction stored as Correction; args[1] is the duration.
            float correction = float.Parse(args[0]) / 100;
            float time = float.Parse(args[1]);

            //如果是同id的buff 则重置buff
            foreach (var item in this.GetSystem<BuffSystem>().Buffs)
            {
                if (item is PlayerEncounterBattleChangeBuff _buff)
                {
                    if (_buff.ItemID == Item.ItemID)
                    {
                        _buff.RemainingTime = time;
                        return true;
                    }
                }
            }

            PlayerEncounterBattleChangeBuff buff = new PlayerEncounterBattleChangeBuff();

            buff.RemainingTime = time;
            buff.Correction = correction;
            buff.ItemID = Item.ItemID;

            this.GetSystem<BuffSystem>().AddBuff(buff);

            return true;
        }

        /// <summary>
        /// 参数1 ： 搬运速度修正，百分比
        /// 参数2 :  持续时间
        /// </summary>
        public bool PlayerMoveSpeedUp(string[] args)
        {
            // Same percent and duration parsing; the buff type is PlayerMoveSpeedUpValueBuff.
            float correction = float.Parse(args[0]) / 100;
            float time = float.Parse(args[1]);

            //如果是同id的buff 则重置buff
            foreach (var item in this.GetSystem<BuffSystem>().Buffs)
            {
                if (item is PlayerMoveSpeedUpValueBuff _buff)
                {
                    if (_buff.ItemID == Item.ItemID)
                    {
                        _buff.RemainingTime = time;
                        return true;
                    }
                }
            }

            PlayerMoveSpeedUpValueBuff buff = new PlayerMoveSpeedUpValueBuff();

            buff.RemainingTime = time;
            buff.Correction = correction;
            buff.ItemID = Item.ItemID;

            this.GetSystem<BuffSystem>().AddBuff(buff);

            return true;
        }

        /// <summary>
        /// 参数1 ： 工作速度修正，百分比
        /// 参数2 :  持续时间
        /// </summary>
        public bool PlayerWorkSpeedUp(string[] args)
        {
            // Same percent and duration parsing; refresh-or-add works as in the other buff
            // handlers.
            float correction = float.Parse(args[0]) / 100;
            float time = float.Parse(args[1]);

            //如果是同id的buff 则重置buff
            foreach (var item in this.GetSystem<BuffSystem>().Buffs)
            {
                if (item is PlayerWorkSpeedUpBuff _buff)
                {
                    if (_buff.ItemID == Item.ItemID)
                    {
                        _buff.RemainingTime = time;
                        return true;
                    }
                }
            }

            PlayerWorkSpeedUpBuff buff = new PlayerWorkSpeedUpBuff();

            buff.RemainingTime = time;
            buff.Correction = correction;
            buff.ItemID = Item.ItemID;

            this.GetSystem<BuffSystem>().AddBuff(buff);

            return true;
        }

        public bool UnLockCraft(string[] args)
        {
            // args[0] is the craft ID. Success is reported whatever the command does.
            this.SendCommand(new Command_UnLockCraft { CraftID = int.Parse(args[0]) });

            return true;
        }

        /// <summary>
        /// 转换道具，转换成指定数量的指定道具
        /// </summary>
        public bool Conversion(string[] args)
        {
            // The item used up is the one whose ExpendEach OnExecute removes afterwards. Here only
            // to_amount of to_itemId are added to the bag.
            int from_itemId = int.Parse(args[0]);
            int to_itemId = int.Parse(args[1]);
            int to_amount = int.Parse(args[2]);

            this.SendCommand(new Command_AddInventoryIntoBag { ItemID = to_itemId, Count = to_amount});

            return true;
        }
        /// <summary>
        /// 参数1：任务ID
        /// 参数2：对话ID
        /// </summary>
        public bool AcceptQuest(string[] args)
        {
            // args[0] is the quest ID and args[1] the dialogue ID; both must parse as integers.
            int questId = int.Parse(args[0]);

            int dialogueId = int.Parse(args[1]);

            // The quest giver is taken as the first Speaker of that dialogue row.
            int npcId = this.GetModel<ConfigModel>().GetTable().TBDialogue.Get(dialogueId).Speaker[0];

            //无视条件强制接取
            this.SendCommand(new Command_AcceptQuest { QuestID = questId , NpcID = npcId , ForceActivation = true});


            // The escape menu is closed before the quest dialogue opens, once the quest has been
            // force-accepted.
            UIKit.ClosePanel<UIEscMenuPanel>();

            UIKit.OpenPanel<UIDialoguePanel>(new UIDialoguePanelData() { DialogueID = dialogueId});

            return true;
        }
        #endregion
    }
}
