/*
 * Copies the pet system's PetData collection into a serializable list and back. Collect replaces
 * the list with the system's current entries in enumeration order. Apply clears the system's
 * collection and adds each saved entry in list order. CopyFrom adopts another pet collector's list
 * by reference, so the two collectors share it afterwards.
 */
using System;
using System.Collections.Generic;
using QFramework;

namespace Torvibex
{
    [Serializable]
    public class PetSystemCollector : CollectorBase
    {
        [NonSerialized]
        PetSystem mPetSystem;
        public List<PetData> PetData = new List<PetData>();

        public PetSystemCollector (PetSystem petSystem)
        {
            mPetSystem = petSystem;
        }

        public override void Collect()
        {
            PetData.Clear();
            foreach (var petData in mPetSystem.PetData)
            {
                PetData.Add(petData);
            }
        }

        public override void Apply()
        {
            mPetSystem.PetData.Clear();
            for (int i = 0; i < PetData.Count; i++)
            {
                mPetSystem.PetData.Add(PetData[i]);
            }
        }

        public override void CopyFrom(CollectorBase source)
        {
            var target = source as PetSystemCollector;
            if(target != null)
            {
                PetData = target.PetData;
            }
        }
    }
}
