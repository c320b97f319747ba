// Stand-in for UnityEngine (Object, ScriptableObject): plain headless version, written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int sNextId;
        readonly int mId = ++sNextId;
        internal bool mDestroyed;
        string mName = "";

        public virtual string name { get => mName; set => mName = value ?? ""; }
        public int GetInstanceID() => mId;
        /// <summary>
        /// The type is given by its short name here, as in "Player (GameObject)"; Unity prints the
        /// namespace-qualified name, as in "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && mDestroyed;
        public override int GetHashCode() => mId;

        // Unity's "fake null": a destroyed object compares equal to null.
        static bool IsNull(Object o) => o is null || o.mDestroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        /// <summary>Deferred to the end of the frame (or t seconds later): OnDisable, OnDestroy, children too.</summary>
        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
        /// <summary>Marks the object's root to survive scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null) go.transform.root.gameObject.mDontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent);

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object
        {
            foreach (var o in Engine.SceneObjects(typeof(T), includeInactive)) return (T)o;
            return null;
        }
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var list = new List<T>();
            foreach (var o in Engine.SceneObjects(typeof(T), includeInactive)) list.Add((T)o);
            return list.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.Send(so, "Awake");
            Engine.Send(so, "OnEnable");
            return so;
        }
    }
}
