// Stand-in for UnityEngine (GameObject): plain headless hierarchy object, written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActive = true, mAsset, mView, mDontDestroy, mPendingDestroy;
        readonly Transform mTransform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Engine.sBuildingAsset, !Engine.sBuildingAsset) { }
        // Every transform is a RectTransform (UI code casts freely); asset objects (prefabs) are in no scene and get no messages.
        internal GameObject(string name, bool asset, bool register)
        {
            this.name = name;
            mAsset = asset;
            mTransform = new RectTransform();
            mTransform.mGameObject = this;
            mComponents.Add(mTransform);
            if (register) Engine.sRoots.Add(this);
        }

        public Transform transform => mTransform;
        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws when the tag is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => mActive;
        public bool activeInHierarchy => mActive && (mTransform.mParent == null || mTransform.mParent.gameObject.activeInHierarchy);
        internal bool InScene => !mAsset && !mDestroyed;

        public void SetActive(bool value)
        {
            if (mActive == value) return;
            bool was = activeInHierarchy;
            mActive = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return mTransform;
            var c = Engine.NewComponent(this, type);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in mComponents) if (type.IsInstanceOfType(c) && !c.mDestroyed) return c;
            // On an object with mView set, a type that Engine.IsBlankable accepts is added and
            // returned when it is not found, so this lookup can change the object; Unity's
            // GetComponent never adds a component and gives null instead.
            if (mView && Engine.IsBlankable(type)) return AddComponent(type);
            return null;
        }
        public Component GetComponent(string type) => mComponents.Find(c => !c.mDestroyed && c.GetType().Name == type);
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public T[] GetComponents<T>() => Collect<T>(false, false, true).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            foreach (var c in Engine.Walk(this, includeInactive)) if (type.IsInstanceOfType(c)) return c;
            if (mView && Engine.IsBlankable(type)) return AddComponent(type);
            return null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Collect<T>(true, includeInactive, false).ToArray();
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = mTransform; t != null; t = t.mParent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.mComponents) if (c is T r) return r;
            return default;
        }

        List<T> Collect<T>(bool children, bool includeInactive, bool selfOnly)
        {
            var list = new List<T>();
            if (selfOnly) { foreach (var c in mComponents) if (c is T r && !c.mDestroyed) list.Add(r); }
            else foreach (var c in Engine.Walk(this, includeInactive)) if (c is T r) list.Add(r);
            return list;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in Engine.AllObjects(false)) if (go.tag == tag) return go;
            return null;
        }
    }

}
