// Stand-in for Unity prefab assets: a prefab is built by name from the game's component class of that name, written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Get(name) returns a cached prefab asset (no messages): a GameObject of that name carrying the component class of that
    /// simple name (game assemblies first), whose public / [SerializeField] Component and GameObject fields are filled with blank
    /// children of the field's name (recursively for game components). No such class: an empty GameObject.
    /// Objects of a prefab are views: GetComponent(InChildren) of an engine component they lack adds a blank one, and
    /// Transform.Find of a child they lack adds a blank child of that name.
    /// </summary>
    public static class PrefabFactory
    {
        const int MaxDepth = 3;
        static readonly Dictionary<string, GameObject> sCache = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();

        public static GameObject Get(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (sCache.TryGetValue(name, out var go) && go != null) return go;
            bool old = Engine.sBuildingAsset;
            Engine.sBuildingAsset = true;
            try
            {
                go = new GameObject(name) { mView = true };
                var type = FindType(name);
                if (type != null) Fill(go.AddComponent(type), 0);
                // components the prefab holds beside those its fields name: Resources/Prefabs/<name>.json
                // {"child": ["Type", {"type": "Type", "field": value}, {"parent": "child path", "active": false, "layer": 11}, ...]} ("" = the prefab's own object; a Type it already
                // holds gets the values; a value "/path" for an object field = the prefab's object at that path, "/" its root; null = the field stays empty, without its blank child)
                // prefabs named by data plus suffixes (Effect_Conditions_Target_Burnt_1) share the description of a prefix
                var desc = Resources.ReadText("Prefabs/" + name);
                for (var n = name; desc == null && type == null && n.LastIndexOf('_') > 0;) desc = Resources.ReadText("Prefabs/" + (n = n.Substring(0, n.LastIndexOf('_'))));
                if (desc is string extra)
                    foreach (var part in Newtonsoft.Json.Linq.JObject.Parse(extra).Properties())
                    {
                        var holder = (part.Name == "" ? go.transform : go.transform.Find(part.Name)).gameObject;
                        foreach (var entry in part.Value)
                        {
                            if (entry is Newtonsoft.Json.Linq.JObject state && state["type"] == null) // {"parent": "child path", "active": false}
                            {
                                if (state["parent"] != null) holder.transform.SetParent(go.transform.Find((string)state["parent"]), false);
                                if (state["active"] != null) holder.SetActive((bool)state["active"]);
                                if (state["layer"] != null) holder.layer = (int)state["layer"];
                                continue;
                            }
                            var ct = FindType(entry.Type == Newtonsoft.Json.Linq.JTokenType.String ? (string)entry : (string)entry["type"]);
                            var comp = Array.Find(holder.GetComponents<Component>(), x => x.GetType() == ct) ?? holder.AddComponent(ct);
                            Fill(comp, 0);
                            if (entry is Newtonsoft.Json.Linq.JObject fields)
                            {
                                foreach (var p in new List<Newtonsoft.Json.Linq.JProperty>(fields.Properties()))
                                    if (p.Value.Type == Newtonsoft.Json.Linq.JTokenType.String && ((string)p.Value).StartsWith("/")
                                        && ct.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is FieldInfo f)
                                    {
                                        var at = (string)p.Value == "/" ? go.transform : go.transform.Find(((string)p.Value).Substring(1));
                                        f.SetValue(comp, f.FieldType == typeof(GameObject) ? at.gameObject : (object)at.GetComponent(f.FieldType));
                                        p.Remove();
                                    }
                                    else if (p.Value.Type == Newtonsoft.Json.Linq.JTokenType.Null && ct.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(comp) is Component blank)
                                        Engine.DestroyNow(blank.gameObject);
                                Newtonsoft.Json.JsonConvert.PopulateObject(fields.ToString(), comp);
                            }
                        }
                    }
            }
            finally { Engine.sBuildingAsset = old; }
            return sCache[name] = go;
        }

        internal static void Clear() => sCache.Clear();

        /// <summary>The concrete Component class of that simple name: game assemblies first, then the stand-ins.</summary>
        internal static Type FindType(string name)
        {
            if (sTypes.TryGetValue(name, out var found) && found != null) return found;
            var stubs = typeof(Object).Assembly;
            Type engineType = null;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var t in types)
                    if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
                    {
                        if (asm != stubs) return sTypes[name] = t;
                        engineType = t;
                    }
            }
            return sTypes[name] = engineType;
        }

        static void Fill(Component c, int depth)
        {
            var stubs = typeof(Object).Assembly;
            for (var t = c.GetType(); t != null && t.Assembly != stubs; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    var ft = f.FieldType;
                    var v = f.GetValue(c);
                    var name = f.Name[0] == '<' ? f.Name.Substring(1, f.Name.IndexOf('>') - 1) : f.Name; // [field: SerializeField] property
                    if (v is Object o ? o != null : v != null) continue;
                    if (ft == typeof(GameObject)) f.SetValue(c, Child(c, name));
                    else if (typeof(Component).IsAssignableFrom(ft))
                    {
                        if (ft.IsAbstract || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour) || ft.ContainsGenericParameters) continue;
                        bool game = ft.Assembly != stubs;
                        if (game && depth >= MaxDepth) continue;
                        // Self<Type> fields name the prefab object's own components (QFramework's code-gen convention)
                        var child = name.StartsWith("Self") ? c.gameObject : Child(c, name);
                        var comp = typeof(Transform).IsAssignableFrom(ft) ? child.transform : child.GetComponent(ft) ?? child.AddComponent(ft);
                        if (game) Fill(comp, depth + 1);
                        f.SetValue(c, comp);
                    }
                    else SetDefault(c, f);
                }
        }

        /// <summary>What Unity's serializer leaves in an asset's fields: "" for strings, empty lists/arrays, [Serializable] class instances.</summary>
        internal static void FillDefaults(object target)
        {
            for (var t = target.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        && f.GetValue(target) == null)
                        SetDefault(target, f);
        }

        static void SetDefault(object target, FieldInfo f)
        {
            var ft = f.FieldType;
            if (ft == typeof(string)) f.SetValue(target, "");
            else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
            else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
            else if (ft.IsClass && (ft.Attributes & TypeAttributes.Serializable) != 0 && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft)
                     && !typeof(Delegate).IsAssignableFrom(ft) && !typeof(IDictionary).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                f.SetValue(target, Activator.CreateInstance(ft));
        }

        static GameObject Child(Component owner, string name) => Engine.BlankChild(owner.transform, name);
    }
}
