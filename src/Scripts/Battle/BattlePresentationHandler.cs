/*
 * Each method sends one event on TypeEventSystem.Global and pauses the calling coroutine until a
 * ContinueEvent with the matching Keyword comes back. The keyword defaults to the event's type
 * name. Compound steps such as PetTakeDamage and SetCurBattlePet chain the simpler ones in a fixed
 * order, each awaited before the next starts.
 */
using System.Collections;
using System.Collections.Generic;
using cfg.pet;
using QFramework;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// 战斗表现：向 UIBattlePanel 及其部件（PetBattleInfoUI、UIFrame_BattlePet…）发送表现事件，
    /// 等待它们播放完毕后回复同名的 ContinueEvent
    /// </summary>
    public class BattlePresentationHandler : IBattlePresentation
    {
        private IEnumerator SendAndWait<T>(T eventData, string keyword = null)
        {
            // Without an explicit keyword the reply must carry the event's type name. For example,
            // a PetHpUpdateEvent waits for Keyword "PetHpUpdateEvent".
            keyword = keyword ?? typeof(T).Name;
            bool done = false;
            // The listener is registered before Send, so a reply raised during Send is still
            // caught. The |= keeps done true once matched, even if replies with other keywords
            // follow.
            var unRegister = TypeEventSystem.Global.Register<ContinueEvent>(e => done |= e.Keyword == keyword);
            TypeEventSystem.Global.Send(eventData);
            // There is no time limit; the coroutine waits until the matching reply arrives.
            yield return new WaitUntil(() => done);
            // Unregistering after each wait keeps finished waits from piling up listeners.
            unRegister.UnRegister();
        }

        public IEnumerator BattleStart()
        {
            yield return SendAndWait(new BattleStartEvent());
        }

        public IEnumerator ShowBattleMsg(string str)
        {
            yield return SendAndWait(new ShowBattleMsgEvent() { Str = str });
        }

        public IEnumerator PetStaminaUpdate(BattlePetData pet, float value)
        {
            yield return SendAndWait(new PetStaminaUpdateEvent() { PetId = pet.ID, UpdateValue = value });
        }

        public IEnumerator PetHpUpdate(BattlePetData pet, float value)
        {
            yield return SendAndWait(new PetHpUpdateEvent() { PetId = pet.ID, UpdateValue = value });
        }

        public IEnumerator PetActionEffect(BattlePetData pet, string effectName)
        {
            // An empty effect name returns at once, without sending anything or waiting for a
            // reply.
            if (string.IsNullOrEmpty(effectName))
                yield break;
            yield return SendAndWait(new PetActionEffectEvent() { PetId = pet.ID, EffectName = effectName });
        }

        public IEnumerator PetActionAnimation(BattlePetData pet, string animationName)
        {
            yield return SendAndWait(new PetActionAnimationEvent() { PetId = pet.ID, AnimationName = animationName });
        }

        public IEnumerator PetGetExp(List<(BattlePetData, int, int)> infos)
        {
            yield return SendAndWait(new PetGetExpEvent() { Infos = infos });
            // The second tuple item is not read here. Each tuple gives the pet and its level
            // before the experience was applied.
            foreach (var (pet, _, oldLevel) in infos)
            {
                // Level-ups are shown one pet at a time after the experience event, and they wait
                // on "EnterLevelUp" rather than the type name. A pet going from level 4 to 6 gets
                // LevelUpCount 2.
                if (pet.Level > oldLevel)
                    yield return SendAndWait(new PetLevelUpEvent() { Pet = pet, LevelUpCount = pet.Level - oldLevel }, "EnterLevelUp");
            }
        }

        public IEnumerator PetTakeDamage(BattlePetData pet, float value, string effectName)
        {
            yield return PetActionEffect(pet, effectName);
            // The damage number runs as its own global coroutine and is not awaited, so it plays
            // alongside the hit animation. Mathf.RoundToInt sends halves to the even integer, so
            // 12.5 shows "12".
            ActionKit.Coroutine(() => DamageTextEffect(pet, Mathf.RoundToInt(value).ToString(), Color.red)).StartGlobal();
            // A hit of at least a quarter of pet.HP uses the big-damage animation. With HP 80,
            // damage of 20 or more qualifies.
            yield return PetActionAnimation(pet, value >= pet.HP * 0.25f ? "under_atk_big_damage" : "under_atk");
            // The HP bar update comes last and gets the damage as a negative change.
            yield return PetHpUpdate(pet, -value);
        }

        public IEnumerator DamageTextEffect(BattlePetData pet, string text, Color color, float size = 1.1f)
        {
            yield return SendAndWait(new DamageTextEffectEvent() { PetId = pet.ID, Text = text, Color = color, Size = size });
        }

        public IEnumerator PetTakeCondition(BattlePetData pet, ConditionsType conditionsType, float value, bool isEffect)
        {
            // 状态图标由 PetBattleInfoUI 监听 Condition 自动刷新，这里播放施加状态的特效并提示
            if (!isEffect || value <= 0 || conditionsType == ConditionsType.None)
                yield break;
            // The condition effect name takes the Conditions row's TargetEffect and appends the
            // condition and _0, giving "<TargetEffect>_<condition>_0".
            string effectName = Game.Interface.GetModel<ConfigModel>().GetTable().TBBattleSkillAction.DataMap[BattleSkillActionType.Conditions].TargetEffect;
            yield return PetActionEffect(pet, $"{effectName}_{conditionsType}_0");
            // An empty nickname falls back to the localized Name from the pet's info data.
            string petName = pet.NickName == "" ? pet.GetInfoData().Name.Localized() : pet.NickName;
            yield return ShowBattleMsg(string.Format("{0} is {1}!".Localized(), petName, conditionsType.ToString().Localized()));
        }

        public IEnumerator CallBackPet(TeamType teamType)
        {
            yield return SendAndWait(new CallBackPetEvent() { Team = teamType });
        }

        public IEnumerator SummonPet(TeamType teamType, int index)
        {
            yield return SendAndWait(new SummonPetEvent() { Team = teamType, Index = index });
        }

        public IEnumerator CapturePet(BattlePetData targetPet, bool[] result)
        {
            yield return SendAndWait(new CapturePetEvent() { CaptureResult = result });
        }

        public IEnumerator SetCurBattlePet(TeamType teamType, int index)
        {
            // Switching pets plays the recall and then the summon, with each one awaited.
            yield return CallBackPet(teamType);
            yield return SummonPet(teamType, index);
        }

        public IEnumerator PlayerTurn()
        {
            yield return SendAndWait(new PlayerTurnEvent());
        }
    }
}
