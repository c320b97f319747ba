// Stand-in for UnityEngine.Rendering.Universal (URP 2D lights): a light holds its values and lights nothing.
namespace UnityEngine.Rendering.Universal
{
	public class Light2D : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
	}
}
