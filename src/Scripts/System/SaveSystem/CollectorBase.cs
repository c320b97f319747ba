/*
 * Abstract contract for save collectors: Collect reads live state, Apply writes it back, and
 * CopyFrom takes another collector's saved data.
 */
using System;
using Newtonsoft.Json;

namespace Torvibex
{
    [Serializable]
    [JsonObject(ItemTypeNameHandling = TypeNameHandling.Auto)]
    public abstract class CollectorBase
    {
        public abstract void Collect();

        public abstract void Apply();
    
        public abstract void CopyFrom(CollectorBase source);

    }
}
