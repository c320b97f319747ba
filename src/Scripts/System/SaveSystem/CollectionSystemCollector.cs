/*
 * Mirrors the collection records of a CollectionSystem for saving. Collect empties its own list
 * and refills it with the system's records. Apply does the reverse into the system's list. Both
 * directions move references, so the record objects are shared rather than cloned.
 */
using System;
using System.Collections.Generic;

namespace Torvibex
{
    [Serializable]
    public class CollectionSystemCollector : CollectorBase
    {
        [System.NonSerialized]
        private CollectionSystem mCollectionSystem;

        /// <summary>
        /// Public and not marked NonSerialized, so this list is the data that gets saved.
        /// </summary>
        public List<CollectionRecord> mCollectionRecords = new List<CollectionRecord>();

        public CollectionSystemCollector(CollectionSystem collectionSystem)
        {
            mCollectionSystem = collectionSystem;
        }

        public override void Collect()
        {
            mCollectionRecords.Clear();
            foreach (var collectionRecord in mCollectionSystem.mCollectionRecords)
            {
                mCollectionRecords.Add(collectionRecord);
            }
        }

        public override void Apply()
        {
            // The system's list is cleared first, so records not present in the saved list are
            // dropped, and an empty saved list leaves the system with none.
            mCollectionSystem.mCollectionRecords.Clear();
            foreach (var collectionRecord in mCollectionRecords)
            {
                mCollectionSystem.mCollectionRecords.Add(collectionRecord);
            }
        }

        public override void CopyFrom(CollectorBase source)
        {
            if (source is CollectionSystemCollector typedSource)
            {
                // Adopts the source list object itself; Collect on either collector afterwards
                // clears it for both.
                mCollectionRecords = typedSource.mCollectionRecords;
            }
        }
    }
}
