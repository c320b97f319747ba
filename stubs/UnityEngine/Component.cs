// Stand-in for UnityEngine (Component, Behaviour, MonoBehaviour): plain headless version, written from the game's calls.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject mGameObject;
        internal bool mAwoken, mStarted, mEnabledSent;

        public GameObject gameObject => mGameObject;
        public Transform transform => mGameObject?.transform;
        public override string name { get => mGameObject?.name ?? base.name; set { if (mGameObject != null) mGameObject.name = value; else base.name = value; } }
        public string tag { get => mGameObject.tag; set => mGameObject.tag = value; }
        /// <summary>
        /// Any string is compared here, while Unity reports an error for a tag not defined in the
        /// project.
        /// </summary>
        public bool CompareTag(string t) => mGameObject.tag == t;

        public T GetComponent<T>() => mGameObject.GetComponent<T>();
        public Component GetComponent(Type type) => mGameObject.GetComponent(type);
        public T[] GetComponents<T>() => mGameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => mGameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => mGameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => mGameObject.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool mEnabled = true;
        public bool enabled
        {
            get => mEnabled;
            set { if (mEnabled == value) return; mEnabled = value; Engine.EnabledChanged(this); }
        }
        public bool isActiveAndEnabled => mEnabled && mGameObject != null && mGameObject.activeInHierarchy && !mDestroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);
    }
}
