using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Filament.Debugging
{
    /// <summary>
    /// Adds a listener on a button specifically to summon the debug
    /// console, useful for mobile situations where holding down multiple
    /// keys is tedious.
    /// </summary>
    [RequireComponent(typeof(Button)), UsedImplicitly]
    public class SummonConsoleButton : MonoBehaviour
    {
        private Button m_Button;

        private void Awake()
        {
            // Outside debug builds the button removes itself along with its GameObject.
            if (!Debug.isDebugBuild)
            {
                Destroy(gameObject);
                return;
            }
            
            m_Button = GetComponent<Button>();
            m_Button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            // Does nothing when no console is enabled.
            if (DebugConsole.Current)
                DebugConsole.Current.TogglePanel();
        }
    }
}
