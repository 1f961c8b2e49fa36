/*
 * Standalone framerate and memory readout, drawn with immediate-mode GUI in a box centered
 * horizontally near the top of the screen. A FramerateCounter ticked in LateUpdate produces an
 * entry about once a second. OnNewEntry then rebuilds the text and picks a color from the share of
 * the target framerate reached. OnGUI draws the cached text, and both Escape and a click inside
 * the box toggle visibility.
 */
using System.Text;
using JetBrains.Annotations;
using UnityEngine;

namespace Filament.Debugging
{
    /// <summary>
    /// Minimal framerate and memory counter with few dependencies.
    /// </summary>
    [UsedImplicitly]
    public class MinimalDebugConsole : MonoBehaviour
    {
        /// <summary>
        /// The y, width and height are used as set, but x is recomputed in each OnGUI to center the
        /// box.
        /// </summary>
        [SerializeField] private Rect m_Box = new Rect(8f, 8f, 256f, 56f);
        [SerializeField] private Font m_Font;

        private bool m_Visible = true;
        private StringBuilder m_TextBuilder;
        private string m_Text;

        private Texture2D m_BackgroundTexture;
        private GUIStyle m_FontStyle;
        private FramerateCounter m_Counter;
        
        private void Awake()
        {
            var color = Color.black;
            color.a = 0.5f;

            // A 2x2 half-transparent black texture serves as the label background.
            m_BackgroundTexture = new Texture2D(2, 2);
            m_BackgroundTexture.SetPixels(new[] {color, color, color, color});
            m_BackgroundTexture.Apply();

            m_FontStyle = new GUIStyle();
            m_FontStyle.normal.textColor = Color.white;
            m_FontStyle.font = m_Font;
            m_FontStyle.alignment = TextAnchor.MiddleLeft;
            m_FontStyle.normal.background = m_BackgroundTexture;
            m_FontStyle.padding = new RectOffset(8, 8, 8, 8);

            m_Counter = new FramerateCounter(1);
            m_Counter.OnNewEntry = OnNewEntry;

            m_TextBuilder = new StringBuilder(64);
            m_Text = "";

            // Turns off the GUILayout pass for this component, since OnGUI uses only GUI.Label
            // with a fixed rect.
            useGUILayout = false;
        }
        
        private void OnNewEntry(ref FramerateCounter.Entry inEntry)
        {
            // While hidden the text is not rebuilt, so after showing again the previous text stays
            // until the next entry.
            if (!m_Visible)
                return;
            
            m_TextBuilder.Length = 0;
            // Example: 48 FPS at a target of 80 gives FPS 48 (60%). The d2 format pads single
            // digits, so 5 shows as 05. Memory comes from DebugPlugins in MB with one decimal.
            m_TextBuilder.Append("FPS ")
                .Append(inEntry.FramesPerSecond.ToString("d2"))
                .Append(" (")
                .Append(((int)(inEntry.PercentOfDesired*100)).ToString("d2"))
                .Append("%)")
                .Append("\nMEM ")
                .Append(DebugPlugins.GetUsedMemorySize().ToString("f1"))
                .Append(" MB");
            m_Text = m_TextBuilder.ToString();

            // Below 25% of target the text is red, below 80% yellow, and otherwise white, so 60%
            // gives yellow.
            if (inEntry.PercentOfDesired < 0.25f)
                m_FontStyle.normal.textColor = Color.red;
            else if (inEntry.PercentOfDesired < 0.8f)
                m_FontStyle.normal.textColor = Color.yellow;
            else
                m_FontStyle.normal.textColor = Color.white;
        }

        private void LateUpdate()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                m_Visible = !m_Visible;
            
            m_Counter.Tick();
        }

        private void OnGUI()
        {
            m_Box.x = (Screen.width - m_Box.width) * 0.5f;
            if (m_Visible)
            {
                GUI.Label(m_Box, m_Text, m_FontStyle);
            }

            // Not the best way to hit-test a click, but I'm lazy.
            if (Event.current.type == EventType.MouseDown && m_Box.Contains(Event.current.mousePosition))
                m_Visible = !m_Visible;
        }
    }
}
