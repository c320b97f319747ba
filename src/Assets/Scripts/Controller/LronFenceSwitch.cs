/*
 * Implements a one-shot switch. Its only offered action, Work, slides Door to DoorPosition, clears
 * the interaction tips, drops all options so no further tips are produced, and records the use in
 * a game-state flag. The explicit architecture binding makes this.SendCommand go to
 * Game.Interface.
 */
using System.Collections.Generic;
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
    //铁栅栏开关
    public class LronFenceSwitch : ViewController, ICanInteract, IController
    {
        public GameObject Door;
        public Vector3 DoorPosition;
        public BoxCollider2D InteractFocus;

        /// <summary>
        /// Set to None after the first Work; from then on GetInteractType returns an empty list.
        /// </summary>
        private InteractionOptions mInteractionOptions = InteractionOptions.Work;

        public void Cancel(GameObject gameObject)
        {
        }

        public void Collect(GameObject gameObject)
        {
        }

        public void Details(GameObject gameObject)
        {
        }

        /// <summary>
        /// Returns an empty string for any option other than Work.
        /// </summary>
        public string GetInteractAnimationName(InteractionOptions interactionOption)
        {
            var animation = "";
            switch (interactionOption)
            {
                case InteractionOptions.Work:
                    animation = "Work";
                    break;
            }

            return animation;
        }

        public List<InteractTips> GetInteractType()
        {
            // Tips are rebuilt from scratch on each call, and the forced rebuild below sizes the
            // tip list immediately.
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            var result = new List<InteractTips>();
            if ((mInteractionOptions & InteractionOptions.Work) != 0)
            {
                result.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Work,
                    ConfigModel.InteractTipsIcon_Interact, StringExtensions.Localized("按下"), 0.5f));
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(UIKit.GetPanel<UITipsPop>().InteractTipsList
                .GetComponent<RectTransform>());
            
            return result;
        }

        public void Interact(GameObject gameObject)
        {
            
        }

        public void SwitchInteractEffect(bool on, InteractTrigger trigger)
        {
        }
        
        public void Work(GameObject gameObject)
        {
            // The door's local position tweens to DoorPosition over 0.5 seconds.
            Door.transform.DOLocalMove(DoorPosition, 0.5f);
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            //只进行一次交互
            mInteractionOptions = InteractionOptions.None;
            // Recorded under the interact-device flag group, with a key specific to this switch.
            this.SendCommand(new Command_SetGameStateFlag<bool>()
            {
                Flag = ConfigModel.Flag_PlayerModel_InteractDeviceRecord,
                Key = ConfigModel.Flag_PlayerModel_InteractDeviceRecord + "_School_Sewer_TieZhaLan_Switch",
                DefaultValue = true,
            });
        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
