// Stand-in for UnityEngine.U2D (sprite atlases): art is blank, an atlas hands out blank sprites by name.
namespace UnityEngine.U2D
{
	public class SpriteAtlas : Object
	{
		public Sprite GetSprite(string name) => new Sprite { name = name };
	}
}
