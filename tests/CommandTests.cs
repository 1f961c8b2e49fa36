/*
 * Drives the console's command system through the example scene that SceneTest builds, feeding it
 * input lines such as "key BackQuote", "type ..." and "click ...". The assertions then check the
 * captured log lines, components found by name, and engine state such as
 * Application.targetFrameRate. TestCommands adds [Command] methods whose calls go into the shared
 * Calls list, so a test compares the last recorded argument array against what it typed.
 * TestCommands and Holder also pin down which methods become commands and which are left out.
 * ReleaseBuildTests builds the scene on its own with the debug-build flag turned off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Example;
using Filament.Debugging.Internal;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Filament.Debugging.Tests
{
    public enum Speed
    {
        Slow,
        Fast
    }

    public static class TestCommands
    {
        /// <summary>
        /// Calls is static and nothing in these tests clears it, so each test compares only the
        /// last entry, which holds the arguments in parameter order.
        /// </summary>
        public static readonly List<object[]> Calls = new List<object[]>();

        [Command("testargs")]
        private static void Args(int count, float rate, bool on, string tag, Speed speed = Speed.Fast, int rest = 7)
        {
            Calls.Add(new object[] { count, rate, on, tag, speed, rest });
        }

        /// <summary>
        /// Help is expected to print the null default as "s:string=null" and to use the second
        /// attribute argument as the description line.
        /// </summary>
        [Command("testnull", "Takes a string")]
        private static void NullDefault(string s = null)
        {
        }

        [Command("testthrow")]
        private static void Throw()
        {
            throw new InvalidOperationException("boom");
        }

        /// <summary>
        /// The two names differ only in case. The tests expect "testtwice" to run First and help to
        /// list the name once, so names are compared in lower case and the first one registered
        /// wins.
        /// </summary>
        [Command("TestTwice")]
        private static void First()
        {
            Calls.Add(new object[] { "first" });
        }

        [Command("testtwice")]
        private static void Second()
        {
            Calls.Add(new object[] { "second" });
        }

        /// <summary>
        /// A Vector3 parameter is expected to keep this method from becoming a command at all.
        /// </summary>
        [Command("testvector")]
        private static void Vector(Vector3 v)
        {
        }
    }

    public sealed class Holder
    {
        /// <summary>
        /// An instance method is expected not to become a command.
        /// </summary>
        [Command("testinstance")]
        public void Instance()
        {
        }
    }

    public sealed class CommandTests : SceneTest
    {
        [Fact]
        public void SummonTogglesThePanelAndOpensItsStartOpenChildren()
        {
            Assert.Null(Find<InputField>("Field"));
            Run("key BackQuote");
            Assert.NotNull(Find<InputField>("Field"));
            Assert.NotNull(Find<Text>("FPS"));
            Assert.Equal("Running", TextOf("PauseText"));
            Assert.NotNull(Find<Button>("Log"));
            // The Log tab button exists, but its panel starts closed, so there is no LogText yet.
            Assert.Null(Find<Text>("LogText"));
            Run("click Summon");
            Assert.Null(Find<InputField>("Field"));
        }

        [Fact]
        public void TypedTextIsEchoedAndRunOnlyOnReturnOrSubmit()
        {
            Run("key BackQuote", "type Help framerate", "type nope x");
            Assert.Equal(new[] { "> Help framerate", ":: framerate [framerate:int=-1]\nSets the desired framerate",
                "> nope x", "[Command] Command with alias nope does not exist." }, m_Logs);

            m_Logs.Clear();
            // A line with nothing after the command is only echoed as "> ".
            Run("type ");
            Assert.Equal(new[] { "> " }, m_Logs);

            var field = Find<InputField>("Field");
            // Ending the edit and then running an empty input line must not run the text. The log
            // still holds only the earlier echo until Submit is clicked, and submitting also
            // clears the field.
            field.text = "help framerate";
            field.onEndEdit.Invoke(field.text);
            Run("");
            Assert.Single(m_Logs);
            Run("click Submit");
            Assert.Equal("> help framerate", m_Logs[1]);
            Assert.Equal(string.Empty, field.text);
        }

        [Fact]
        public void HelpFramerateAndAliasesWork()
        {
            Run("key BackQuote", "type help", "type help testnull", "type help nope");
            // The list is lower case and alphabetical. It has testtwice once and has no testvector
            // or testinstance.
            Assert.Contains("All commands: alias, framerate, godmode, help, testargs, testnull, testthrow, testtwice, unalias", m_Logs);
            Assert.Contains(":: testnull [s:string=null]\nTakes a string", m_Logs);
            Assert.Contains("Unknown command: nope", m_Logs);

            Run("type framerate 30");
            Assert.Equal(30, Application.targetFrameRate);
            // With no argument the command falls back to the parameter's default of -1.
            Run("type framerate");
            Assert.Equal(-1, Application.targetFrameRate);

            // The quoted text becomes the whole expansion, so h runs "help framerate".
            Run("type alias h \"help framerate\"", "type h");
            Assert.Equal(":: framerate [framerate:int=-1]\nSets the desired framerate", m_Logs.Last());
            Run("type unalias h", "type h");
            Assert.Equal("[Command] Command with alias h does not exist.", m_Logs.Last());

            // Two aliases naming each other must not loop: typing a ends in the not-exist message
            // for a. Both are removed afterwards because aliases are static and would reach later
            // tests.
            Run("type alias a b", "type alias b a", "type a", "type unalias a", "type unalias b");
            Assert.Contains("[Command] Command with alias a does not exist.", m_Logs);
        }

        [Fact]
        public void AGameCommandRunsWithItsTypedArguments()
        {
            // The quoted "a b" stays one argument, and "slow" matches Speed.Slow in spite of its
            // case.
            Run("key BackQuote", "type testargs 3 1.5 true \"a b\" slow");
            Assert.Equal(new object[] { 3, 1.5f, true, "a b", Speed.Slow, 7 }, TestCommands.Calls.Last());
        }

        [Fact]
        public void ArgumentsThatDoNotParseAreMissingOrExtraFollowTheRules()
        {
            // x, y and maybe fail to parse and give 0, 0f and false. "nomatch" gives Fast, the
            // parameter's default, not Slow, the enum's first value.
            Run("key BackQuote", "type testargs x y maybe w nomatch");
            Assert.Equal(new object[] { 0, 0f, false, "w", Speed.Fast, 7 }, TestCommands.Calls.Last());
            Run("type testargs 1");
            Assert.Equal(new object[] { 1, 0f, false, null, Speed.Fast, 7 }, TestCommands.Calls.Last());
            // TRUE and FAST parse in any case, 9 replaces rest's default, and the extra word is
            // ignored.
            Run("type testargs 1 2 TRUE s FAST 9 extra");
            Assert.Equal(new object[] { 1, 2f, true, "s", Speed.Fast, 9 }, TestCommands.Calls.Last());
        }

        [Fact]
        public void LeftOutMethodsAreNoCommandsTheFirstNameWinsAndExceptionsAreLogged()
        {
            Run("key BackQuote", "type testtwice");
            Assert.Equal(new object[] { "first" }, TestCommands.Calls.Last());
            Run("type testvector", "type testinstance");
            Assert.Equal("[Command] Command with alias testinstance does not exist.", m_Logs.Last());
            Assert.Contains("[Command] Command with alias testvector does not exist.", m_Logs);

            Run("type testthrow");
            // An exception from a command is logged with LogType.Exception, and the message
            // includes the thrown text.
            Assert.Equal(LogType.Exception, m_LogTypes.Last());
            Assert.Contains("boom", m_Logs.Last());
        }

        [Fact]
        public void GetCommandSplitsOutsideQuotesExpandsAliasesAndLowercases()
        {
            List<string> args = null;
            // The command name comes back in lower case, and args is filled with the parts split
            // outside quotes, with the quotes removed.
            Assert.Equal("say", CommandComponent.GetCommand("SAY \"a b\" c", ref args));
            Assert.Equal(new[] { "a b", "c" }, args);

            // The alias's own arguments come before the typed ones, so "hf x" gives "frame rate"
            // then "x". The finally removes the static alias even when an assertion fails.
            DefaultCommands.CreateAlias("hf", "Help \"frame rate\"");
            try
            {
                Assert.Equal("help", CommandComponent.GetCommand("hf x", ref args));
                Assert.Equal(new[] { "frame rate", "x" }, args);
            }
            finally
            {
                DefaultCommands.ClearAlias("hf");
            }

            // Empty input gives a null command but an empty, not null, args list.
            Assert.Null(CommandComponent.GetCommand(string.Empty, ref args));
            Assert.Empty(args);
        }

        [Fact]
        public void ADebugButtonRunsItsCommandLine()
        {
            // The Help button works without summoning the console and echoes its line like typed
            // input.
            Run("click Help");
            Assert.Equal(new[] { "> help framerate", ":: framerate [framerate:int=-1]\nSets the desired framerate" }, m_Logs);
        }

        [Fact]
        public void ADebugToggleRunsItsCommandWithItsValue()
        {
            // Each click flips the toggle and runs godmode with the new value.
            Run("click GodMode", "click GodMode");
            Assert.Equal(new[] { "> godmode true", "[Game] god mode: on", "> godmode false", "[Game] god mode: off" }, m_Logs);
        }
    }

    public sealed class ReleaseBuildTests : IDisposable
    {
        /// <summary>
        /// Starts empty so Dispose still works if the test fails before Build.
        /// </summary>
        private GameObject[] m_Roots = new GameObject[0];

        [Fact]
        public void AReleaseBuildDestroysTheConsoleAndTheSummonButton()
        {
            // The flag has to be off before Build, which is the point where the console is created
            // or destroyed.
            Debug.isDebugBuild = false;
            // A release player has never had a console's registry.
            typeof(DebugConsole).GetProperty("Data", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);

            m_Roots = ConsoleScene.Build();
            // A destroyed Unity object converts to false, so this checks that the console root was
            // destroyed.
            Assert.False(m_Roots[0]);
            Assert.Null(DebugConsole.Current);
            Assert.Null(ConsoleScene.Find<Button>("Summon"));
            Assert.NotNull(ConsoleScene.Find<Button>("Help"));
        }

        public void Dispose()
        {
            foreach (var root in m_Roots)
                UnityEngine.Object.Destroy(root);
            // Debug.isDebugBuild is static, so it is turned back on for the tests that follow.
            Debug.isDebugBuild = true;
        }
    }
}
