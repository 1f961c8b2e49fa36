/*
 * Summons the console and checks each panel it can open: the log, stats and frame stats, labels
 * for debug objects, the exclusive tabs, the Python panel and screenshots. Marker is a second
 * debug object that adds one text line for its own GameObject. It makes the label pool grow, and
 * deregistering it shows what happens to a label that is no longer used.
 */
using System.IO;
using System.Linq;
using Filament.Debugging.Internal;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Filament.Debugging.Tests
{
    public sealed class PanelTests : SceneTest
    {
        private sealed class Marker : IConsoleDebugObject
        {
            /// <summary>
            /// The label text is expected to be this object's name followed by the added text,
            /// giving "Marker\nhere".
            /// </summary>
            private readonly GameObject m_GameObject = new GameObject("Marker");

            public void RenderDebugText(ConsoleDebugRenderer inRenderer)
            {
                inRenderer.AddText(m_GameObject, "here");
            }
        }

        [Fact]
        public void TheLogPanelShowsTheLatest32MessagesNewestLast()
        {
            Run("key BackQuote");
            // Forty messages overflow the 32 kept, so the first line shown is message 8 (40 - 32).
            for (int i = 0; i < 40; i++)
                Debug.Log("message " + i);
            Run("click Log");
            var lines = TextOf("LogText").Split('\n');
            Assert.Equal(32, lines.Length);
            Assert.Equal("message 8", lines[0]);
            Assert.Equal("message 39", lines[31]);

            // An open panel updates on each new message, dropping the oldest line to keep 32.
            Debug.Log("while open");
            lines = TextOf("LogText").Split('\n');
            Assert.Equal(32, lines.Length);
            Assert.Equal("while open", lines[31]);
        }

        [Fact]
        public void TheStatsPanelShowsEveryModulesStatsLineForLine()
        {
            // Waiting past one second lets the stats refresh. The first value is the frame count
            // and the others come from the example's modules.
            Run("key BackQuote", "click Stats", "wait 1.1");
            Assert.Equal("frame\nenemies\ntime scale", TextOf("StatKeys"));
            var values = TextOf("StatValues").Split('\n');
            Assert.Equal(new[] { "5", "1" }, values.Skip(1));
            Assert.True(int.Parse(values[0]) > 0);
        }

        [Fact]
        public void FrameStatsShowRateFrameTimeAndMemoryEachSecond()
        {
            Run("key BackQuote", "wait 1.1");
            // Each pattern needs at least two digits, and ms and MB need exactly two decimals.
            Assert.Matches(@"^\d\d+fps$", TextOf("FPS"));
            Assert.Matches(@"^\d\d+\.\d\dms$", TextOf("MS"));
            Assert.Matches(@"^\d\d+\.\d\dMB$", TextOf("Memory"));
        }

        [Fact]
        public void TheFpsColourFollowsThePercentOfTheTarget()
        {
            var frameStats = DebugConsole.Current.GetComponent<FrameStatsComponent>();
            Run("key BackQuote");
            var fps = Find<Text>("FPS");
            // 0.49 gives red and 0.5 gives yellow, so 0.5 is the lower bound for yellow. 0.9 is
            // already white.
            frameStats.UpdateStats(new FramerateCounter.Entry { PercentOfDesired = 0.49f });
            Assert.Equal(Color.red, fps.color);
            frameStats.UpdateStats(new FramerateCounter.Entry { PercentOfDesired = 0.5f });
            Assert.Equal(Color.yellow, fps.color);
            frameStats.UpdateStats(new FramerateCounter.Entry { PercentOfDesired = 0.9f });
            Assert.Equal(Color.white, fps.color);
        }

        [Fact]
        public void EachDebugObjectGetsALabelAtItsScreenPoint()
        {
            Run("key BackQuote", "click Labels");
            var label = Find<Text>("Label");
            Assert.Equal("Crate\nwooden\nhealth=100", label.text);
            Assert.Equal(Color.yellow, label.color);
            // With no camera the stub's WorldToScreenPoint returns the world x and y, so these
            // numbers are the crate's world position.
            Assert.Equal(320f, label.transform.position.x);
            Assert.Equal(240f, label.transform.position.y);
        }

        [Fact]
        public void TheLabelPoolGrowsAndEmptiesTheLabelsNotUsed()
        {
            var marker = new Marker();
            DebugConsole.RegisterDebugObject(marker);
            Run("key BackQuote", "click Labels");
            // Pooled labels are found by their name prefix, because a grown pool holds more than
            // one.
            var labels = Object.FindObjectsOfType<Text>().Where(t => t.gameObject.name.StartsWith("Label")).ToArray();
            Assert.Equal(new[] { "Crate\nwooden\nhealth=100", "Marker\nhere" }, labels.Select(t => t.text).OrderBy(t => t));

            DebugConsole.DeregisterDebugObject(marker);
            // After one frame without Marker the pool keeps both labels. The unused one is emptied
            // and deactivated, not destroyed.
            Run("");
            Assert.Single(labels, t => t.gameObject.activeSelf);
            Assert.Single(labels, t => t.text == string.Empty && !t.gameObject.activeSelf);
        }

        [Fact]
        public void ATabOpensAndClosesTheOtherThreeWhileStatsStandApart()
        {
            Run("key BackQuote", "click Log");
            Assert.NotNull(Find<Text>("LogText"));
            // Scenes closes the Log panel, but Stats stays open beside it.
            Run("click Stats", "click Scenes");
            Assert.NotNull(Find<Text>("ScenesTitle"));
            Assert.Null(Find<Text>("LogText"));
            Assert.NotNull(Find<Text>("StatKeys"));
            Run("click Objectives", "click Shortcuts");
            // Only the last of Log, Scenes, Objectives and Shortcuts is open, and the Stats texts
            // remain. Clicking Shortcuts again closes it.
            Assert.Equal(new[] { "ShortcutsTitle", "StatKeys", "StatValues" },
                Object.FindObjectsOfType<Text>().Select(t => t.gameObject.name).Where(n => n.Contains("Title") || n.StartsWith("Stat") || n == "LogText").OrderBy(n => n));
            Run("click Shortcuts");
            Assert.Null(Find<Text>("ShortcutsTitle"));
        }

        [Fact]
        public void APythonPanelShowsItsOwnObjectWhenToggled()
        {
            var python = new GameObject("Python").AddComponent<PythonComponent>();
            python.Initialize(DebugConsole.Current);
            // Initialize leaves the panel's own GameObject inactive until the first ToggleOpen.
            Assert.False(python.gameObject.activeSelf);
            python.ToggleOpen();
            Assert.True(python.gameObject.activeSelf);
            python.ToggleOpen();
            Assert.False(python.gameObject.activeSelf);
            Object.Destroy(python.gameObject);
        }

        [Fact]
        public void AScreenshotHidesTheOverlayUntilThePngIsWritten()
        {
            var overlay = DebugConsole.Current.VisibleGroup.GetComponent<CanvasGroup>();
            Run("key BackQuote");
            Find<Button>("Screenshot").onClick.Invoke();
            // The overlay is hidden at once and stays hidden, with no file written, through the
            // next frame. It comes back only on the frame that writes the file.
            Assert.Equal(0f, overlay.alpha);
            Player.RunFrame();
            Assert.Equal(0f, overlay.alpha);
            Assert.Empty(Directory.GetFiles("Screenshots"));
            Player.RunFrame();
            Assert.Equal(1f, overlay.alpha);
            var file = Assert.Single(Directory.GetFiles("Screenshots"));
            Assert.Matches(@"^Screenshots/\d{4}-\d\d-\d\d_\d\d-\d\d-\d\d\.png$", file);
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(file).Take(4));
            File.Delete(file);

            // F6 writes a file while the console is still open from the start of the test. After
            // BackQuote closes the console, F6 writes nothing.
            Run("key F6", "");
            File.Delete(Assert.Single(Directory.GetFiles("Screenshots")));
            Run("key BackQuote", "key F6", "");
            Assert.Empty(Directory.GetFiles("Screenshots"));
        }
    }
}
