// Stand-in for UnityEngine (Time): the frame clock that Engine.Step advances, written from the game's calls.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount => Engine.FrameCount;

        internal static void Reset()
        {
            deltaTime = time = unscaledTime = 0f;
            timeScale = 1f;
        }
    }
}
