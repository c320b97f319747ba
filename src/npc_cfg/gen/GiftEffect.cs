/*
 * Reads one gift-effect row, made of an item id, an effect string and a dialogue id, from a JSON
 * object into read-only fields. NpcGift builds its list of effects from these.
 */
using Luban;
using SimpleJSON;


namespace cfg.npc
{
public sealed class GiftEffect :  Luban.BeanBase 
{
    public GiftEffect(JSONNode _buf) 
    {
        if(!_buf["item_id"].IsNumber) throw new SerializationException(); ItemId = (int)_buf["item_id"];
        // EffectStr keeps the raw string. Nothing in this class parses or checks its contents.
        if(!_buf["effect_str"].IsString) throw new SerializationException(); EffectStr = (string)_buf["effect_str"];
        if(!_buf["dialogue_id"].IsNumber) throw new SerializationException(); DialogueId = (int)_buf["dialogue_id"];
    }

    public static GiftEffect DeserializeGiftEffect(JSONNode _buf)
    {
        return new GiftEffect(_buf);
    }

    public readonly int ItemId;
    public readonly string EffectStr;
    public readonly int DialogueId;
   

    public const int __ID__ = -1989094354;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// No field points into another table, so there is nothing to link and tables is not used.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "itemId:" + ItemId + ","
        + "effectStr:" + EffectStr + ","
        + "dialogueId:" + DialogueId + ","
        + "}";
    }
}

}
