/*
 * Deserializes one gift row for an NPC: ids, a list of GiftEffect entries, a threshold string and
 * a shop id. Each field's JSON type is checked and a mismatch throws SerializationException. The
 * effect list keeps source order, and ResolveRef forwards the tables object to each effect.
 */
using System;
using System.Collections.Generic;
using Luban;
using SimpleJSON;


namespace cfg.npc
{

public sealed class NpcGift :  Luban.BeanBase 
{
    public NpcGift(JSONNode _buf) 
    {
        if(!_buf["id"].IsNumber) throw new SerializationException(); Id = (int)_buf["id"];
        // The default dialogue id is read as a plain integer.
        if(!_buf["default_dialogue_id"].IsNumber) throw new SerializationException(); DefaultDialogueId = (int)_buf["default_dialogue_id"];
        { if(!_buf["gift_effect"].IsArray) throw new SerializationException(); var __json0 = _buf["gift_effect"].AsArray; GiftEffect = new System.Collections.Generic.List<cfg.npc.GiftEffect>(__json0.Count); foreach(JSONNode __e0 in __json0.Children) { cfg.npc.GiftEffect __v0; { if(!__e0.IsObject) throw new SerializationException(); __v0 = cfg.npc.GiftEffect.DeserializeGiftEffect(__e0); }  GiftEffect.Add(__v0); }   }
        // FeelThreshold is kept as a string and is not parsed or range-checked here.
        if(!_buf["feel_threshold"].IsString) throw new SerializationException(); FeelThreshold = (string)_buf["feel_threshold"];
        if(!_buf["personal_shop_id"].IsNumber) throw new SerializationException(); PersonalShopId = (int)_buf["personal_shop_id"];
    }

    public static NpcGift DeserializeNpcGift(JSONNode _buf)
    {
        return new NpcGift(_buf);
    }

    public readonly int Id;
    public readonly int DefaultDialogueId;
    /// <summary>
    /// The list is filled in JSON array order with capacity set to the array length. An empty array
    /// yields an empty list, and a non-object element throws.
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.npc.GiftEffect> GiftEffect;
    public readonly string FeelThreshold;
    public readonly int PersonalShopId;
   

    public const int __ID__ = -1104342652;
    public override int GetTypeId() => __ID__;

    public  void ResolveRef(Tables tables)
    {
        // ResolveRef delegates to every effect. Null entries are skipped by the null-conditional
        // call.
        GiftEffect.ForEach(_e0 => _e0?.ResolveRef(tables));
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "defaultDialogueId:" + DefaultDialogueId + ","
        + "giftEffect:" + Luban.StringUtil.CollectionToString(GiftEffect) + ","
        + "feelThreshold:" + FeelThreshold + ","
        + "personalShopId:" + PersonalShopId + ","
        + "}";
    }
}

}
