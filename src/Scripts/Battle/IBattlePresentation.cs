/*
 * Interface through which battle logic drives the visuals. Every member returns an IEnumerator, so
 * a caller can run each step as a Unity coroutine and wait for a message, animation or bar change
 * to finish before going on.
 */
using System.Collections;
using System.Collections.Generic;
using cfg.pet;
using UnityEngine;

namespace Torvibex
{
    public interface IBattlePresentation
    {
        IEnumerator BattleStart();
        IEnumerator ShowBattleMsg(string str);
        IEnumerator PetStaminaUpdate(BattlePetData pet, float value);
        IEnumerator PetHpUpdate(BattlePetData pet, float value);
        IEnumerator PetActionEffect(BattlePetData pet, string effectName);
        IEnumerator PetActionAnimation(BattlePetData pet, string animationName);
        IEnumerator PetGetExp(List<(BattlePetData, int, int)> infos);
        IEnumerator PetTakeDamage(BattlePetData pet, float value, string effectName);
        IEnumerator DamageTextEffect(BattlePetData pet, string text, Color color, float size = 1.1f);
        IEnumerator PetTakeCondition(BattlePetData pet, ConditionsType conditionsType, float value, bool isEffect);
        IEnumerator CallBackPet(TeamType teamType);
        IEnumerator SummonPet(TeamType teamType, int index);
        /// <summary>
        /// The capture outcome comes back through a bool array rather than an out parameter,
        /// because iterator methods cannot have out parameters; the caller reads the array after
        /// the coroutine ends.
        /// </summary>
        IEnumerator CapturePet(BattlePetData targetPet, bool[] result);
        IEnumerator SetCurBattlePet(TeamType teamType, int index);
        IEnumerator PlayerTurn();
    }
}
