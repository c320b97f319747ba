/*
 * Carries an item ID and count for a mining-item creation event.
 */
using UnityEngine;
using QFramework;

namespace Torvibex
{
    public class CreateMiningItemEvent
    {
        public int ItemID;
        public int Count;
    }
}
