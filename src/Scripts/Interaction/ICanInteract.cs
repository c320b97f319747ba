/*
 * Interaction options as bit flags, plus the contract an interactable object implements, with one
 * handler per option that receives the acting GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Torvibex
{
    /// <summary>
    /// Each value is a distinct power of two, so several options can be offered together with a
    /// bitwise OR.
    /// </summary>
    [Flags]
    public enum InteractionOptions
    {
        None = 0,
        Interact = 1,
        Cancel = 2,
        Work = 4,
        Collect = 8,
        Details = 16,
    }

    public interface ICanInteract
    {
        List<InteractTips> GetInteractType();
        string GetInteractAnimationName(InteractionOptions interactionOption);
        void SwitchInteractEffect(bool on, InteractTrigger trigger);
        void Interact(GameObject gameObject);
        void Cancel(GameObject gameObject);
        void Work(GameObject gameObject);
        void Collect(GameObject gameObject);
        void Details(GameObject gameObject);
    }
}
