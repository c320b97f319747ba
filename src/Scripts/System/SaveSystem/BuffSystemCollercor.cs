/*
 * Saves and restores the buff list of a BuffSystem for the save system. Collect copies the
 * system's current buff references into Buffs. Apply replaces the system's list with the saved one
 * and then calls ApplyEffect on each buff.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Torvibex
{
    public class BuffSystemCollercor : CollectorBase
    {
        [System.NonSerialized]
        private BuffSystem mBuffSystem;

        /// <summary>
        /// TypeNameHandling.Auto makes Json.NET write a $type entry for buffs whose runtime type
        /// differs from BuffBase, so subclasses come back as their concrete type.
        /// </summary>
        [JsonProperty(TypeNameHandling = TypeNameHandling.Auto)]
        public List<BuffBase> Buffs = new List<BuffBase>();

        public BuffSystemCollercor(BuffSystem buffSystem) { mBuffSystem = buffSystem; }

        public override void Collect()
        {
            Buffs.Clear();
            foreach (var buff in mBuffSystem.Buffs) { Buffs.Add(buff); }
        }

        public override void Apply()
        {
            mBuffSystem.Buffs.Clear();
            foreach (var buff in Buffs) { mBuffSystem.Buffs.Add(buff); }
            // Walking from the end means a removal during ApplyEffect does not shift the entries
            // still to be visited.
            for (int i = mBuffSystem.Buffs.Count - 1; i >= 0; i--)
            {
                mBuffSystem.Buffs[i].ApplyEffect();
            }
        }

        public override void CopyFrom(CollectorBase source)
        {
            // Takes the source's list by reference, so a later Collect on either collector clears
            // the list both hold. A source of any other collector type is ignored.
            if (source is BuffSystemCollercor typedSource) { Buffs = typedSource.Buffs; }
        }
    }
}
