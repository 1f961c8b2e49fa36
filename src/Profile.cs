/*
 * Times a scoped block. Profile.Time returns a disposable that starts a Stopwatch, and disposing
 * it, typically at the end of a using block, logs the name, the elapsed milliseconds and how many
 * frames the block spanned.
 */
using System;
using System.Diagnostics;
using UnityEngine;

namespace Filament.Debugging
{
    public static class Profile
    {
        public static IDisposable Time(string inName)
        {
            return new Timer(inName);
        }

        private class Timer : IDisposable
        {
            private Stopwatch m_Stopwatch;
            private string m_Name;
            private int m_FrameIdx;
            
            public Timer(string inName)
            {
                this.m_Name = inName;
                this.m_Stopwatch = Stopwatch.StartNew();
                this.m_FrameIdx = UnityEngine.Time.frameCount;
            }

            public void Dispose()
            {
                m_Stopwatch.Stop();
                // The frame count is inclusive, so a block that ends in the frame it began reports
                // 1.
                UnityEngine.Debug.LogFormat("[Profiling] {0}: {1}ms ({2} frames)", m_Name,
                    m_Stopwatch.ElapsedTicks / (float)Stopwatch.Frequency * 1000f, UnityEngine.Time.frameCount - m_FrameIdx + 1);
            }
        }
    }
}
