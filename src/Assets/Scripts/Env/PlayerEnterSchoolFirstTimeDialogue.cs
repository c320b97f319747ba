/*
 * Hides Env_Trigger_Encounter_Dialogue once the dialogue with ID 10094 ends. End events for any
 * other dialogue ID are ignored, and the listener is removed when this object is destroyed.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
    public class PlayerEnterSchoolFirstTimeDialogue : MonoBehaviour
    {
        public GameObject Env_Trigger_Encounter_Dialogue;
        
        void Start()
        {
            TypeEventSystem.Global.Register<UIDialoguePanelEvent_EndDialogue>((eventData)=>
            {
                if (eventData.DialogueID != 10094)
                {
                    return;
                }
                
                Env_Trigger_Encounter_Dialogue.Hide();
            })
                .UnRegisterWhenGameObjectDestroyed(gameObject);
        }
    }
}
