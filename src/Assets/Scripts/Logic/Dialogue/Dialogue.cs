/*
 * Builds one read-only dialogue record from a SimpleJSON object node. Each field's JSON kind is
 * checked before it is converted, and the first mismatch throws Luban.SerializationException.
 * Scalar and list fields are filled in declaration order, and TBDialogue reaches the constructor
 * through DeserializeDialogue once per row. The record links to no other table, so ResolveRef has
 * nothing to do, and ToString renders every field as text.
 */
namespace cfg.dialogue {
using System;
using Luban;
using System.Collections.Generic;


public sealed class Dialogue :  Luban.BeanBase 
{
    public Dialogue(SimpleJSON.JSONNode _buf) 
    {
        // The id must be a JSON number; anything else, including a key the object lacks, aborts
        // construction. TBDialogue uses this value as its dictionary key, so it must be unique
        // across the table.
        if(!_buf["id"].IsNumber) { throw new Luban.SerializationException(); }  Id = (int)_buf["id"];
        { var __json0 = _buf["speaker"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } Speaker = new System.Collections.Generic.List<int>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { int __v0;  if(!__e0.IsNumber) { throw new Luban.SerializationException(); }  __v0 = (int)__e0;  Speaker.Add(__v0); }   }
        { var __json0 = _buf["contents"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } Contents = new System.Collections.Generic.List<string>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { string __v0;  if(!__e0.IsString) { throw new Luban.SerializationException(); }  __v0 = (string)__e0;  Contents.Add(__v0); }   }
        if(!_buf["contents_key"].IsString) { throw new Luban.SerializationException(); }  ContentsKey = (string)_buf["contents_key"];
        { var __json0 = _buf["option_types"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } OptionTypes = new System.Collections.Generic.List<cfg.dialogue.DialogueOptionType>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { cfg.dialogue.DialogueOptionType __v0;  if(!__e0.IsNumber) { throw new Luban.SerializationException(); }  __v0 = (cfg.dialogue.DialogueOptionType)__e0.AsInt;  OptionTypes.Add(__v0); }   }
        { var __json0 = _buf["option_feel"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } OptionFeel = new System.Collections.Generic.List<cfg.npc.FeelLevel>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { cfg.npc.FeelLevel __v0;  if(!__e0.IsNumber) { throw new Luban.SerializationException(); }  __v0 = (cfg.npc.FeelLevel)__e0.AsInt;  OptionFeel.Add(__v0); }   }
        { var __json0 = _buf["options_keys"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } OptionsKeys = new System.Collections.Generic.List<string>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { string __v0;  if(!__e0.IsString) { throw new Luban.SerializationException(); }  __v0 = (string)__e0;  OptionsKeys.Add(__v0); }   }
        { var __json0 = _buf["options_values"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } OptionsValues = new System.Collections.Generic.List<string>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { string __v0;  if(!__e0.IsString) { throw new Luban.SerializationException(); }  __v0 = (string)__e0;  OptionsValues.Add(__v0); }   }
        { var __json0 = _buf["options_texts"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } OptionsTexts = new System.Collections.Generic.List<string>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { string __v0;  if(!__e0.IsString) { throw new Luban.SerializationException(); }  __v0 = (string)__e0;  OptionsTexts.Add(__v0); }   }
    }

    /// <summary>
    /// Table loaders call this rather than the constructor. It adds no logic and lets the
    /// constructor's SerializationException propagate.
    /// </summary>
    public static Dialogue DeserializeDialogue(SimpleJSON.JSONNode _buf)
    {
        return new cfg.dialogue.Dialogue(_buf);
    }

    public readonly int Id;
    /// <summary>
    /// Speaker, Contents and the option lists are each read independently, and nothing here checks
    /// that their lengths match, so code that pairs them by index must handle differing counts. The
    /// fields are readonly, but the List contents can still be changed by callers.
    /// </summary>
    public readonly System.Collections.Generic.List<int> Speaker;
    public readonly System.Collections.Generic.List<string> Contents;
    public readonly string ContentsKey;
    public readonly System.Collections.Generic.List<cfg.dialogue.DialogueOptionType> OptionTypes;
    public readonly System.Collections.Generic.List<cfg.npc.FeelLevel> OptionFeel;
    public readonly System.Collections.Generic.List<string> OptionsKeys;
    public readonly System.Collections.Generic.List<string> OptionsValues;
    public readonly System.Collections.Generic.List<string> OptionsTexts;
   
    public const int __ID__ = -404625074;
    /// <summary>
    /// Returns the fixed __ID__ constant, which is the same for every Dialogue instance.
    /// </summary>
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// TBDialogue.ResolveRef calls this for every row; Dialogue holds no cross-table fields, so the
    /// body is empty.
    /// </summary>
    public void ResolveRef(Tables tables)
    {

    }
    
    public override string ToString()
    {
        // Every field, the last one included, is followed by a comma, so a record with id 7 starts
        // "{ id:7," and ends ",}". List fields go through Luban.StringUtil.CollectionToString.
        return "{ "
        + "id:" + Id + ","
        + "speaker:" + Luban.StringUtil.CollectionToString(Speaker) + ","
        + "contents:" + Luban.StringUtil.CollectionToString(Contents) + ","
        + "contentsKey:" + ContentsKey + ","
        + "optionTypes:" + Luban.StringUtil.CollectionToString(OptionTypes) + ","
        + "optionFeel:" + Luban.StringUtil.CollectionToString(OptionFeel) + ","
        + "optionsKeys:" + Luban.StringUtil.CollectionToString(OptionsKeys) + ","
        + "optionsValues:" + Luban.StringUtil.CollectionToString(OptionsValues) + ","
        + "optionsTexts:" + Luban.StringUtil.CollectionToString(OptionsTexts) + ","
        + "}";
    }
}
}
