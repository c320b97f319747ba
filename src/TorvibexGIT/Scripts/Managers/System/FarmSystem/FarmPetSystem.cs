/*
 * Declares event payloads for farm pets: a new pet by config ID, a status change by pet ID, and a
 * finished phase with its (item, count) pairs and drop position.
 */
using UnityEngine;
using System.Collections.Generic;
using QFramework;

namespace Torvibex
{
    public class AddFarmPetEvent
    {
        public int PetConfigID;
    }
    
    public class FarmPetStatusChangeEvent
    {
        public string FarmPetId;
    }
    
    public class FarmPhaseCompleteEvent
    {
        public string FarmPetId;

        public List<(int, int)> Items;

        public Vector3 ItemPosition;
    } 
}
