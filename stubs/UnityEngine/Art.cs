// Stand-in for UnityEngine art assets (Sprite, AudioClip, Material, TextAsset): blank objects carrying a name.

namespace UnityEngine
{
    public sealed class Sprite : Object { }

    public sealed class AudioClip : Object { }

    public class Material : Object
    {
        public void SetColor(string name, Color value) { }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text ?? ""; }
        public string text { get; }
        public override string ToString() => text;
    }
}
