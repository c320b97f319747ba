/*
 * Tables holds one instance of every config table, each built from the JSON node that the caller's
 * loader returns for a table name. Loading has two phases. First every table parses its rows, then
 * ResolveRef walks all tables so rows can replace stored IDs with rows from other tables. This
 * order is required because a reference may point to a table assigned later in the constructor.
 * Any SerializationException thrown while parsing aborts construction.
 */
using Luban;
using SimpleJSON;


namespace cfg
{
public partial class Tables
{
    /// <summary>
    /// These properties are get-only and are set only in the constructor, so a Tables instance
    /// never swaps its tables after it is built.
    /// </summary>
    public audio.TBAudio TBAudio {get; }
    public collection.TbCollection TbCollection {get; }
    public common.TBCommon TBCommon {get; }
    public construction.TBConstruction TBConstruction {get; }
    public craft.TBCraft TBCraft {get; }
    public dialogue.TBDialogue TBDialogue {get; }
    public dialogue.TBDialogueEnd TBDialogueEnd {get; }
    public enemy.TBEnemyEncounter TBEnemyEncounter {get; }
    public enemy.TBPointRaceCorrectionBaseLevel TBPointRaceCorrectionBaseLevel {get; }
    public enemy.TBPointRaceCorrectionScore TBPointRaceCorrectionScore {get; }
    public farm.TBFarm TBFarm {get; }
    public flooring.TBFlooring TBFlooring {get; }
    public item.TbItem TbItem {get; }
    public item.TbItemEffect TbItemEffect {get; }
    public item.TbItemDecoration TbItemDecoration {get; }
    public local.TBTexts TBTexts {get; }
    public map.TbMap TbMap {get; }
    public mining.TBMining TBMining {get; }
    public npc.TBNpc TBNpc {get; }
    public npc.TBNpcGift TBNpcGift {get; }
    public pet.TBAbilityEnhancement TBAbilityEnhancement {get; }
    public pet.TBBattleSkill TBBattleSkill {get; }
    public pet.TBBattleSkillAction TBBattleSkillAction {get; }
    public pet.TBConditions TBConditions {get; }
    public pet.TBElementalRestrictionRelationship TBElementalRestrictionRelationship {get; }
    public pet.TBEnvironmentEnhancement TBEnvironmentEnhancement {get; }
    public pet.TBManageSkill TBManageSkill {get; }
    public pet.TBPet TBPet {get; }
    public quest.TbQuest TbQuest {get; }
    public reward.TbReward TbReward {get; }
    public score.TbScore TbScore {get; }
    public score.TbScoreTitleLevel TbScoreTitleLevel {get; }
    public shop.TbShop TbShop {get; }
    public tile.TbTile TbTile {get; }
    public tool.TbTool TbTool {get; }
    public ui.TBCharacterCustomMenu TBCharacterCustomMenu {get; }

    /// <summary>
    /// The loader is called once for each of the 36 tables with a lowercase "namespace_table" name,
    /// such as "flooring_tbflooring". It must return that table's root JSON node, whose children
    /// are the row objects.
    /// </summary>
    public Tables(System.Func<string, JSONNode> loader)
    {
        TBAudio = new audio.TBAudio(loader("audio_tbaudio"));
        TbCollection = new collection.TbCollection(loader("collection_tbcollection"));
        TBCommon = new common.TBCommon(loader("common_tbcommon"));
        TBConstruction = new construction.TBConstruction(loader("construction_tbconstruction"));
        TBCraft = new craft.TBCraft(loader("craft_tbcraft"));
        TBDialogue = new dialogue.TBDialogue(loader("dialogue_tbdialogue"));
        TBDialogueEnd = new dialogue.TBDialogueEnd(loader("dialogue_tbdialogueend"));
        TBEnemyEncounter = new enemy.TBEnemyEncounter(loader("enemy_tbenemyencounter"));
        TBPointRaceCorrectionBaseLevel = new enemy.TBPointRaceCorrectionBaseLevel(loader("enemy_tbpointracecorrectionbaselevel"));
        TBPointRaceCorrectionScore = new enemy.TBPointRaceCorrectionScore(loader("enemy_tbpointracecorrectionscore"));
        // TBFarm must exist before ResolveRef runs, because Flooring rows look up their farm IDs
        // in it.
        TBFarm = new farm.TBFarm(loader("farm_tbfarm"));
        TBFlooring = new flooring.TBFlooring(loader("flooring_tbflooring"));
        TbItem = new item.TbItem(loader("item_tbitem"));
        TbItemEffect = new item.TbItemEffect(loader("item_tbitemeffect"));
        TbItemDecoration = new item.TbItemDecoration(loader("item_tbitemdecoration"));
        TBTexts = new local.TBTexts(loader("local_tbtexts"));
        TbMap = new map.TbMap(loader("map_tbmap"));
        TBMining = new mining.TBMining(loader("mining_tbmining"));
        TBNpc = new npc.TBNpc(loader("npc_tbnpc"));
        TBNpcGift = new npc.TBNpcGift(loader("npc_tbnpcgift"));
        TBAbilityEnhancement = new pet.TBAbilityEnhancement(loader("pet_tbabilityenhancement"));
        TBBattleSkill = new pet.TBBattleSkill(loader("pet_tbbattleskill"));
        TBBattleSkillAction = new pet.TBBattleSkillAction(loader("pet_tbbattleskillaction"));
        TBConditions = new pet.TBConditions(loader("pet_tbconditions"));
        TBElementalRestrictionRelationship = new pet.TBElementalRestrictionRelationship(loader("pet_tbelementalrestrictionrelationship"));
        TBEnvironmentEnhancement = new pet.TBEnvironmentEnhancement(loader("pet_tbenvironmentenhancement"));
        TBManageSkill = new pet.TBManageSkill(loader("pet_tbmanageskill"));
        TBPet = new pet.TBPet(loader("pet_tbpet"));
        TbQuest = new quest.TbQuest(loader("quest_tbquest"));
        TbReward = new reward.TbReward(loader("reward_tbreward"));
        TbScore = new score.TbScore(loader("score_tbscore"));
        TbScoreTitleLevel = new score.TbScoreTitleLevel(loader("score_tbscoretitlelevel"));
        TbShop = new shop.TbShop(loader("shop_tbshop"));
        TbTile = new tile.TbTile(loader("tile_tbtile"));
        TbTool = new tool.TbTool(loader("tool_tbtool"));
        TBCharacterCustomMenu = new ui.TBCharacterCustomMenu(loader("ui_tbcharactercustommenu"));
        // This call must come after every property is assigned. Resolving earlier would let a row
        // read a table property that is still null.
        ResolveRef();
    }

    /// <summary>
    /// By this point every table exists, so the order of these calls does not affect which tables
    /// are reachable. Each call passes this Tables instance down to every row of that table.
    /// </summary>
    private void ResolveRef()
    {
        TBAudio.ResolveRef(this);
        TbCollection.ResolveRef(this);
        TBCommon.ResolveRef(this);
        TBConstruction.ResolveRef(this);
        TBCraft.ResolveRef(this);
        TBDialogue.ResolveRef(this);
        TBDialogueEnd.ResolveRef(this);
        TBEnemyEncounter.ResolveRef(this);
        TBPointRaceCorrectionBaseLevel.ResolveRef(this);
        TBPointRaceCorrectionScore.ResolveRef(this);
        TBFarm.ResolveRef(this);
        TBFlooring.ResolveRef(this);
        TbItem.ResolveRef(this);
        TbItemEffect.ResolveRef(this);
        TbItemDecoration.ResolveRef(this);
        TBTexts.ResolveRef(this);
        TbMap.ResolveRef(this);
        TBMining.ResolveRef(this);
        TBNpc.ResolveRef(this);
        TBNpcGift.ResolveRef(this);
        TBAbilityEnhancement.ResolveRef(this);
        TBBattleSkill.ResolveRef(this);
        TBBattleSkillAction.ResolveRef(this);
        TBConditions.ResolveRef(this);
        TBElementalRestrictionRelationship.ResolveRef(this);
        TBEnvironmentEnhancement.ResolveRef(this);
        TBManageSkill.ResolveRef(this);
        TBPet.ResolveRef(this);
        TbQuest.ResolveRef(this);
        TbReward.ResolveRef(this);
        TbScore.ResolveRef(this);
        TbScoreTitleLevel.ResolveRef(this);
        TbShop.ResolveRef(this);
        TbTile.ResolveRef(this);
        TbTool.ResolveRef(this);
        TBCharacterCustomMenu.ResolveRef(this);
    }
}

}
