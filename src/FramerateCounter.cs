/*
 * Measures framerate over windows of one second by the Stopwatch. Tick counts frames, and once the
 * window has elapsed PushEntry turns the frame count and elapsed time into an Entry. It stores the
 * entry in a bounded history and passes it to OnNewEntry, and then the window restarts. Tick must
 * be called once per frame for the counts to mean frames.
 */
using System.Diagnostics;
using UnityEngine;

namespace Filament.Debugging
{
    public class FramerateCounter
    {
        public struct Entry
        {
            public int FramesPerSecond;
            public float AvgMillisecs;
            public float PercentOfDesired;
            public int Desired;
        }

        public delegate void OnNewEntryDelegate(ref Entry inEntry);

        /// <summary>
        /// Used as the desired rate when Application.targetFrameRate is zero or negative.
        /// </summary>
        private const int EXPECTED_FRAMERATE = 80;
        /// <summary>
        /// Equal to Stopwatch.Frequency, which is one second in Stopwatch ticks.
        /// </summary>
        private readonly long m_MaxAllowedTicks;
        private readonly int m_MaxHistoryLength;

        private Stopwatch m_Stopwatch;
        private int m_Ticks;

        private Entry[] m_History;
        private int m_HistoryCount;

        public OnNewEntryDelegate OnNewEntry;

        public FramerateCounter(int inHistoryLength)
        {
            m_MaxAllowedTicks = Stopwatch.Frequency; // Resolution!
            m_MaxHistoryLength = inHistoryLength;
            m_History = new Entry[m_MaxHistoryLength];
            m_Stopwatch = new Stopwatch();
            RestartEntry();
        }

        public void Tick()
        {
            ++m_Ticks;
            if (m_Stopwatch.ElapsedTicks >= m_MaxAllowedTicks)
            {
                PushEntry();
                RestartEntry();
            }
        }

        private void PushEntry()
        {
            // When the history is full, entries shift down one slot and the newest overwrites the
            // last slot, dropping the oldest.
            if (m_HistoryCount == m_MaxHistoryLength)
            {
                for (var i = 0; i < (m_MaxHistoryLength - 1); ++i)
                    m_History[i] = m_History[i + 1];
            }
            else
            {
                ++m_HistoryCount;
            }
            
            var curTargetFramerate = Application.targetFrameRate;
            if (curTargetFramerate <= 0)
                curTargetFramerate = EXPECTED_FRAMERATE;
            
            // Example: 60 frames over exactly one second give 1000/60 ≈ 16.67 ms and 60 FPS. With
            // no target rate set, PercentOfDesired is 60/80 = 0.75.
            var curAvg = CalculateFrameMS(m_Stopwatch, m_Ticks);
            var curFps = CalculateFPS(curAvg);

            m_History[m_HistoryCount - 1].AvgMillisecs = curAvg;
            m_History[m_HistoryCount - 1].FramesPerSecond = curFps;
            m_History[m_HistoryCount - 1].PercentOfDesired = (float)curFps / curTargetFramerate;
            m_History[m_HistoryCount - 1].Desired = curTargetFramerate;
            
            // The callback gets a reference into the history array, so any change it makes to the
            // entry is stored.
            if (OnNewEntry != null)
                OnNewEntry(ref m_History[m_HistoryCount - 1]);
        }

        private void RestartEntry()
        {
            m_Stopwatch.Reset();
            m_Stopwatch.Start();
            m_Ticks = 0;
        }

        private static float CalculateFrameMS(Stopwatch inStopwatch, int inTicks)
        {
            // Average milliseconds per frame: elapsed seconds times 1000, divided by the frames
            // counted.
            return 1000f * inStopwatch.ElapsedTicks / Stopwatch.Frequency / inTicks;
        }

        private static int CalculateFPS(float inMSPerFrame)
        {
            // Truncates, so 16.83 ms gives 59 rather than 59.4.
            return (int)(1000f / inMSPerFrame);
        }
    }
}
