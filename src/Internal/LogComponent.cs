/*
 * Mirrors Unity log messages into an on-screen text box. Initialize subscribes to the static
 * Application.logMessageReceived event and Shutdown unsubscribes, so the two calls must pair. Each
 * message is appended to a history list. If the panel is open the text is rebuilt at once;
 * otherwise a dirty flag defers the rebuild to OnOpen. The view shows up to m_MaxLinesToDisplay
 * messages from a scroll offset, which AddEntry moves forward while the view already reaches the
 * newest entry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Filament.Debugging.Internal
{
    public sealed class LogComponent : ConsoleComponent
    {
        #region Inspector

        [SerializeField] private Transform m_Group = null;
        [SerializeField] private Text m_LogText = null;

        #endregion // Inspector

        #region Log

        private struct LogEntry
        {
            public string Condition;
            public string StackTrace;
            public LogType Type;
        }

        /// <summary>
        /// Entries are only ever added. Only Condition is displayed; the stack trace and log type
        /// are stored alongside it.
        /// </summary>
        private List<LogEntry> m_TextHistory = new List<LogEntry>();
        /// <summary>
        /// Index of the first entry shown. BuildText covers this index through index plus
        /// m_MaxLinesToDisplay minus one.
        /// </summary>
        private int m_TextHistoryOffset = 0;
        private int m_MaxLinesToDisplay = 32;
        private bool m_TextDirty = false;
        private StringBuilder m_LogTextBuilder = new StringBuilder();

        private void OnApplicationLog(string condition, string stackTrace, LogType type)
        {
            AddEntry(new LogEntry() { Condition = condition, StackTrace = stackTrace, Type = type });

            if (IsOpen)
            {
                m_LogText.text = BuildText();
            }
            else
            {
                m_TextDirty = true;
            }
        }

        private string BuildText()
        {
            m_LogTextBuilder.Length = 0;
            // Stops early once past the last entry, so fewer than 32 messages all show. Lines are
            // joined by newlines, with no trailing newline.
            for (int i = 0; i < m_MaxLinesToDisplay; ++i)
            {
                if (i + m_TextHistoryOffset >= m_TextHistory.Count)
                    break;

                if(i > 0)
                    m_LogTextBuilder.Append('\n');

                m_LogTextBuilder.Append(m_TextHistory[i + m_TextHistoryOffset].Condition);
            }

            return m_LogTextBuilder.ToString();
        }

        private void AddEntry(LogEntry inEntry)
        {
            // The offset moves only when the window already covers the end of the history. It is
            // computed before the add as count minus the window plus one. With 40 entries, offset
            // 8 and 32 lines, 8 + 32 >= 40, so the offset becomes 9. After the add, entries 9 to
            // 40 fill all 32 lines. With 10 entries the result clamps to 0.
            if (m_TextHistoryOffset + m_MaxLinesToDisplay >= m_TextHistory.Count)
            {
                m_TextHistoryOffset = Math.Max(m_TextHistory.Count - m_MaxLinesToDisplay + 1, 0);
            }

            m_TextHistory.Add(inEntry);
        }

        #endregion // Log

        #region Init / Destroy
        public override void Initialize(DebugConsole inConsole)
        {
            base.Initialize(inConsole);
            
            Application.logMessageReceived += OnApplicationLog;
        }

        public override void Shutdown()
        {
            // Unsubscribes before the base shutdown, so later log messages no longer reach this
            // component.
            Application.logMessageReceived -= OnApplicationLog;

            base.Shutdown();
        }
        #endregion // Init / Destroy

        protected override void OnOpen()
        {
            base.OnOpen();

            m_Group.gameObject.SetActive(true);

            // Any number of messages that arrived while closed cost a single rebuild here.
            if(m_TextDirty)
            {
                m_TextDirty = false;
                m_LogText.text = BuildText();
            }
        }

        protected override void OnClose()
        {
            m_Group.gameObject.SetActive(false);

            base.OnClose();
        }
    }
}
