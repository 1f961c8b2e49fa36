/*
 * Top-level console panel. Opening it activates m_Group, then opens each child component whose
 * StartOpen returns true, so those children come up with the panel. Closing only hides m_Group.
 * The remaining overrides just forward to the base class.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Filament.Debugging.Internal
{
    public sealed class MainPanelComponent : ConsoleComponent
    {
        [SerializeField] private Transform m_Group = null;

        public override void Initialize(DebugConsole inConsole)
        {
            base.Initialize(inConsole);
        }

        public override void Shutdown()
        {
            base.Shutdown();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
        }

        public override void OnStatRefresh()
        {
            base.OnStatRefresh();
        }

        protected override void OnOpen()
        {
            base.OnOpen();

            m_Group.gameObject.SetActive(true);

            // Children that return false from StartOpen stay closed until something else opens
            // them.
            foreach(ConsoleComponent component in m_ChildComponents)
            {
                if (component.StartOpen())
                    component.Open(false);
            }
        }

        protected override void OnClose()
        {
            base.OnClose();
            m_Group.gameObject.SetActive(false);

        }
    }
}
