// Stands in for the game engine's clock (UnityEngine.Time), advanced by Host.Frame.
using System;

namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;

        /// <summary>Scaled seconds since the start.</summary>
        public static float time { get; private set; }
        /// <summary>This frame's unscaled seconds times timeScale.</summary>
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = Math.Max(0f, value); }
        }

        internal static void Advance(float unscaledDelta)
        {
            frameCount++;
            unscaledDeltaTime = unscaledDelta;
            unscaledTime += unscaledDelta;
            // deltaTime here has no upper cap, unlike Unity, which limits it to
            // Time.maximumDeltaTime.
            deltaTime = unscaledDelta * scale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = unscaledTime = 0f;
            frameCount = 0;
            scale = 1f;
        }
    }
}
