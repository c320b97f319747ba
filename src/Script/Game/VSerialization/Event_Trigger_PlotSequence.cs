/*
 * Starts a PlotSequence when a chosen global event arrives. Start subscribes to the
 * TypeEventSystem according to Type. Dialogue end and exit events are filtered by DialogueID and
 * SpecifiedBehaviorEvent by Key, and each match calls PlotSequence.TriggerSequence. The unregister
 * handles are kept in mRegisters so OnDisable can drop every subscription.
 */
using System.Collections.Generic;
using QFramework;
using UnityEngine;

namespace Torvibex
{
    public class Event_Trigger_PlotSequence : ViewController, IController
    {
        /// <summary>
        /// Holds one handle per subscription made in Start, for OnDisable to release.
        /// </summary>
        private List<IUnRegister> mRegisters = new List<IUnRegister>();
        
        public PlotSequence PlotSequence;
        public EventTriggerType Type;
        public int DialogueID;
        public string Key;

        private void Start()
        {
            switch (Type)
            {
                // Registers both events, so a dialogue that sends both an end and an exit for the
                // same ID triggers the sequence once per event.
                case EventTriggerType.UIDialoguePanelEvent_EndDialogueAndExitDialogue:
                    mRegisters.Add(TypeEventSystem.Global.Register<UIDialoguePanelEvent_EndDialogue>(eventData =>
                    {
                        if (eventData.DialogueID == DialogueID)
                        {
                            PlotSequence.TriggerSequence();
                        }
                    }));

                    mRegisters.Add(TypeEventSystem.Global.Register<UIDialoguePanelEvent_ExitDialogue>(eventData =>
                    {
                        if (eventData.DialogueID == DialogueID)
                        {
                            PlotSequence.TriggerSequence();
                        }
                    }));
                    break;
                case EventTriggerType.UIDialoguePanelEvent_EndDialogue:
                    mRegisters.Add(TypeEventSystem.Global.Register<UIDialoguePanelEvent_EndDialogue>(eventData =>
                    {
                        if (eventData.DialogueID == DialogueID)
                        {
                            PlotSequence.TriggerSequence();
                        }
                    }));
                    break;
                case EventTriggerType.UIDialoguePanelEvent_ExitDialogue:
                    mRegisters.Add(TypeEventSystem.Global.Register<UIDialoguePanelEvent_ExitDialogue>(eventData =>
                    {
                        if (eventData.DialogueID == DialogueID)
                        {
                            PlotSequence.TriggerSequence();
                        }
                    }));
                    break;
                case EventTriggerType.SpecifiedBehaviorEvent:
                    mRegisters.Add(TypeEventSystem.Global.Register<SpecifiedBehaviorEvent>(eventData =>
                    {
                        // Key must match exactly, because string equality here is ordinal and
                        // case-sensitive.
                        if (eventData.Key == Key)
                        {
                            PlotSequence.TriggerSequence();
                        }
                    }));
                    break;
                // None and any unlisted value subscribe to nothing.
                default:
                    break;
            }
        }

        private void OnDisable()
        {
            // The null-conditional skips null handles, and clearing the list stops a later pass
            // from unregistering the same handles again.
            mRegisters.ForEach(register => register?.UnRegister());
            mRegisters.Clear();
        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Architecture<Game>.Interface;
        }
        
        /// <summary>
        /// The values are explicit because Unity stores serialized enum fields by number, so
        /// renumbering would change choices already saved in the inspector.
        /// </summary>
        public enum EventTriggerType {
            None = 0,
            UIDialoguePanelEvent_EndDialogue = 10000,
            UIDialoguePanelEvent_ExitDialogue = 10001,
            UIDialoguePanelEvent_EndDialogueAndExitDialogue = 10002,
            SpecifiedBehaviorEvent = 10003,
        }
    }
}
