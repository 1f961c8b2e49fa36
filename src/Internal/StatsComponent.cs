/*
 * Shows stats collected from the console's modules as two text columns, names on the left and
 * values on the right. On each stat refresh it clears its ConsoleStats, has every module add
 * entries through ReportStats, and rebuilds both texts in one pass so each line's name and value
 * stay aligned. Opening the panel blanks both texts until the next refresh fills them.
 */
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Filament.Debugging.Internal
{
    public sealed class StatsComponent : ConsoleComponent
    {
        [SerializeField] private Transform m_Group = null;
        [SerializeField] private Text m_KeyText = null;
        [SerializeField] private Text m_ValueText = null;

        /// <summary>
        /// Reused across refreshes and cleared at the start of each one, so stats from a module
        /// that stops reporting disappear.
        /// </summary>
        private ConsoleStats m_Stats = new ConsoleStats();

        private StringBuilder m_KeyBuilder = new StringBuilder();
        private StringBuilder m_ValueBuilder = new StringBuilder();

        /// <summary>
        /// Both columns join entries with newlines, with none trailing. Entries fps 60 and draws
        /// 120 give the lines fps and draws on the left and 60 and 120 on the matching lines on the
        /// right.
        /// </summary>
        private void BuildStats()
        {
            m_KeyBuilder.Length = 0;
            m_ValueBuilder.Length = 0;

            foreach (var kvp in m_Stats)
            {
                string key = kvp.Key;
                string value = kvp.Value.ToString();

                if (m_KeyBuilder.Length > 0)
                    m_KeyBuilder.Append('\n');

                m_KeyBuilder.Append(key);

                if (m_ValueBuilder.Length > 0)
                    m_ValueBuilder.Append('\n');

                m_ValueBuilder.Append(value);
            }

            m_KeyText.text = m_KeyBuilder.ToString();
            m_ValueText.text = m_ValueBuilder.ToString();
        }

        public override void OnStatRefresh()
        {
            base.OnStatRefresh();

            m_Stats.Clear();

            // Modules come from the static DebugConsole.Data here, not from the m_Console field
            // the other components use.
            foreach(IConsoleModule module in DebugConsole.Data?.Modules)
            {
                module.ReportStats(m_Stats);
            }

            BuildStats();
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            
            m_Group.gameObject.SetActive(true);
            m_KeyText.text = string.Empty;
            m_ValueText.text = string.Empty;
        }

        protected override void OnClose()
        {
            base.OnClose();

            m_Group.gameObject.SetActive(false);
        }
    }
}
