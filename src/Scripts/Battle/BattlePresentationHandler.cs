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
        // 表现未回复时的最长等待（秒），玩家回合不限时
        private const float PanelTimeout = 30f;
        private const float PetTimeout = 5f;

        private IEnumerator SendAndWait<T>(T eventData, float timeout, string keyword = null)
        {
            keyword = keyword ?? typeof(T).Name;
            bool done = false;
            var unRegister = TypeEventSystem.Global.Register<ContinueEvent>(e => done |= e.Keyword == keyword);
            try
            {
                TypeEventSystem.Global.Send(eventData);
            }
            catch (System.Exception e)
            {
                // 某个表现部件出错时不中断战斗流程
                Debug.LogException(e);
            }
            float time = 0;
            while (!done && (timeout <= 0 || time < timeout))
            {
                time += Time.deltaTime;
                yield return null;
            }
            unRegister.UnRegister();
            if (!done)
                Debug.LogWarning($"[Battle] {keyword} 表现超时");
        }

        public IEnumerator BattleStart()
        {
            yield return SendAndWait(new BattleStartEvent(), PanelTimeout);
        }

        public IEnumerator ShowBattleMsg(string str)
        {
            yield return SendAndWait(new ShowBattleMsgEvent() { Str = str }, PanelTimeout);
        }

        public IEnumerator PetStaminaUpdate(BattlePetData pet, float value)
        {
            yield return SendAndWait(new PetStaminaUpdateEvent() { PetId = pet.ID, UpdateValue = value }, PetTimeout);
        }

        public IEnumerator PetHpUpdate(BattlePetData pet, float value)
        {
            yield return SendAndWait(new PetHpUpdateEvent() { PetId = pet.ID, UpdateValue = value }, PetTimeout);
        }

        public IEnumerator PetActionEffect(BattlePetData pet, string effectName)
        {
            if (string.IsNullOrEmpty(effectName))
                yield break;
            yield return SendAndWait(new PetActionEffectEvent() { PetId = pet.ID, EffectName = effectName }, PetTimeout);
        }

        public IEnumerator PetActionAnimation(BattlePetData pet, string animationName)
        {
            yield return SendAndWait(new PetActionAnimationEvent() { PetId = pet.ID, AnimationName = animationName }, PetTimeout);
        }

        public IEnumerator PetGetExp(List<(BattlePetData, int, int)> infos)
        {
            yield return SendAndWait(new PetGetExpEvent() { Infos = infos }, PanelTimeout);
            foreach (var (pet, _, oldLevel) in infos)
            {
                if (pet.Level > oldLevel)
                    yield return SendAndWait(new PetLevelUpEvent() { Pet = pet, LevelUpCount = pet.Level - oldLevel }, PanelTimeout, "EnterLevelUp");
            }
        }

        public IEnumerator PetTakeDamage(BattlePetData pet, float value, string effectName)
        {
            yield return PetActionEffect(pet, effectName);
            ActionKit.Coroutine(() => DamageTextEffect(pet, Mathf.RoundToInt(value).ToString(), Color.red)).StartGlobal();
            yield return PetActionAnimation(pet, value >= pet.HP * 0.25f ? "under_atk_big_damage" : "under_atk");
            yield return PetHpUpdate(pet, -value);
        }

        public IEnumerator DamageTextEffect(BattlePetData pet, string text, Color color, float size = 1.1f)
        {
            yield return SendAndWait(new DamageTextEffectEvent() { PetId = pet.ID, Text = text, Color = color, Size = size }, PetTimeout);
        }

        public IEnumerator PetTakeCondition(BattlePetData pet, ConditionsType conditionsType, float value, bool isEffect)
        {
            // 状态图标由 PetBattleInfoUI 监听 Condition 自动刷新，这里播放施加状态的特效并提示
            if (!isEffect || value <= 0 || conditionsType == ConditionsType.None)
                yield break;
            string effectName = Game.Interface.GetModel<ConfigModel>().GetTable().TBBattleSkillAction.DataMap[BattleSkillActionType.Conditions].TargetEffect;
            yield return PetActionEffect(pet, $"{effectName}_{conditionsType}_0");
            string petName = pet.NickName == "" ? pet.GetInfoData().Name.Localized() : pet.NickName;
            yield return ShowBattleMsg(string.Format("{0} is {1}!".Localized(), petName, conditionsType.ToString().Localized()));
        }

        public IEnumerator CallBackPet(TeamType teamType)
        {
            yield return SendAndWait(new CallBackPetEvent() { Team = teamType }, PanelTimeout);
        }

        public IEnumerator SummonPet(TeamType teamType, int index)
        {
            yield return SendAndWait(new SummonPetEvent() { Team = teamType, Index = index }, PanelTimeout);
        }

        public IEnumerator CapturePet(BattlePetData targetPet, bool[] result)
        {
            yield return SendAndWait(new CapturePetEvent() { CaptureResult = result }, PanelTimeout);
        }

        public IEnumerator SetCurBattlePet(TeamType teamType, int index)
        {
            yield return CallBackPet(teamType);
            yield return SummonPet(teamType, index);
        }

        public IEnumerator PlayerTurn()
        {
            yield return SendAndWait(new PlayerTurnEvent(), 0);
        }
    }
}
