/*
 * Checks pausing, single-frame stepping, the time-scale buttons and Alt shortcuts, and blocking
 * operations. Each check feeds input lines and reads Time.timeScale, DebugConsole.IsBlocking, the
 * PauseText and TimeScale texts and the last log line.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Filament.Debugging.Tests
{
    public sealed class PauseTests : SceneTest
    {
        [Fact]
        public void PauseStepsOneFrameAndClosingTheConsoleUnpauses()
        {
            Run("key BackQuote", "key F11");
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("Paused", TextOf("PauseText"));
            Assert.Equal("[Game] paused: True", m_Logs.Last());

            // Step runs time at 1 for a single frame and counts as blocking meanwhile. The next
            // empty line returns to 0 and ends the block.
            Run("click Step");
            Assert.Equal(1f, Time.timeScale);
            Assert.True(DebugConsole.Current.IsBlocking);
            Assert.Equal("Paused", TextOf("PauseText"));
            Run("");
            Assert.Equal(0f, Time.timeScale);
            Assert.False(DebugConsole.Current.IsBlocking);

            // Closing the console unpauses and logs it.
            Run("key BackQuote");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(DebugConsole.Current.IsBlocking);
            Assert.Equal("[Game] paused: False", m_Logs.Last());
            Run("key BackQuote");
            Assert.Equal("Running", TextOf("PauseText"));
            Assert.Null(Find<Button>("Step"));
        }

        [Fact]
        public void TheTimeScaleDoublesToSixtyFourHalvesAndResets()
        {
            Run("key BackQuote", "click +");
            Assert.Equal(2f, Time.timeScale);
            Assert.Equal("x2", TextOf("TimeScale"));
            Assert.Equal("[Game] time scale: 2", m_Logs.Last());
            // Six doublings go 2, 4, 8, 16, 32, 64, so the sixth click and Alt+M leave the scale
            // capped at 64.
            Run("click +", "click +", "click +", "click +", "click +", "key LeftAlt M");
            Assert.Equal(64f, Time.timeScale);
            Run("key LeftAlt N");
            Assert.Equal("x32", TextOf("TimeScale"));
            // Alt+0 resets to 1, then one halving gives 0.5, shown with three decimals as
            // "x0.500".
            Run("key LeftAlt Alpha0", "click -");
            Assert.Equal(0.5f, Time.timeScale);
            Assert.Equal("x0.500", TextOf("TimeScale"));

            // While paused the + button changes nothing, and the label keeps the x1 that unpausing
            // restores.
            Run("key F11", "click +");
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("x1", TextOf("TimeScale"));
            Run("key F11");
            Assert.Equal(1f, Time.timeScale);

            // A time scale set from outside is picked up and logged on the next frame.
            Time.timeScale = 4f;
            Run("");
            Assert.Equal("x4", TextOf("TimeScale"));
            Assert.Equal("[Game] time scale: 4", m_Logs.Last());
        }

        [Fact]
        public void ABlockingOperationRefusesSummonPauseStepAndTimeScale()
        {
            Run("key BackQuote", "key F11");
            DebugConsole.Current.BeginBlockingOperation();
            // While the operation runs, step, pause, both scale buttons and summon are all
            // refused, so the paused state is unchanged.
            Run("click Step", "", "key F11", "click +", "click -", "key BackQuote");
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("Paused", TextOf("PauseText"));
            Assert.Equal("x1", TextOf("TimeScale"));

            DebugConsole.Current.EndBlockingOperation();
            Run("key F11", "key BackQuote");
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(Find<Text>("PauseText"));
        }
    }
}
