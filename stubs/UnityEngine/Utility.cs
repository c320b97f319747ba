// Stand-in for UnityEngine utilities (ColorUtility, Gizmos, Input, JsonUtility, RectTransformUtility, Resources, PlayerPrefs), written from the game's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = Color.black;
            // Only #-prefixed hex is read here; Unity also accepts color names such as "red".
            if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#') return false;
            var hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                var full = "";
                foreach (var ch in hex) full += new string(ch, 2);
                hex = full;
            }
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v)) return false;
            if (hex.Length == 6) v = (v << 8) | 0xFF;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return $"{c.r:X2}{c.g:X2}{c.b:X2}";
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Draws nothing here; Unity draws the sphere in the Scene view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    /// <summary>Legacy input: the mouse position is the input system's (the host's) pointer.</summary>
    public static class Input
    {
        public static Vector3 mousePosition => InputSystem.Mouse.current != null ? (Vector3)InputSystem.Mouse.current.position.ReadValue() : Vector3.zero;
    }

    public static class JsonUtility
    {
        // Unity's rules: public fields (not [NonSerialized]) and [SerializeField] fields, no properties.
        sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                            && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                            list.Add(f);
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        /// <summary>
        /// Newtonsoft here also writes and reads dictionaries, which Unity's JsonUtility skips.
        /// </summary>
        static readonly JsonSerializerSettings sSettings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj, bool prettyPrint = false) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, sSettings);
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (!string.IsNullOrEmpty(json)) JsonConvert.PopulateObject(json, objectToOverwrite, sSettings);
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored and the screen point is taken as a world point; Unity projects
            // it through the camera, or overlay space, onto the rect's plane.
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }

    /// <summary>
    /// Load(path): a TextAsset from the Resources folder beside the binaries (path.json/.txt/.bytes), a prefab (GameObject or
    /// component) through PrefabFactory, a ScriptableObject (filled from path.json when present), else a blank named asset.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> sAssets = new Dictionary<string, Object>();

        /// <summary>The text of Resources/&lt;path&gt; (.json, .txt or .bytes) beside the binaries, or null.</summary>
        public static string ReadText(string path)
        {
            foreach (var ext in new[] { "", ".json", ".txt", ".bytes" })
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file)) return File.ReadAllText(file);
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var name = Path.GetFileName(path);
            if (type == typeof(GameObject)) return PrefabFactory.Get(name);
            if (typeof(Component).IsAssignableFrom(type)) return PrefabFactory.Get(name).GetComponent(type);
            if (sAssets.TryGetValue(type.FullName + ":" + path, out var cached) && cached != null) return cached;
            // Where Unity returns null when no asset lies at the path, a ScriptableObject or other
            // constructible type gets a new blank named asset here, cached per type and path.
            Object asset;
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                var text = ReadText(path);
                if (text == null) return null;
                asset = new TextAsset(text);
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = ScriptableObject.CreateInstance(type);
                PrefabFactory.FillDefaults(so);
                var json = ReadText(path);
                if (json != null) JsonUtility.FromJsonOverwrite(json, so);
                asset = so;
            }
            else if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            else asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return sAssets[type.FullName + ":" + path] = asset;
        }

        internal static void Clear() => sAssets.Clear();
    }

    /// <summary>Key/value store persisted as JSON in persistentDataPath/PlayerPrefs.json (loaded lazily, reloaded when the folder changes).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> sValues;
        static string sLoadedFrom;
        static bool sDirty;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Values
        {
            get
            {
                if (sValues != null && sLoadedFrom == FilePath) return sValues;
                sLoadedFrom = FilePath;
                sDirty = false;
                sValues = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(sLoadedFrom))
                        sValues = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(sLoadedFrom)) ?? sValues;
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: unreadable file: " + e.Message); }
                return sValues;
            }
        }

        static void Set(string key, object v) { Values[key] = v; sDirty = true; }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out var v) && (v is double || v is float || v is long || v is int) ? Convert.ToSingle(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void Save()
        {
            var values = Values;
            sDirty = false;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(sLoadedFrom));
                File.WriteAllText(sLoadedFrom, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot save: " + e.Message); }
        }

        // Like Unity writing prefs on its own: unsaved changes are flushed at the end of a frame.
        internal static void Flush() { if (sDirty && sValues != null && sLoadedFrom == FilePath) Save(); }
        internal static void Forget() { sValues = null; sLoadedFrom = null; sDirty = false; }
    }
}
