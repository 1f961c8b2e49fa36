using System;
using System.Collections.Generic;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The console's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Filament.Debugging.Tests
{
    /// <summary>
    /// Each test gets the example's scene, fed with the example's input lines, and sees what is
    /// logged.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        protected readonly List<string> m_Logs = new List<string>();
        protected readonly List<LogType> m_LogTypes = new List<LogType>();
        private readonly GameObject[] m_Roots;

        protected SceneTest()
        {
            Application.logMessageReceived += OnLog;
            m_Roots = ConsoleScene.Build();
        }

        public virtual void Dispose()
        {
            foreach (var root in m_Roots)
                UnityEngine.Object.Destroy(root);
            Application.logMessageReceived -= OnLog;
            Time.timeScale = 1f;
            Application.targetFrameRate = -1;
        }

        private void OnLog(string inCondition, string inStackTrace, LogType inType)
        {
            m_Logs.Add(inCondition);
            m_LogTypes.Add(inType);
        }

        protected static void Run(params string[] inLines)
        {
            foreach (var line in inLines)
                Program.Run(line);
        }

        protected static T Find<T>(string inName) where T : Component
        {
            return ConsoleScene.Find<T>(inName);
        }

        protected static string TextOf(string inName)
        {
            return Find<Text>(inName)?.text;
        }
    }
}
