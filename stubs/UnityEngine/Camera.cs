// Stand-in for UnityEngine (Camera): no rendering; screen and world are the same plane, written from the game's calls.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal static Camera sMain;
        /// <summary>The camera tagged MainCamera, else a "Main Camera" object created on demand.</summary>
        public static Camera main
        {
            get
            {
                if (sMain != null && sMain.gameObject.activeInHierarchy) return sMain;
                foreach (var c in Object.FindObjectsOfType<Camera>()) if (c.CompareTag("MainCamera")) return sMain = c;
                var go = new GameObject("Main Camera") { tag = "MainCamera" };
                go.transform.position = new Vector3(0, 0, -10);
                return sMain = go.AddComponent<Camera>();
            }
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(p.x, p.y, transform.position.z + p.z);
    }
}
