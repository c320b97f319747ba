/*
 * Defines a keyed trigger event and a trigger component that resolves the ICanInteract
 * implementation on its Owner object.
 */
using QFramework;
using UnityEngine;
using UnityEngine.Serialization;

namespace Torvibex
{
    public class InteractTriggerEvent
    {
        public string Key;
    }
    
    /// <summary>
    /// 可交互触发器
    /// </summary>
    public class InteractTrigger : MonoBehaviour
    {
        public string Key;
        public GameObject Owner;
        public int Sort;

        /// <summary>
        /// Returns null when Owner is unset or has no ICanInteract component.
        /// </summary>
        public ICanInteract GetCanInteract()
        {
            if (Owner == null)
            {
                return null;
            }
            
            if (Owner.GetComponent<ICanInteract>() == null)
            {
                return null;
            }
            return Owner.GetComponent<ICanInteract>();
        }
    }
}
