/*
 * Runs a named command with a single argument, "true" or "false", whenever the attached UI Toggle
 * changes value. Unlike DebugButton, the name is looked up directly with Command.GetCommand,
 * without parsing or alias expansion.
 */
using System.Collections.Generic;
using Filament.Debugging.Internal;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Filament.Debugging
{
    [RequireComponent(typeof(Toggle)), UsedImplicitly]
    public class DebugToggle : MonoBehaviour
    {
        [SerializeField]
        public string m_CommandName;
        
        private Toggle m_Toggle;
        
        /// <summary>
        /// Shared by all toggles. Element 0 is overwritten before each Execute, so the list holds
        /// only the latest value.
        /// </summary>
        private static readonly List<string> s_CachedArgs = new List<string> { "true" };
        private static readonly string k_True = "true";
        private static readonly string k_False = "false";

        void Awake()
        {
            m_Toggle = GetComponent<Toggle>();
            m_Toggle.onValueChanged.AddListener(OnToggleChanged);
        }

        private void OnToggleChanged(bool inValue)
        {
            s_CachedArgs[0] = inValue ? k_True : k_False;
            Debug.LogFormat("> {0} {1}", m_CommandName, s_CachedArgs[0]);
            var cmd = Command.GetCommand(m_CommandName);
            if (cmd != null)
            {
                cmd.Execute(s_CachedArgs);
            }
            else
            {
                Debug.LogWarning("[Command] Command with alias " + m_CommandName + " does not exist.");
            }
        }
    }
}
