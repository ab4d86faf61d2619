// Stand-in for Code Stage's Advanced FPS Counter (CodeStage.AdvancedFPSCounter), written from this project's calls.
using System.Collections.Generic;
using UnityEngine;

namespace CodeStage.AdvancedFPSCounter
{
    /// <summary>
    /// Records the frame rate of every frame it sees (from the real frame time) and gives
    /// their median. Instance is the counter in the scene, or null when there is none.
    /// </summary>
    public class AFPSCounter : MonoBehaviour
    {
        // The most recent frames are kept; older ones are dropped.
        private const int MaxSamples = 10000;

        private readonly List<float> samples = new List<float>();

        public static AFPSCounter Instance { get; private set; }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void Update()
        {
            float frameTime = Time.unscaledDeltaTime;
            if (frameTime <= 0f)
            {
                return;
            }
            if (samples.Count == MaxSamples)
            {
                samples.RemoveAt(0);
            }
            samples.Add(1f / frameTime);
        }

        /// <summary>The median frame rate so far, rounded; 0 before any frame was counted.</summary>
        public int CountFPSMedian()
        {
            if (samples.Count == 0)
            {
                return 0;
            }
            List<float> sorted = new List<float>(samples);
            sorted.Sort();
            int middle = sorted.Count / 2;
            float median = sorted.Count % 2 == 1 ? sorted[middle] : (sorted[middle - 1] + sorted[middle]) / 2f;
            return (int)System.Math.Round(median);
        }
    }
}
