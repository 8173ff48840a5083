// Stand-in for Unity: UnityEngine.Time. The player loop calls Advance once at the start of each
// tick with the real time elapsed since the previous tick.
namespace UnityEngine
{
    public static class Time
    {
        // Unity's default Time.maximumDeltaTime: a long stall advances game time by at most this.
        private const float MaximumDeltaTime = 1f / 3f;

        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledDeltaTime { get; private set; }

        public static int frameCount { get; private set; }

        internal static void Advance(float realDt)
        {
            if (realDt < 0f)
                realDt = 0f;
            unscaledDeltaTime = realDt;
            deltaTime = realDt > MaximumDeltaTime ? MaximumDeltaTime : realDt;
            time += deltaTime;
            frameCount++;
            Input.BeginFrame();
        }
    }
}
