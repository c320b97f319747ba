/*
 * Shared game enumerations for containers, crafting, pet location and work, player actions, hourly
 * time windows, weekdays and wishing results.
 */
using System;

namespace Torvibex
{
    public enum ContainerType
    {
        Bag = 0,
        Warehouse = 1,
        Wild = 2,
        ShortcutBar = 3,
        SellCrate = 4,
        AutomaticFeeder = 5,
        /// <summary>
        /// BARREL and EDGE are aliases with the values of SellCrate (4) and Wild (2), so each
        /// compares equal to its target.
        /// </summary>
        BARREL = SellCrate, // 售货箱
        EDGE = Wild, // 场景/模拟等非玩家持有的容器
    }

    public enum CraftState
    {
        Idle = 0,
        Working = 1,
        Finish = 2,
    }

    public enum LocationStatus
    {
        Stored = 0,
        WorkInBase = 1,
        WithPlayer = 2,
        InBreed = 3,
        Ferine = 4,
        Pointer = 5,
    }

    public enum PetWorkState
    {
        Idle = 0,
        GoToWorkPosition = 1,
        Working = 2,
        GoToSleep = 3,
        MovingItem = 4,
        Sleep = 5,
        GoEatFood = 6,
    }

    public enum PlayerStatus
    {
        Idle = 0,
        Move = 1,
        Work = 2,
        Collect = 3,
        Eat = 4,
        Interact = 5,
        Cancel = 6,
    }

    /// <summary>
    /// Each hour has its own bit, from 1 for 00–01 up to 8388608 for 23–00. Any set of hours
    /// therefore fits in one int and can be tested with a bitwise AND.
    /// </summary>
    [Flags]
    public enum TimeRange
    {
        None = 0,
        Hour_00_01 = 1,
        Hour_01_02 = 2,
        Hour_02_03 = 4,
        Hour_03_04 = 8,
        Hour_04_05 = 16,
        Hour_05_06 = 32,
        Hour_06_07 = 64,
        Hour_07_08 = 128,
        Hour_08_09 = 256,
        Hour_09_10 = 512,
        Hour_10_11 = 1024,
        Hour_11_12 = 2048,
        Hour_12_13 = 4096,
        Hour_13_14 = 8192,
        Hour_14_15 = 16384,
        Hour_15_16 = 32768,
        Hour_16_17 = 65536,
        Hour_17_18 = 131072,
        Hour_18_19 = 262144,
        Hour_19_20 = 524288,
        Hour_20_21 = 1048576,
        Hour_21_22 = 2097152,
        Hour_22_23 = 4194304,
        Hour_23_00 = 8388608,
        /// <summary>
        /// PetSleep covers thirteen hours, 18:00 through 07:00.
        /// </summary>
        PetSleep = Hour_00_01 | Hour_01_02 | Hour_02_03 | Hour_03_04 | Hour_04_05 | Hour_05_06 | Hour_06_07 |
                   Hour_18_19 | Hour_19_20 | Hour_20_21 | Hour_21_22 | Hour_22_23 | Hour_23_00,
        /// <summary>
        /// Station_Work covers nine hours, 09:00 to 18:00.
        /// </summary>
        Station_Work = Hour_09_10 | Hour_10_11 | Hour_11_12 | Hour_12_13 | Hour_13_14 | Hour_14_15 | Hour_15_16 |
                       Hour_16_17 | Hour_17_18,
        /// <summary>
        /// Station_Sleep is the complement of Station_Work: its fifteen hours plus those nine give
        /// all 24 bits, so every hour is in exactly one of the two.
        /// </summary>
        Station_Sleep = Hour_00_01 | Hour_01_02 | Hour_02_03 | Hour_03_04 | Hour_04_05 | Hour_05_06 | Hour_06_07 |
                        Hour_07_08 | Hour_08_09 | Hour_18_19 | Hour_19_20 | Hour_20_21 | Hour_21_22 | Hour_22_23 |
                        Hour_23_00,
    }

    public enum WeekType
    {
        /// <summary>
        /// Numbered like System.DayOfWeek, with Sunday as 0.
        /// </summary>
        Sun = 0,
        Mon = 1,
        Tue = 2,
        Wed = 3,
        Thu = 4,
        Fri = 5,
        Sat = 6,
    }

    public enum WishingResult
    {
        NotEnoughMoney = 0,
        GotReward = 1,
        TriggerBattle = 2,
        NothingHappened = 3,
    }
}
