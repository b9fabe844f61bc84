// Stand-in for Unity's Time, driven by the simulated frames of EngineLoop (0.02 s a frame).
namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float time => EngineLoop.GameTime;
        public static float timeSinceLevelLoad => EngineLoop.GameTime - SceneManagement.SceneManager.LoadedAt;
        public static double timeAsDouble => EngineLoop.GameTime;
        public static float unscaledTime => EngineLoop.GameTime;
        public static float realtimeSinceStartup => EngineLoop.GameTime;
        public static double realtimeSinceStartupAsDouble => EngineLoop.GameTime;
        public static float deltaTime => EngineLoop.FrameTime * timeScale;
        public static float unscaledDeltaTime => EngineLoop.FrameTime;
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = EngineLoop.FrameTime;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float fixedTime => EngineLoop.GameTime;
        public static float maximumDeltaTime { get; set; } = 0.3333f;
        public static int frameCount => EngineLoop.FrameCount;
    }
}
