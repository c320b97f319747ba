/*
 * Keeps the list of active buffs, applying each effect when it is added and undoing it when it is
 * removed. AddBuffEvent or RemoveBuffEvent is sent globally after every change.
 * UpdateBuffRemainingTime advances buffs by Time.deltaTime, so it must be called once per frame.
 */
using System.Collections.Generic;
using QFramework;
using UnityEngine;

namespace Torvibex
{
    public class AddBuffEvent
    {

    }
    public class RemoveBuffEvent
    {

    }
    public class BuffSystem : AbstractSystem
    {
        public List<BuffBase> Buffs = new List<BuffBase>();
        protected override void OnInit()
        {

        }
        /// <summary>
        /// Init empties the list without calling RemoveEffect and sends no events, unlike
        /// ClearAllBuff.
        /// </summary>
        public void Init()
        {
            Buffs.Clear();
        }
        public void UpdateBuffRemainingTime()
        {
            // Iterating backwards lets RemoveAt run inside the loop without skipping the next
            // buff.
            for (int i = Buffs.Count - 1; i >= 0; i--)
            {
                if (Buffs[i].UpDateRemainingTime(Time.deltaTime))
                {
                    //执行buff移除
                    Buffs[i].RemoveEffect();
                    Buffs.RemoveAt(i);
                    TypeEventSystem.Global.Send<RemoveBuffEvent>();
                }
            }
        }
        public void AddBuff(BuffBase buffBase)
        {
            buffBase.ApplyEffect();
            Buffs.Add(buffBase);
            TypeEventSystem.Global.Send<AddBuffEvent>();

        }
        public void ClearAllBuff()
        {
            for (int i = Buffs.Count - 1; i >= 0; i--)
            {
                Buffs[i].RemoveEffect();
                Buffs.RemoveAt(i);
                TypeEventSystem.Global.Send<RemoveBuffEvent>();
            }
        }
    }
}
