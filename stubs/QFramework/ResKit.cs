// Stand-in for QFramework ResKit and AudioKit: assets by name from the Resources folder and PrefabFactory; audio plays nothing.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace QFramework
{
    public static class ResKit
    {
        public static void Init() { }
    }

    /// <summary>
    /// Loads by name through the engine stand-in's Resources.Load (Resources/&lt;name&gt;.json beside the binaries, prefabs from
    /// PrefabFactory, blank art). A missing TextAsset throws naming the file. LoadSync&lt;ScriptableObject&gt; reads the class
    /// from the file's "$type" (full name, e.g. "Torvibex.TileMapConfig"); no file: null.
    /// </summary>
    public class ResLoader
    {
        public static ResLoader Allocate() => new ResLoader();

        public T LoadSync<T>(string name) where T : UnityEngine.Object
        {
            var type = typeof(T);
            if (type == typeof(ScriptableObject))
            {
                var json = Resources.ReadText(name);
                if (json == null) return null;
                var typeName = (string)JObject.Parse(json)["$type"];
                type = typeName == null ? type : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).First(t => t != null);
            }
            var asset = Resources.Load(name, type) as T;
            if (asset == null && type == typeof(TextAsset))
                throw new FileNotFoundException($"ResLoader: no asset file {Path.Combine(AppContext.BaseDirectory, "Resources", name)}.json (or .txt)");
            return asset;
        }

        public void Recycle2Cache() { }
    }

    public class AudioPlayer { }

    public static class AudioKit
    {
        public static class Settings
        {
            public static readonly BindableProperty<float> MusicVolume = new BindableProperty<float>(1f);
            public static readonly BindableProperty<float> SoundVolume = new BindableProperty<float>(1f);
        }

        /// <summary>Plays nothing: the clips are blank, so a non-looping one ends at once.</summary>
        public static void PlayMusic(string name, bool loop = true, Action onBeganCallback = null, Action onEndCallback = null, float volume = 1f)
        {
            onBeganCallback?.Invoke();
            if (!loop) onEndCallback?.Invoke();
        }

        public static void StopMusic() { }
        public static AudioPlayer PlaySound(string name, bool loop = false) => new AudioPlayer();
    }
}
