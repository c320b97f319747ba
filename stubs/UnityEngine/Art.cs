// Stand-in for UnityEngine art assets (Sprite, AudioClip, Material, TextAsset): blank objects carrying a name.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Sprite : Object { }

    public sealed class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> mColors = new Dictionary<string, Color>();
        public Color color { get; set; } = Color.white;
        public void SetColor(string name, Color value) => mColors[name] = value;
        public Color GetColor(string name) => mColors.TryGetValue(name, out var c) ? c : Color.white;
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text ?? ""; }
        public string text { get; }
        public override string ToString() => text;
    }
}
