/*
 * Tests tools used beside the console: the Robo overlay that Player.Labels exposes, counter
 * buttons, the Log helpers, Profile.Time, FramerateCounter and ConsoleStats. The overlay and
 * profiler tests run input lines and real time so that frames and one-second rate windows pass.
 * The other tests call the classes directly and read the log captured by SceneTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Robo;
using UnityEngine;
using Xunit;

namespace Filament.Debugging.Tests
{
    public sealed class ToolTests : SceneTest
    {
        [Fact]
        public void TheOverlayShowsRateAndMemoryCentredAndHidesOnEscapeOrAClick()
        {
            Run("");
            // Sleeping past one second of real time before the next frame gives the overlay a
            // measured rate to show.
            Thread.Sleep(1100);
            Run("");
            var label = Assert.Single(Player.Labels);
            Assert.Equal(new Rect(512f, 8f, 256f, 56f), label.Area);
            // The rate needs at least two digits plus a percentage, and memory needs one decimal.
            Assert.Matches(@"^FPS \d\d+ \(\d\d+%\)\nMEM \d+\.\d MB$", label.Text);
            Assert.Equal(Color.red, label.Color);

            Run("key Escape");
            Assert.Empty(Player.Labels);
            // A click at x 100 falls outside the area, which spans x 512 to 768 and y 8 to 64, so
            // the overlay stays hidden.
            Run("mouse 100 30", "");
            Assert.Empty(Player.Labels);
            // (600, 30) lies inside the area, so the first click shows the overlay again and a
            // second click hides it.
            Run("mouse 600 30", "");
            Assert.Single(Player.Labels);
            Run("mouse 600 30", "");
            Assert.Empty(Player.Labels);
        }

        [Fact]
        public void CounterButtonsMoveShowAndReportTheValue()
        {
            var counter = Find<DebugCounterButtons>("Counter");
            var seen = new List<int>();
            counter.OnChange.AddListener(seen.Add);
            Run("click Plus", "click Plus", "click Minus");
            Assert.Equal("1", TextOf("Count"));
            Assert.Equal(new[] { 1, 2, 1 }, seen);
            // SetValue updates the text and reports through OnChange just as the buttons do.
            counter.SetValue(5);
            Assert.Equal("5", TextOf("Count"));
            Assert.Equal(5, seen.Last());
        }

        [Fact]
        public void LogHelpersLogThroughTheEngineWithTheFrameOnErrors()
        {
            Log.Msg("plain");
            Log.Msg("a {0}", 1);
            Log.Warn("w {0}", 2);
            Log.Error("bad");
            Log.Error("worse {0}", 3);
            // No frame runs between the calls, so the frame count read here matches the prefix on
            // both errors. Only errors get the prefix.
            string frame = "[" + Time.frameCount + "] ";
            Assert.Equal(new[] { "plain", "a 1", "w 2", frame + "bad", frame + "worse 3" }, m_Logs);
            Assert.Equal(new[] { LogType.Log, LogType.Log, LogType.Warning, LogType.Error, LogType.Error }, m_LogTypes);
        }

        [Fact]
        public void ProfileTimeLogsTheTimeAndTheFramesItSpans()
        {
            using (Profile.Time("load"))
            {
            }
            // A block with no frames inside counts as 1 frame, so the count includes the starting
            // frame. Two frames run inside the second block, which gives 3.
            Assert.Matches(@"^\[Profiling\] load: .+ms \(1 frames\)$", m_Logs.Single());
            using (Profile.Time("frames"))
            {
                Run("", "");
            }
            Assert.EndsWith("ms (3 frames)", m_Logs.Last());
        }

        [Fact]
        public void FramerateCounterRatesAgainstTheTargetAndShiftsAFullHistory()
        {
            var entries = new List<FramerateCounter.Entry>();
            var counter = new FramerateCounter(2);
            counter.OnNewEntry = (ref FramerateCounter.Entry inEntry) => entries.Add(inEntry);
            // A target of -1 is expected to rate against 80. Ticks 1.05 seconds apart give 1 frame
            // per second, so the first percent is 1 / 80 = 0.0125.
            foreach (int target in new[] { -1, 4, 2 })
            {
                Application.targetFrameRate = target;
                counter.Tick();
                Thread.Sleep(1050);
                counter.Tick();
            }
            Assert.Equal(new[] { 80, 4, 2 }, entries.Select(e => e.Desired));
            Assert.All(entries, e => Assert.Equal(e.FramesPerSecond / (float)e.Desired, e.PercentOfDesired));
            Assert.All(entries, e => Assert.Equal(1, e.FramesPerSecond));
        }

        [Fact]
        public void StatsAddUpIntsAndFloatsUnderTheirKeys()
        {
            var stats = new ConsoleStats();
            stats.Add("hits", 2);
            stats.Add("hits", 3);
            stats.Add("time", 0.5f);
            stats.Add("time", 0.25f);
            var values = new Dictionary<string, object>();
            foreach (var pair in stats)
                values.Add(pair.Key, pair.Value);
            Assert.Equal(new Dictionary<string, object> { { "hits", 5 }, { "time", 0.75f } }, values);
            // A key keeps the type of its first value, so adding an int to the float key "time"
            // throws.
            Assert.Throws<InvalidCastException>(() => stats.Add("time", 1));
        }
    }
}
