/*
 * Panel component whose only behaviour is to activate m_Group on open and deactivate it on close,
 * each after the base class handles the state change.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Filament.Debugging.Internal
{
    public sealed class ShortcutsComponent : ConsoleComponent
    {
        [SerializeField] private Transform m_Group = null;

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
