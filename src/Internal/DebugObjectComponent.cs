/*
 * Console panel that shows on-screen labels from every registered debug object. Each update while
 * it is open, it clears the renderer, lets each IConsoleDebugObject write its text, and then
 * renders. Opening and closing show and hide the label group.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Filament.Debugging.Internal
{
    public sealed class DebugObjectComponent : ConsoleComponent
    {
        [SerializeField]
        private RectTransform m_Group;

        [SerializeField]
        private Text m_TextPrefab;

        private ConsoleDebugRenderer m_DebugRenderer;

        public override void Initialize(DebugConsole inConsole)
        {
            base.Initialize(inConsole);

            // The text prefab becomes the renderer's first pooled label.
            m_DebugRenderer = new ConsoleDebugRenderer(m_Group, m_TextPrefab);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            
            m_DebugRenderer.Clear();

            foreach (var debugObject in m_Console.DebugObjects)
            {
                debugObject.RenderDebugText(m_DebugRenderer);
            }
            
            m_DebugRenderer.Render();
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            m_Group.gameObject.SetActive(true);
        }

        protected override void OnClose()
        {
            base.OnClose();
            m_Group.gameObject.SetActive(false);
        }
    }
}
