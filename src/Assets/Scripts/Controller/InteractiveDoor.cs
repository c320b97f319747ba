/*
 * Implements a toggleable door as an ICanInteract. Interacting flips between the closed and open
 * child objects. Every state change is written to a game-state flag keyed by DoorKey, which Start
 * reads back to restore the door. Only the Interact option is offered, and the other interaction
 * callbacks are empty.
 */
using System.Collections.Generic;
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
    //交互式的门
    public class InteractiveDoor : MonoBehaviour, ICanInteract
    {
        public GameObject CloseDoor;
        public GameObject OpenDoor;
        public int AudioSoundID;

        public bool mHasOpen;

        public string DoorKey;

        /// <summary>
        /// Bit flags: each option is tested with a bitwise AND in GetInteractType.
        /// </summary>
        private InteractionOptions mInteractionOptions = InteractionOptions.Interact;

        /// <summary>
        /// Also runs from Start with the value just read, so the stored state is written again on
        /// every load.
        /// </summary>
        private void SetDoorStatus(bool On)
        {
            mHasOpen = On;
            
            if (mHasOpen)
            {
                CloseDoor.Hide();
                OpenDoor.Show();
                Game.Interface.SendCommand(new Command_SetGameStateFlag<bool>()
                {
                    Flag = "InteractiveDoor_HasOpenState",
                    Key = "InteractiveDoor_HasOpenState_" + DoorKey,
                    DefaultValue = true,
                });
            }
            else
            {
                CloseDoor.Show();
                OpenDoor.Hide();
                Game.Interface.SendCommand(new Command_SetGameStateFlag<bool>()
                {
                    Flag = "InteractiveDoor_HasOpenState",
                    Key = "InteractiveDoor_HasOpenState_" + DoorKey,
                    DefaultValue = false,
                });
            }
        }

        void Start()
        {
            // DoorKey must be distinct per door, because doors with the same key read and write
            // one shared saved state.
            var hasOpen = Game.Interface.SendQuery(new Query_GetGameStateFlag<bool>()
            {
                Key = "InteractiveDoor_HasOpenState_" + DoorKey,
            });
            
            SetDoorStatus(hasOpen);
        }

        public void Cancel(GameObject gameObject)
        {
        }

        public void Collect(GameObject gameObject)
        {
        }

        public void Details(GameObject gameObject)
        {
        }

        public List<InteractTips> GetInteractType()
        {
            // Old tips are cleared first so the panel shows only this door's options. The forced
            // rebuild below sizes the tip list immediately instead of at the next layout pass.
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            var result = new List<InteractTips>();
            if ((mInteractionOptions & InteractionOptions.Interact) != 0)
            {
                result.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Interact,
                    ConfigModel.InteractTipsIcon_Interact, StringExtensions.Localized("Interact"), 0));
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(UIKit.GetPanel<UITipsPop>().InteractTipsList
                .GetComponent<RectTransform>());
            return result;
        }

        /// <summary>
        /// Returns an empty string for any option other than Interact.
        /// </summary>
        public string GetInteractAnimationName(InteractionOptions interactionOption)
        {
            var animation = "";
            switch (interactionOption)
            {
                case InteractionOptions.Interact:
                    animation = "Work";
                    break;
            }

            return animation;
        }

        public void Interact(GameObject gameObject)
        {
            // Each interaction toggles the door: open becomes closed and closed becomes open.
            SetDoorStatus(!mHasOpen);
        }

        public void SwitchInteractEffect(bool on, InteractTrigger trigger)
        {
        }

        public void Work(GameObject gameObject)
        {
        }
    }
}
