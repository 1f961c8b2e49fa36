/*
 * Shows the latest frame rate, average frame time and used memory in three text fields, and
 * colours the frame rate by how close it is to the desired rate. OnStatRefresh feeds it the
 * console's FrameStats entry. The component starts open.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Filament.Debugging.Internal
{
    public sealed class FrameStatsComponent : ConsoleComponent
    {
        [SerializeField] private Text m_FPSText = null;
        [SerializeField] private Text m_AvgMSText = null;
        [SerializeField] private Text m_MemoryText = null;

        public override bool StartOpen()
        {
            return true;
        }

        public void UpdateStats(FramerateCounter.Entry inEntry)
        {
            // The "00" format pads to at least two digits, so 7 shows as 07fps and 144 as 144fps.
            m_FPSText.text = inEntry.FramesPerSecond.ToString("00") + "fps";
            // 16.666 shows as 16.67ms. Values under ten get a leading zero, as in 08.33ms.
            m_AvgMSText.text = inEntry.AvgMillisecs.ToString("00.00") + "ms";
            m_MemoryText.text = DebugPlugins.GetUsedMemorySize().ToString("00.00") + "MB";

            // Below 0.5 of the desired rate is red, from 0.5 up to 0.9 is yellow, and the rest is
            // white. For example, 0.75 gives yellow.
            if(inEntry.PercentOfDesired < 0.5f)
            {
                m_FPSText.color = Color.red;
            }
            else if(inEntry.PercentOfDesired < 0.9f)
            {
                m_FPSText.color = Color.yellow;
            }
            else
            {
                m_FPSText.color = Color.white;
            }
        }

        public override void OnStatRefresh()
        {
            base.OnStatRefresh();

            UpdateStats(m_Console.FrameStats);
        }
    }
}
